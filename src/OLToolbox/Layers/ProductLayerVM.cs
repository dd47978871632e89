using System;
using System.Diagnostics;
using System.IO;

namespace OLToolbox.Layers
{
    /// <summary>
    /// The detail page of one product: Layer 4 of the main window, Layer 2 of the Products window.
    /// </summary>
    public class ProductLayerVM : FrameworkElementVM
    {
        private const string MODULENAME = "ProductLayerVM";

        private ProductVM m_product;
        private int m_iBackLayer = 1;      // main window: the layer that showed this page

        public EWnd Owner { get; set; }

        public ProductVM Product { get { return m_product; } }

        public RelayCommand InstallCommand { get; private set; }
        public RelayCommand LaunchCommand { get; private set; }
        public RelayCommand UninstallCommand { get; private set; }
        public RelayCommand BackCommand { get; private set; }

        //---------------------------------------------------------------------

        public ProductLayerVM()
        {
            // Install is public and takes no parameter, so it is wrapped to fit the command's
            // object argument.
            InstallCommand = new RelayCommand(o => Install());
            LaunchCommand = new RelayCommand(Launch);
            UninstallCommand = new RelayCommand(Uninstall);
            BackCommand = new RelayCommand(Back);
        }

        //---------------------------------------------------------------------

        public void Init(ProductVM vmProduct)
        {
            // The Products window never sets Owner (its VM is made before ProductsWnd.Instance): the product knows its window
            Owner = vmProduct.Owner;
            // Main window: called before the switch, so LayerIndex is still the layer that asked for this page
            if (Owner == EWnd.Main && MainWnd.Instance.VM.LayerIndex != 4)
                m_iBackLayer = MainWnd.Instance.VM.LayerIndex;

            m_product = vmProduct;
            // Re-reads the install state so the buttons match the machine now, not when the
            // product object was built.
            m_product.Refresh();
            OnPropertyChanged("Product");
        }

        public void Install()
        {
            try
            {
                CProduct item = m_product.Item;
                // The x64 link is taken only when the product is not 32-bit-only and the default
                // bitness is 64. A bitness of 0 (web service or no setup) or 86 takes the 32-bit
                // link.
                string sLink = (!item.IsX86Only && m_product.GetDefaultBitness() == 64) ? item.SetupLink_x64 : item.SetupLink;
                // With no link, assert and stop, so no download event is posted.
                if (string.IsNullOrEmpty(sLink))
                {
                    Globals.Log.Assert(false, MODULENAME + ".Install", "SetupLink != null");
                    return;
                }
                Globals.ShellExec(sLink, null);
                Globals.GoogleAnalytics.PostProductEvent(m_product.ID, GoogleAnalyticsEx.EProductAction.Download);
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Install", e);
            }
        }

        private void Launch(object o)
        {
            try
            {
                JaldaRel.ISTools.ProductInfo info = m_product.InstalledInfo;
                string sFilename = m_product.Item.LaunchFilename;
                // Not installed, so there is nothing to start.
                if (info == null)
                    return;
                // An add-in has no file of its own: it runs inside Outlook, so Launch starts Outlook
                string sPath = string.IsNullOrEmpty(sFilename) ? JaldaRel.OutlookInfo.OutlookPath
                    : (string.IsNullOrEmpty(info.InstallLocation) ? null : Path.Combine(info.InstallLocation, sFilename));
                // Installed but with no install location there is no path, so nothing runs and no
                // launch event is posted.
                if (string.IsNullOrEmpty(sPath))
                    return;

                Globals.ShellExec(sPath, null);
                Globals.GoogleAnalytics.PostProductEvent(m_product.ID, GoogleAnalyticsEx.EProductAction.Launch);
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Launch", e);
            }
        }

        private void Uninstall(object o)
        {
            try
            {
                JaldaRel.ISTools.ProductInfo info = m_product.InstalledInfo;
                if (info == null || string.IsNullOrEmpty(info.UninstallString))
                {
                    Globals.Log.Assert(false, MODULENAME + ".Uninstall", "UninstallString != null");
                    return;
                }

                string sFilename, sArguments;
                Globals.SplitCommandLine(info.UninstallString, out sFilename, out sArguments);
                Process process = Globals.ExecEx(sFilename, sArguments, EExecFlags.UseShellExec);
                Globals.GoogleAnalytics.PostProductEvent(m_product.ID, GoogleAnalyticsEx.EProductAction.Uninstall);

                // Refresh once the uninstaller ends (now if it cannot be watched)
                ProductVM vmProduct = m_product;
                if (process == null)
                {
                    vmProduct.Refresh();
                    return;
                }
                // Exited is raised off the UI thread, so the refresh goes through the Dispatcher.
                // The captured vmProduct keeps the refresh on this product even if Init later
                // shows another one.
                process.Exited += (sender, args) => { process.Dispose(); Dispatcher.BeginInvoke(new Action(vmProduct.Refresh)); };
                // This is set only after the handler is attached, so the handler is already in
                // place when the event can fire.
                process.EnableRaisingEvents = true;
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Uninstall", e);
            }
        }

        private void Back(object o)
        {
            switch (Owner)
            {
                case EWnd.Main:
                    // Any stored layer other than 2 or 3, including the default 1, returns to
                    // layer 1.
                    switch (m_iBackLayer)
                    {
                        case 2: MainWnd.Instance.VM.SwitchToLayer2(); break;
                        case 3: MainWnd.Instance.VM.SwitchToLayer3(); break;
                        default: MainWnd.Instance.VM.SwitchToLayer1(); break;
                    }
                    break;
                case EWnd.Products: ProductsWnd.Instance.VM.SwitchToLayer1(); break;
                default: Globals.Log.Assert(false, MODULENAME + ".Back", "Owner"); break;
            }
        }

        public void OnWindowClosing(ref bool bCancel)
        {
        }

        public void OnWindowClosed()
        {
        }
    }
}
