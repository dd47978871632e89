/*
 * Presents one catalogue product to WPF bindings. The constructor picks the product's localized
 * texts and icon geometry by id, throws for an id with no case such as PremiumSupport, and wires
 * four commands. Installed state comes from a cached info object that Refresh loads from the
 * CProducts item and then announces through property-change notifications. The visibility and size
 * properties are derived from that state and from the item's links. GetDefaultBitness decides
 * whether the x86 or x64 setup size is shown, and Details routes to the owning window's view
 * model.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace OLToolbox.Layers
{
    public class ProductVM : ViewModel
    {
        /// <summary>
        /// Module tag passed to every Globals.Log.Assert call below.
        /// </summary>
        private const string MODULENAME = "ProductVM";
        /// <summary>
        /// Null means either not installed or not loaded yet; IsInstalled reads it as is, while
        /// InstalledInfo loads it on demand.
        /// </summary>
        private JaldaRel.ISTools.ProductInfo m_installedInfo;

        /// <summary>
        /// Chooses which window's view model Details drives.
        /// </summary>
        public EWnd Owner { get; private set; }

        public EProduct ID { get; private set; }

        /// <summary>
        /// Looked up in the CProducts singleton on every read, so each derived property reflects
        /// the current catalogue entry.
        /// </summary>
        public CProduct Item { get { return CProducts.Instance[ID]; } }

        public bool IsWebService { get { return Item.IsWebService; } }

        /// <summary>
        /// Loads nothing. It stays false until Refresh has run, or until InstalledInfo has been
        /// read and found data, so the constructor alone leaves the product looking uninstalled.
        /// </summary>
        public bool IsInstalled { get { return m_installedInfo != null; } }
        /// <summary>
        /// Loads lazily through Refresh, which also raises change notifications, so the first read
        /// can fire them. A null result is not kept, so each read for an uninstalled product
        /// repeats the lookup and the notifications.
        /// </summary>
        internal JaldaRel.ISTools.ProductInfo InstalledInfo
        {
            get
            {
                if (m_installedInfo == null)
                    Refresh();
                return m_installedInfo;
            }
            private set { m_installedInfo = value; }
        }

        /// <summary>
        /// The install button shows only when the product is neither a web service nor installed.
        /// Launch and uninstall below show only for installed products, and Refresh re-announces
        /// all three.
        /// </summary>
        public System.Windows.Visibility InstallVisibility { get { return (IsWebService || IsInstalled 
                ? Visibility.Collapsed : Visibility.Visible); } }
        public System.Windows.Visibility LaunchVisibility { get { return (IsInstalled
                ? Visibility.Visible : Visibility.Collapsed); } }
        public System.Windows.Visibility UninstallVisibility { get { return (IsInstalled
                ? Visibility.Visible : Visibility.Collapsed); } }

        /// <summary>
        /// Text properties are set once by the constructor and never change, so they need no change
        /// notification.
        /// </summary>
        public string Header { get; private set; }
        public string Desc { get; private set; }
        public string DescFull { get; private set; }
        public string Features { get; private set; }
        
        /// <summary>
        /// System requirements are hidden for web services.
        /// </summary>
        public System.Windows.Visibility RequirementsVisibility { get { return (!IsWebService
                ? Visibility.Visible : Visibility.Collapsed); } }
        public string OSRequirements { get; private set; }
        public string OLRequirements { get; private set; }

        public string Website { get { return Item.Website; } }
        /// <summary>
        /// Opens Item.Website_withArgs rather than the Website text shown above.
        /// </summary>
        public RelayCommand WebsiteCommand { get; private set; }
        
        public string WebsiteLogin { get { return Item.WebsiteLogin; } }
        /// <summary>
        /// Shows the login link only when it is non-empty; OpenWebsiteLogin checks the same
        /// condition again.
        /// </summary>
        public System.Windows.Visibility WebsiteLoginVisibility
        {
            get
            {
                return (string.IsNullOrEmpty(WebsiteLogin) == false 
                    ? Visibility.Visible : Visibility.Collapsed);
            }
        }
        public RelayCommand WebsiteLoginCommand { get; private set; }

        public string WebsiteDoc { get { return Item.WebsiteDoc; } }
        /// <summary>
        /// Same rule for the documentation link, tested on Item.WebsiteDoc directly.
        /// </summary>
        public System.Windows.Visibility WebsiteDocVisibility
        {
            get
            {
                return (string.IsNullOrEmpty(Item.WebsiteDoc) == false
                    ? Visibility.Visible : Visibility.Collapsed);
            }
        }
        public RelayCommand WebsiteDocCommand { get; private set; }

        /// <summary>
        /// Hidden when GetDefaultBitness returns 0, which happens for web services, for products
        /// with neither setup link, and when installed info itself reports 0.
        /// </summary>
        public System.Windows.Visibility ApproxSizeVisibility
        {
            get
            {
                return (GetDefaultBitness() != 0 
                    ? Visibility.Visible : Visibility.Collapsed);
            }
        }
        /// <summary>
        /// The size text comes from Globals.Lang under the id that Item.GetLID builds for the x86
        /// size key. It is empty for web services or when there is no x86 setup link, and its
        /// decimal mark is localized.
        /// </summary>
        public string ApproxSize86
        {
            get
            {
                if (!Item.IsWebService && !string.IsNullOrEmpty(Item.SetupLink))
                    return LocalizeDecimalSeparator(Globals.Lang[Item.GetLID("_SETUPX86_SIZE", 0)]);
                return string.Empty;
            }
        }
        /// <summary>
        /// Same as the x86 size, keyed on the x64 setup link and x64 size text.
        /// </summary>
        public string ApproxSize64
        {
            get
            {
                if (!Item.IsWebService && !string.IsNullOrEmpty(Item.SetupLink_x64))
                    return LocalizeDecimalSeparator(Globals.Lang[Item.GetLID("_SETUPX64_SIZE", 0)]);
                return string.Empty;
            }
        }
        /// <summary>
        /// Only an exact 64 picks the x64 size; 86, 0 or any other installed bitness falls back to
        /// the x86 text. For example, an uninstalled product with both links, on 64-bit Windows
        /// with 64-bit Outlook, shows ApproxSize64.
        /// </summary>
        public string ApproxSize
        {
            get
            {
                if (GetDefaultBitness() == 64)
                    return ApproxSize64;

                return ApproxSize86;
            }
        }

        public System.Windows.Media.Geometry GeometryData { get; private set; }

        public string ProductName { get; private set; }
        /// <summary>
        /// TrimEnd applies only to the parenthesized suffix and drops the lone space when
        /// VersionBitness is empty. Example: with debug on and name "X", an uninstalled product
        /// gives "X", while installed version "2.1" with bitness text "x64" gives "X 2.1 x64". With
        /// debug off the name is returned unchanged.
        /// </summary>
        public string ProductNameEx { get { return ProductName + (Globals.Options.IsDebug ? " " + VersionBitness : "").TrimEnd(); } }
        /// <summary>
        /// IsInstalled is checked first, so the InstalledInfo read here always finds the cached
        /// value and never triggers Refresh; an uninstalled product gives an empty string.
        /// </summary>
        public string VersionBitness
        {
            get
            {
                if (IsInstalled)
                    return string.Format("{0} {1}", InstalledInfo.DisplayVersion, InstalledInfo.BitnessAsString);

                return string.Empty;
            }
        }
        public string FreeVersion { get; private set; }

        public System.Windows.Media.Brush ThemeColor { get { return Globals.ThemeColorBrush; } }

        public string DetailsLabel { get { return Resources.Texts.JaldaRelProducts.Details; } }
        public RelayCommand DetailsCommand { get; private set; }

        /// <summary>
        /// Each supported id fills the same eight text properties from Globals.Lang.Globals and an
        /// icon from application resources. TryFindResource returns null for a missing key, and the
        /// as-cast gives null for a resource that is not a Geometry, so GeometryData can be null.
        /// The constructor does not call Refresh, so installed state starts unknown.
        /// </summary>
        public ProductVM(EProduct id, EWnd owner)
        {
            switch(id)
            {
                case EProduct.DuplicateKiller:
                    ProductName = Globals.Lang.Globals.DK;
                    FreeVersion = Globals.Lang.Globals.DK_FREE_VER;
                    Header = Globals.Lang.Globals.DK_HEADER;
                    Desc = Globals.Lang.Globals.DK_DESC;
                    DescFull = Globals.Lang.Globals.DK_DESCFULL;
                    Features = Globals.Lang.Globals.DK_FEATURES;
                    OSRequirements = Globals.Lang.Globals.DK_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.DK_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("DKIcon") as Geometry;
                    break;
                case EProduct.DuplicateRemover:
                    ProductName = Globals.Lang.Globals.DR;
                    FreeVersion = Globals.Lang.Globals.DR_FREE_VER;
                    Header = Globals.Lang.Globals.DR_HEADER;
                    Desc = Globals.Lang.Globals.DR_DESC;
                    DescFull = Globals.Lang.Globals.DR_DESCFULL;
                    Features = Globals.Lang.Globals.DR_FEATURES;
                    OSRequirements = Globals.Lang.Globals.DR_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.DR_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("DRIcon") as Geometry;
                    break;
                case EProduct.Mergix:
                    ProductName = Globals.Lang.Globals.MERGIX;
                    FreeVersion = Globals.Lang.Globals.MERGIX_FREE_VER;
                    Header = Globals.Lang.Globals.MERGIX_HEADER;
                    Desc = Globals.Lang.Globals.MERGIX_DESC;
                    DescFull = Globals.Lang.Globals.MERGIX_DESCFULL;
                    Features = Globals.Lang.Globals.MERGIX_FEATURES;
                    OSRequirements = Globals.Lang.Globals.MERGIX_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.MERGIX_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("MergixIcon") as Geometry;
                    break;
                case EProduct.OST2:
                    ProductName = Globals.Lang.Globals.OST2;
                    FreeVersion = Globals.Lang.Globals.OST2_FREE_VER;
                    Header = Globals.Lang.Globals.OST2_HEADER;
                    Desc = Globals.Lang.Globals.OST2_DESC;
                    DescFull = Globals.Lang.Globals.OST2_DESCFULL;
                    Features = Globals.Lang.Globals.OST2_FEATURES;
                    OSRequirements = Globals.Lang.Globals.OST2_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.OST2_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("OST2Icon") as Geometry;
                    break;
                case EProduct.OstPstViewer:
                    ProductName = Globals.Lang.Globals.OSTPSTVIEWER;
                    FreeVersion = Globals.Lang.Globals.OSTPSTVIEWER_FREE_VER;
                    Header = Globals.Lang.Globals.OSTPSTVIEWER_HEADER;
                    Desc = Globals.Lang.Globals.OSTPSTVIEWER_DESC;
                    DescFull = Globals.Lang.Globals.OSTPSTVIEWER_DESCFULL;
                    Features = Globals.Lang.Globals.OSTPSTVIEWER_FEATURES;
                    OSRequirements = Globals.Lang.Globals.OSTPSTVIEWER_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.OSTPSTVIEWER_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("OPVIcon") as Geometry;
                    break;
                case EProduct.PSTMerger:
                    ProductName = Globals.Lang.Globals.PSTMERGER;
                    FreeVersion = Globals.Lang.Globals.PSTMERGER_FREE_VER;
                    Header = Globals.Lang.Globals.PSTMERGER_HEADER;
                    Desc = Globals.Lang.Globals.PSTMERGER_DESC;
                    DescFull = Globals.Lang.Globals.PSTMERGER_DESCFULL;
                    Features = Globals.Lang.Globals.PSTMERGER_FEATURES;
                    OSRequirements = Globals.Lang.Globals.PSTMERGER_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.PSTMERGER_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("PSTMergerIcon") as Geometry;
                    break;
                case EProduct.PSTMover:
                    ProductName = Globals.Lang.Globals.PSTMOVER;
                    FreeVersion = Globals.Lang.Globals.PSTMOVER_FREE_VER;
                    Header = Globals.Lang.Globals.PSTMOVER_HEADER;
                    Desc = Globals.Lang.Globals.PSTMOVER_DESC;
                    DescFull = Globals.Lang.Globals.PSTMOVER_DESCFULL;
                    Features = Globals.Lang.Globals.PSTMOVER_FEATURES;
                    OSRequirements = Globals.Lang.Globals.PSTMOVER_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.PSTMOVER_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("PSTMoverIcon") as Geometry;
                    break;
                case EProduct.PSTSplitter:
                    ProductName = Globals.Lang.Globals.PSTSPLITTER;
                    FreeVersion = Globals.Lang.Globals.PSTSPLITTER_FREE_VER;
                    Header = Globals.Lang.Globals.PSTSPLITTER_HEADER;
                    Desc = Globals.Lang.Globals.PSTSPLITTER_DESC;
                    DescFull = Globals.Lang.Globals.PSTSPLITTER_DESCFULL;
                    Features = Globals.Lang.Globals.PSTSPLITTER_FEATURES;
                    OSRequirements = Globals.Lang.Globals.PSTSPLITTER_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.PSTSPLITTER_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("PSTSplitterIcon") as Geometry;
                    break;
                case EProduct.SafePSTBackup:
                    ProductName = Globals.Lang.Globals.SAFEPSTBACKUP;
                    FreeVersion = Globals.Lang.Globals.SAFEPSTBACKUP_FREE_VER;
                    Header = Globals.Lang.Globals.SAFEPSTBACKUP_HEADER;
                    Desc = Globals.Lang.Globals.SAFEPSTBACKUP_DESC;
                    DescFull = Globals.Lang.Globals.SAFEPSTBACKUP_DESCFULL;
                    Features = Globals.Lang.Globals.SAFEPSTBACKUP_FEATURES;
                    OSRequirements = Globals.Lang.Globals.SAFEPSTBACKUP_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.SAFEPSTBACKUP_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("SPBIcon") as Geometry;
                    break;
                case EProduct.SendLater:
                    ProductName = Globals.Lang.Globals.SENDLATER;
                    FreeVersion = Globals.Lang.Globals.SENDLATER_FREE_VER;
                    Header = Globals.Lang.Globals.SENDLATER_HEADER;
                    Desc = Globals.Lang.Globals.SENDLATER_DESC;
                    DescFull = Globals.Lang.Globals.SENDLATER_DESCFULL;
                    Features = Globals.Lang.Globals.SENDLATER_FEATURES;
                    OSRequirements = Globals.Lang.Globals.SENDLATER_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.SENDLATER_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("SLIcon") as Geometry;
                    break;
                case EProduct.Sync2:
                    ProductName = Globals.Lang.Globals.SYNC2;
                    FreeVersion = Globals.Lang.Globals.SYNC2_FREE_VER;
                    Header = Globals.Lang.Globals.SYNC2_HEADER;
                    Desc = Globals.Lang.Globals.SYNC2_DESC;
                    DescFull = Globals.Lang.Globals.SYNC2_DESCFULL;
                    Features = Globals.Lang.Globals.SYNC2_FEATURES;
                    OSRequirements = Globals.Lang.Globals.SYNC2_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.SYNC2_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("Sync2Icon") as Geometry;
                    break;
                case EProduct.Sync2Cloud:
                    ProductName = Globals.Lang.Globals.SYNC2CLOUD;
                    FreeVersion = Globals.Lang.Globals.SYNC2CLOUD_FREE_VER;
                    Header = Globals.Lang.Globals.SYNC2CLOUD_HEADER;
                    Desc = Globals.Lang.Globals.SYNC2CLOUD_DESC;
                    DescFull = Globals.Lang.Globals.SYNC2CLOUD_DESCFULL;
                    Features = Globals.Lang.Globals.SYNC2CLOUD_FEATURES;
                    OSRequirements = Globals.Lang.Globals.SYNC2CLOUD_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.SYNC2CLOUD_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("Sync2CIcon") as Geometry;
                    break;
                case EProduct.SyncGene:
                    ProductName = Globals.Lang.Globals.SYNCGENE;
                    FreeVersion = Globals.Lang.Globals.SYNCGENE_FREE_VER;
                    Header = Globals.Lang.Globals.SYNCGENE_HEADER;
                    Desc = Globals.Lang.Globals.SYNCGENE_DESC;
                    DescFull = Globals.Lang.Globals.SYNCGENE_DESCFULL;
                    Features = Globals.Lang.Globals.SYNCGENE_FEATURES;
                    OSRequirements = Globals.Lang.Globals.SYNCGENE_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.SYNCGENE_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("SGIcon") as Geometry;
                    break;
                case EProduct.vCardWizard:
                    ProductName = Globals.Lang.Globals.VCARDWIZARD;
                    FreeVersion = Globals.Lang.Globals.VCARDWIZARD_FREE_VER;
                    Header = Globals.Lang.Globals.VCARDWIZARD_HEADER;
                    Desc = Globals.Lang.Globals.VCARDWIZARD_DESC;
                    DescFull = Globals.Lang.Globals.VCARDWIZARD_DESCFULL;
                    Features = Globals.Lang.Globals.VCARDWIZARD_FEATURES;
                    OSRequirements = Globals.Lang.Globals.VCARDWIZARD_OS_REQUIR;
                    OLRequirements = Globals.Lang.Globals.VCARDWIZARD_OL_REQUIR;
                    GeometryData = Application.Current.TryFindResource("VWIcon") as Geometry;
                    break;

                // Ids without a case, such as PremiumSupport, throw here with the enum name as the
                // message, before ID, Owner or any command is set.
                default: throw new ArgumentException(id.ToString());
            }

            ID = id;
            Owner = owner;
            // Every command handler ignores its parameter object.
            DetailsCommand = new RelayCommand(Details);
            WebsiteCommand = new RelayCommand(OpenWebsite);
            WebsiteDocCommand = new RelayCommand(OpenWebsiteDoc);
            WebsiteLoginCommand = new RelayCommand(OpenWebsiteLogin);
        }

        /// <summary>
        /// Reloads installed info from the catalogue item and raises notifications for the
        /// properties derived from it, so bindings re-read installed state, version text and button
        /// visibility.
        /// </summary>
        public void Refresh()
        {
            m_installedInfo = Item.GetProductInfo();

            OnPropertyChanged("ProductNameEx");
            OnPropertyChanged("VersionBitness");
            OnPropertyChanged("IsInstalled");
            OnPropertyChanged("InstalledVersion");
            OnPropertyChanged("InstallVisibility");
            OnPropertyChanged("LaunchVisibility");
            OnPropertyChanged("UninstallVisibility");
        }
        /// <summary>
        /// The main window is given the product id and switches by it, while the products window
        /// receives this view model itself; any other owner only logs a failed assertion.
        /// </summary>
        private void Details(object o)
        {
            switch(Owner)
            {
                case EWnd.Main: MainWnd.Instance.VM.SwitchToLayer4(ID, false); break;
                case EWnd.Products: ProductsWnd.Instance.VM.SwitchToLayer2(this); break;
                default: Globals.Log.Assert(false, MODULENAME, "Owner"); break;
            }
        }
        /// <summary>
        /// Launches the argument-carrying website address through Globals.ShellExec.
        /// </summary>
        private void OpenWebsite(object o)
        {
            Globals.ShellExec(Item.Website_withArgs, null);
        }
        /// <summary>
        /// Guards the same condition as WebsiteDocVisibility: an empty link logs a failed assertion
        /// and launches nothing.
        /// </summary>
        private void OpenWebsiteDoc(object o)
        {
            if(string.IsNullOrEmpty(Item.WebsiteDoc))
            {
                Globals.Log.Assert(false, MODULENAME, "WebsiteDoc != null");
                return;
            }
            Globals.ShellExec(Item.WebsiteDoc, null);
        }
        /// <summary>
        /// Checks the plain login link but launches its _withArgs form. The analytics event is
        /// posted only after a launch, so an empty link posts nothing.
        /// </summary>
        private void OpenWebsiteLogin(object o)
        {
            if(string.IsNullOrEmpty(WebsiteLogin))
            {
                Globals.Log.Assert(false, MODULENAME, "WebsiteLogin != null");
                return;
            }
            Globals.ShellExec(Item.WebsiteLogin_withArgs, null);

            Globals.GoogleAnalytics.PostProductEvent(ID, GoogleAnalyticsEx.EProductAction.Login, "braveBex Product", true);
        }
        /// <summary>
        /// Returns 0 when no size applies, the installed bitness if the product is installed, and
        /// otherwise 86 or 64 depending on which setup links exist. The checks run in that order,
        /// so an installed web service still returns 0.
        /// </summary>
        internal int GetDefaultBitness()
        {
            if (IsWebService)
                return 0;

            if (IsInstalled)
                return InstalledInfo.Bitness;

            string link86 = Item.SetupLink;
            string link64 = Item.SetupLink_x64;

            if (string.IsNullOrEmpty(link86) && string.IsNullOrEmpty(link64))
                return 0;      // no setup

            if (string.IsNullOrEmpty(link64))
                return 86;     // 32-bit

            if (string.IsNullOrEmpty(link86))
                return 64;      // 64-bit

            // With both links present, 64 is chosen only when both Windows and Outlook are 64-bit;
            // for example, 64-bit Windows with 32-bit Outlook returns 86.
            if (Environment.Is64BitOperatingSystem && JaldaRel.OutlookInfo.Bitness == 64)
                return 64;      // 64-bit

            return 86;          // 32-bit
        }
        /// <summary>
        /// Swaps the decimal mark found in a resource size string for the current thread culture's
        /// mark. Example: "1.5" under a culture whose separator is "," becomes "1,5". "12" has no
        /// mark and is returned unchanged, as are null and empty strings.
        /// </summary>
        private static string LocalizeDecimalSeparator(string sDouble)
        {
            if (!string.IsNullOrEmpty(sDouble))
            {
                // '.' is tested before ',', so a string containing both is treated as using '.',
                // and every '.' in it is replaced.
                string rSep = sDouble.IndexOf('.') >= 0
                    ? "."
                    : sDouble.IndexOf(',') >= 0
                    ? ","
                    : null;

                if (!string.IsNullOrEmpty(rSep))
                {
                    // Read at call time, so the result follows the culture of whichever thread
                    // reads the property.
                    string lSep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if (rSep != lSep)
                        sDouble = sDouble.Replace(rSep, lSep);
                }
            }
            return sDouble;
        }
    }
}
