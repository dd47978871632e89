/*
 * Backs the top-level screen of the toolbox: a fixed menu of Item entries, a block of links that
 * open Outlook and Windows tools, version text for Outlook and Windows, and a search box. The
 * constructor builds everything once. It subscribes to Globals.Lib4Team activation events, creates
 * the commands and menu items, formats the version strings through GetWindowsDisplayVersion, and
 * registers search aliases that map text to Layer2VM items or products. Setting the search text
 * stores it and reruns Search, which keeps SearchBoxItems at up to five visible hits. Item
 * visibility is recomputed on OnEnter and on each activation change, and OnWindowClosed must run
 * to detach those event handlers.
 */
using JaldaRel;
using JaldaRel.Licensing.Wrapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace OLToolbox.Layers
{
    /// <summary>
    /// Most label and link properties read Globals.Lang.Layer1 on every get, so they return
    /// whatever language section is current when the view reads them.
    /// </summary>
    public class Layer1VM: FrameworkElementVM
    {
        /// <summary>
        /// Module tag for log calls, including those from the static GetWindowsDisplayVersion.
        /// </summary>
        private const String MODULENAME = "Layer1VM";

        /// <summary>
        /// Shortcut to the same section as Globals.Lang.Layer1; the constructor reads the alias
        /// strings through it.
        /// </summary>
        private LangEx.Layer1Section Lang { get { return Globals.Lang.Layer1; } }

        public String Title { get { return Globals.Lang.Layer1.TITLE; } }
        public String Demo_Subtitle { get { return Globals.Lang.Layer1.DEMO_SUBTITLE; } }
        /// <summary>
        /// True only for a demo build while Globals.Lib4Team.GetRest() returns a nonzero value; it
        /// is recomputed on each read and no change notification is raised for it here.
        /// </summary>
        public Boolean IsDemoVersion { get { return Globals.IsDemoBuild && Globals.Lib4Team.GetRest() != 0; } }


        /// <summary>
        /// Main menu entries, filled once by the constructor; entries are never removed, only
        /// hidden through Item.IsVisible.
        /// </summary>
        public ObservableCollection<Item> Items { get; private set; }

        public String OutlookVersionLabel { get { return Globals.Lang.Layer1.OUTLOOK_VERSION; } }
        /// <summary>
        /// The four version texts are set once in the constructor and never reassigned, so they
        /// raise no change notification.
        /// </summary>
        public String OutlookVersionText { get; private set; }
        public String OutlookBuildLabel { get { return Globals.Lang.Layer1.OUTLOOK_BUILD; } }
        public String OutlookBuildText { get; private set; }
        public String WindowsVersionLabel { get { return Globals.Lang.Layer1.WINDOWS_VERSION; } }
        public String WindowsVersionText { get; private set; }
        public String WindowsBuildLabel { get { return Globals.Lang.Layer1.WINDOWS_BUILD; } }
        public String WindowsBuildText { get; private set; }

        public Brush ThemeColor { get { return Globals.ThemeColorBrush; } }

        public String FeedbackLabel { get { return Globals.Lang.Layer1.FEEDBACK_LABEL; } }
        public String FeedbackLink { get { return Globals.Lang.Layer1.FEEDBACK_LINK; } }
        public RelayCommand FeedbackCommand { get; private set; }
        public String ContactUsLabel { get { return Globals.Lang.Layer1.CONTACT_US_LABEL; } }
        public String ContactUsLink { get { return Globals.Lang.Layer1.CONTACT_US_LINK; } }
        public RelayCommand ContactUsCommand { get; private set; }
       

        /// <summary>
        /// The setter routes through SetSearchBoxText, so every assignment, including clearing,
        /// reruns the search.
        /// </summary>
        public String SearchBoxText { get { return m_sSearchText; } set { SetSearchBoxText(value); } }
        public String SearchBoxNotFoundText { get { return Globals.Lang.Layer1.SEARCH_BOX_NOTFOUND_TEXT; } }
        public String SearchBoxWatermark { get { return Globals.Lang.Layer1.SEARCH_BOX_WATERMARK; } }
        public RelayCommand SearchBoxClearCommand { get; private set; }
        public RelayCommand SearchBoxSearchCommand { get; private set; }
        /// <summary>
        /// Current hits, at most five, kept in step with the ranked alias results by Search rather
        /// than rebuilt from scratch.
        /// </summary>
        public ObservableCollection<Layer2VM.Item> SearchBoxItems { get; private set; }
        /// <summary>
        /// Raises a change notification only when the value actually flips.
        /// </summary>
        public Boolean SearchBoxIsAnyFound { get { return m_bAnyFound; } private set { if (m_bAnyFound != value) { m_bAnyFound = value; OnPropertyChanged("SearchBoxIsAnyFound"); } } }
        /// <summary>
        /// True when more than five visible hits exist, meaning the list shows only the first five
        /// of them.
        /// </summary>
        public Boolean SearchBoxIsMoreFound { get { return m_bMoreFound; } private set { if (m_bMoreFound != value) { m_bMoreFound = value; OnPropertyChanged("SearchBoxIsMoreFound"); } } }

        public String BuyBundleLabel1 { get { return Globals.Lang.Layer1.BUY_BUNDLE_LABEL1; } }
        public String BuyBundleLink { get { return Globals.Lang.Layer1.BUY_BUNDLE_LINK; } }
        public RelayCommand BuyBundleCommand { get; private set; }
        public String BuyBundleLabel2 { get { return Globals.Lang.Layer1.BUY_BUNDLE_LABEL2; } }


        /// <summary>
        /// Shown only when Outlook is installed and a default PST path exists; OutlookFileLocation
        /// applies the same non-empty path check before opening it.
        /// </summary>
        public Visibility OutlookFileLocationVisibility { get { return OutlookInfo.IsInstalled && !String.IsNullOrEmpty(Globals.GetDefaultPstPath()) ? Visibility.Visible : Visibility.Collapsed; } }
        public String OutlookFileLocationLabel { get { return Globals.Lang.Layer1.OUTLOOK_FILE_LOCATION_LABEL; } }
        public String OutlookFileLocationNoneLabel { get { return Globals.Lang.Layer1.OUTLOOK_FILE_LOCATION_NONE_LABEL; } }
        public String OutlookFileLocationLink { get { return Globals.Lang.Layer1.OUTLOOK_FILE_LOCATION_LINK; } }
        public RelayCommand OutlookFileLocationCommand { get; private set; }

        /// <summary>
        /// Same rule as the PST entry, but keyed on the default OST path.
        /// </summary>
        public Visibility OutlookFileLocation2Visibility { get { return OutlookInfo.IsInstalled && !String.IsNullOrEmpty(Globals.GetDefaultOstPath()) ? Visibility.Visible : Visibility.Collapsed; } }
        public String OutlookFileLocation2Label { get { return Globals.Lang.Layer1.OUTLOOK_FILE_LOCATION_LABEL2; } }
        public String OutlookFileLocation2Link { get { return Globals.Lang.Layer1.OUTLOOK_FILE_LOCATION2_LINK; } }
        public RelayCommand OutlookFileLocation2Command { get; private set; }

        /// <summary>
        /// Hidden when Outlook is missing or no mail control panel path is known.
        /// </summary>
        public Visibility OutlookMailCplVisibility { get { return !OutlookInfo.IsInstalled || String.IsNullOrEmpty(OutlookInfo.MailCplPath) ? Visibility.Collapsed : Visibility.Visible; } }
        public String OutlookMailCplLabel { get { return Globals.Lang.Layer1.OUTLOOK_MAIL_CPL_LABEL; } }
        public String OutlookMailCplLink { get { return Globals.Lang.Layer1.OUTLOOK_MAIL_CPL_LINK; } }
        public RelayCommand OutlookMailCplCommand { get; private set; }

        public Visibility AddinLoadBehaviorVisibility { get { return OutlookInfo.IsInstalled ? Visibility.Visible : Visibility.Collapsed; } }
        public String AddinLoadBehaviorLabel { get { return Globals.Lang.Layer1.ADDIN_LOAD_BEHAVIOR_LABEL; } }
        public String AddinLoadBehaviorLink { get { return Globals.Lang.Layer1.ADDIN_LOAD_BEHAVIOR_LINK; } }
        public RelayCommand AddinLoadBehaviorCommand { get; private set; }

        public String ReportZipLabel { get { return Globals.Lang.Layer1.REPORT_ZIP_LABEL; } }
        public String ReportZipLink { get { return Globals.Lang.Layer1.REPORT_ZIP_LINK; } }
        public RelayCommand ReportZipCommand { get; private set; }

        public Visibility ComAddinsVisibility { get { return OutlookInfo.IsInstalled ? Visibility.Visible : Visibility.Collapsed; } }
        public String ComAddinsLabel { get { return Globals.Lang.Layer1.COM_ADDINS_LABEL; } }
        public String ComAddinsLink { get { return Globals.Lang.Layer1.COM_ADDINS_LINK; } }
        public RelayCommand ComAddinsCommand { get; private set; }

        public Visibility DataFileManagerVisibility { get { return OutlookInfo.IsInstalled ? Visibility.Visible : Visibility.Collapsed; } }
        public String DataFileManagerLabel { get { return Globals.Lang.Layer1.DATA_FILE_MANAGER_LABEL; } }
        public String DataFileManagerLink { get { return Globals.Lang.Layer1.DATA_FILE_MANAGER_LINK; } }
        public RelayCommand DataFileManagerCommand { get; private set; }
        /// <summary>
        /// The debug entry appears only when the debug option is on.
        /// </summary>
        public Visibility DebugVisibility { get { return Globals.Options.IsDebug ? Visibility.Visible : Visibility.Collapsed; } }
        public RelayCommand DebugCommand { get; private set; }


        /// <summary>
        /// Order matters: commands and menu items are created before the view binds, and the alias
        /// table must be filled before the first Search, which any later SetSearchBoxText call
        /// triggers.
        /// </summary>
        public Layer1VM()
        {
            // In design mode the Lib4Team subscriptions are skipped, and the flag is passed to
            // each Item so the Activate entry skips its GetRest call too.
            Boolean bDesignMode = DesignerProperties.GetIsInDesignMode(this);
            if (!bDesignMode)
            {
                // These handlers keep a reference from Globals.Lib4Team to this instance until
                // OnWindowClosed removes them.
                Globals.Lib4Team.OnActivated += OnLib4teamActivated;
                Globals.Lib4Team.OnDeactivated += OnLib4teamDeactivated;
            }

            // The add order below is the on-screen order; each Item constructor looks up its icon
            // resource, and entries that use FindResource throw here if their key is missing.
            Items = new ObservableCollection<Item>();

            //CommandBindings commands
            FeedbackCommand = new RelayCommand(Feedback);
            ContactUsCommand = new RelayCommand(ContactUs);
            BuyBundleCommand = new RelayCommand(BuyBundle);
            OutlookFileLocationCommand = new RelayCommand(OutlookFileLocation);
            OutlookFileLocation2Command = new RelayCommand(OutlookFileLocation2);
            OutlookMailCplCommand = new RelayCommand(OutlookMailCpl);
            AddinLoadBehaviorCommand = new RelayCommand(AddinLoadBehavior);
            ReportZipCommand = new RelayCommand(ReportZip);
            ComAddinsCommand = new RelayCommand(ComAddins);
            DataFileManagerCommand = new RelayCommand(DataFileManager);
            DebugCommand = new RelayCommand(Debug);

            //Main menu
            Items.Add(new Item(EItem.UnifiedInbox, bDesignMode));
            Items.Add(new Item(EItem.OutlookFiles, bDesignMode));
            Items.Add(new Item(EItem.OfficeOutlook, bDesignMode));
            Items.Add(new Item(EItem.OutlookShortcuts, bDesignMode));
            Items.Add(new Item(EItem.Synchronize, bDesignMode));
            Items.Add(new Item(EItem.MoveMigrate, bDesignMode));
            Items.Add(new Item(EItem.Backup, bDesignMode));
            Items.Add(new Item(EItem.ManageFiles, bDesignMode));
            Items.Add(new Item(EItem.RemoveDuplicates, bDesignMode));
            Items.Add(new Item(EItem.Activate, bDesignMode));
            Items.Add(new Item(EItem.Help, bDesignMode));
            Items.Add(new Item(EItem.Support, bDesignMode));
            Items.Add(new Item(EItem.About, bDesignMode));

            //DebugContainer
            if (!OutlookInfo.IsInstalled)
            {
                // Without Outlook both lines show the same "none" text.
                OutlookVersionText = Globals.Lang.Layer1.OUTLOOK_VERSION_NONE;
                OutlookBuildText = Globals.Lang.Layer1.OUTLOOK_VERSION_NONE;
            }
            else
            {
                // Example: Version 16, VersionYear 2019, O365 flag set and Bitness 64 give "16
                // (2019(O365)) " plus the x64 label; a bitness other than 32 or 64 leaves the last
                // part empty, keeping the trailing space.
                OutlookVersionText = String.Format("{0} ({1}) {2}", OutlookInfo.Version, OutlookInfo.VersionYear + (OutlookInfo.VersionIsO365 ? "(O365)" : ""), OutlookInfo.Bitness == 32 ? Globals.Lang.Layer1.OUTLOOK_VERSION__X86 : OutlookInfo.Bitness == 64 ? Globals.Lang.Layer1.OUTLOOK_VERSION__X64 : "");
                // Example: BuildVersion 10827 and PrivateVersion 20138 give "10827.20138", with a
                // space and the click-to-run label appended when IsOutlookClick2Run() returns
                // true.
                OutlookBuildText = String.Format("{0}.{1}{2}", OutlookInfo.BuildVersion, OutlookInfo.PrivateVersion, OutlookInfo.IsOutlookClick2Run() ? " " + Globals.Lang.Layer1.OUTLOOK_VERSION__C2R : "");
            }
            String sWindowsVersionSimple;
            String sWindowsBuild;
            String sWindowsVersionInternal;
            // The last argument asks for the product name without its leading "Windows " word.
            GetWindowsDisplayVersion(out sWindowsVersionSimple, out sWindowsBuild, out sWindowsVersionInternal, true);
            WindowsVersionText = sWindowsVersionSimple;
            WindowsBuildText = sWindowsBuild;

            // Each alias string from the language section maps to one SearchResult, either a
            // Layer2VM item or a product; Search asks this table for the results matching the
            // typed text.
            m_SearchAliases = new SearchAliases<SearchResult>();
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_REPAIR_PST, new SearchResult(Layer2VM.EItem.RepairPST));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_REPAIR_OFFICE, new SearchResult(Layer2VM.EItem.RepairOffice));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_REBUILD_INDEX, new SearchResult(Layer2VM.EItem.RebuildIndex));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_UNIFIED_INBOX, new SearchResult(Layer2VM.EItem.UnifiedInbox));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_UPDATE_OFFICE365, new SearchResult(Layer2VM.EItem.UpdateOffice));

            m_SearchAliases.Add(Lang.SEARCH_ALIASES_OUTLOOK_VISUAL_STYLE, new SearchResult(Layer2VM.EItem.OutlookVisualStyle));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_RUN_OUTLOOK, new SearchResult(Layer2VM.EItem.RunOutlook));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_ADDIN_LOAD_BEHAVIOR, new SearchResult(Layer2VM.EItem.AddinLoadBehavior));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_OUTOOK_MAIL_CPL, new SearchResult(Layer2VM.EItem.OutlookMailCpl));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_COM_ADDINS, new SearchResult(Layer2VM.EItem.ComAddins));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_DATA_FILE_MANAGER, new SearchResult(Layer2VM.EItem.DataFileManager));
            
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_DEFAULT_FILE_LOCATION, new SearchResult(Layer2VM.EItem.OutlookFileLocation));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_DEFAULT_FILE_LOCATION_PST, new SearchResult(Layer2VM.EItem.OutlookFileLocationPst));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_DEFAULT_FILE_LOCATION_OST, new SearchResult(Layer2VM.EItem.OutlookFileLocationOst));

            // Product aliases use the EProduct constructor, which sets the type to
            // Layer2VM.EItem.Product.
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_SYNC2, new SearchResult(EProduct.Sync2));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_OST2, new SearchResult(EProduct.OST2));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_OST_PST_VIEWER, new SearchResult(EProduct.OstPstViewer));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_DR, new SearchResult(EProduct.DuplicateRemover));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_SAFE_PST_BACKUP, new SearchResult(EProduct.SafePSTBackup));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_PST_SPLITTER, new SearchResult(EProduct.PSTSplitter));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_PST_MERGER, new SearchResult(EProduct.PSTMerger));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_PREMIUM_SUPPORT, new SearchResult(EProduct.PremiumSupport));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_VCARD_WIZARD, new SearchResult(EProduct.vCardWizard));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_SYNC_GENE, new SearchResult(EProduct.SyncGene));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_SYNC2CLOUD, new SearchResult(EProduct.Sync2Cloud));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_DK, new SearchResult(EProduct.DuplicateKiller));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_MERGIX, new SearchResult(EProduct.Mergix));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_PST_MOVER, new SearchResult(EProduct.PSTMover));
            m_SearchAliases.Add(Lang.SEARCH_ALIASES_BRAVEBEX_SEND_LATER, new SearchResult(EProduct.SendLater));
            // Logs the filled alias table at Info3 level through its ToString.
            Globals.Log.Info3(MODULENAME, "[1]:" + m_SearchAliases.ToString());
            
            // Search takes an optional argument, so the same method serves both this command and
            // SetSearchBoxText.
            SearchBoxSearchCommand = new RelayCommand(Search);
            SearchBoxClearCommand = new RelayCommand(ClearSearchBox);
            SearchBoxItems = new ObservableCollection<Layer2VM.Item>();
        }

        /// <summary>
        /// Called when this layer is shown; rechecks every menu entry so each reflects the current
        /// values of its visibility conditions.
        /// </summary>
        public void OnEnter()
        {
            foreach (Item item in Items)
            {
                item.RefreshVisibility();
            }
        }

        /// <summary>
        /// Both activation handlers ignore the reason and recompute every entry, not just Activate.
        /// </summary>
        private void OnLib4teamActivated(ELib4TeamActivationChange eReason)
        {
            foreach (Item item in Items)
            {
                item.RefreshVisibility();
            }
        }

        private void OnLib4teamDeactivated(ELib4TeamActivationChange eReason)
        {
            foreach (Item item in Items)
            {
                item.RefreshVisibility();
            }
        }

        /// <summary>
        /// Goes through SetSearchBoxText, so the text notification and an empty search, which
        /// empties the hit list, both happen.
        /// </summary>
        private void ClearSearchBox(Object o)
        {
            SetSearchBoxText(String.Empty);
        }

        /// <summary>
        /// Stores the text, notifies the binding, then searches synchronously; exceptions from any
        /// step are logged and swallowed, so none escapes the SearchBoxText setter.
        /// </summary>
        private void SetSearchBoxText(String value)
        {
            try
            {
                m_sSearchText = value;

                OnPropertyChanged("SearchBoxText");

                Search();
            }
            catch (Exception e1)
            {
                Globals.Log.Error("Layer1VM.SetSearchBoxText", e1);
            }
        }

        /// <summary>
        /// Reconciles SearchBoxItems with the ranked visible alias hits in place rather than
        /// clearing and refilling it, so bound views receive individual insert and remove changes
        /// and unchanged rows stay put. A shown item matches a hit when their eType is equal and,
        /// for Product entries, their product values are equal too.
        /// </summary>
        private void Search(Object o = null)
        {
            try
            {
                List<SearchResult> results = null;
                Int32 iAdded = 0;
                Int32 iRemoved = 0;
                Int32 iSame = 0;

                // Null or empty text skips the alias lookup and leaves results null, which the
                // branch below treats as no hits.
                if (!String.IsNullOrEmpty(m_sSearchText))
                {
                    results = m_SearchAliases.Search(m_sSearchText);
                }

                //remove invisible
                if (results != null && results.Count > 0)
                {
                    // Walks backward so RemoveAt does not shift entries not yet checked; hits
                    // whose Layer2VM item would be hidden are dropped before ranking, so hidden
                    // tools never take one of the five slots.
                    for (Int32 i1 = results.Count - 1; i1 >= 0; i1--)
                    {
                        SearchResult cur = results[i1];

                        if (!Layer2VM.Item.IsVisible(cur.eType, cur.Product))
                        {
                            results.RemoveAt(i1);
                        }
                    }
                }

                if (results == null || results.Count == 0)
                {
                    // Nothing matched, so the list is emptied and both flags below become false.
                    if (SearchBoxItems.Count > 0)
                    {
                        SearchBoxItems.Clear();

                        iRemoved = SearchBoxItems.Count;
                    }
                    //else - good (already cleared)
                }
                else
                {
                    // Only the first five hits are shown; for example, eight results give iMax 5
                    // and three give 3.
                    Int32 iMax = 5 > results.Count ? results.Count : 5;

                    // ---
                    for (Int32 i = SearchBoxItems.Count - 1; i >= 0; i--)
                    {
                        // First pass, run backward so removals keep indices valid: it drops every
                        // shown item that matches none of the top iMax hits.
                        Layer2VM.Item itemBox = SearchBoxItems[i];
                        Boolean bNotFound = true;

                        {
                            // The inner loop stops at the first match; an eType mismatch sets
                            // bNotFound back to true, but a later matching hit sets it false
                            // again.
                            for (Int32 j = 0; j < iMax && bNotFound; j++)
                            {
                                SearchResult result = results[j];

                                if (itemBox.eType == result.eType)
                                {
                                    if (itemBox.eType == Layer2VM.EItem.Product)
                                    {
                                        // A result of type Product always carries a product value,
                                        // because SearchResult's item constructor rejects
                                        // EItem.Product.
                                        bNotFound = itemBox.peProduct.Value != result.Product.Value;
                                    }
                                    else
                                    {//good
                                        bNotFound = false;
                                    }
                                }
                                else
                                {
                                    bNotFound = true;
                                }
                            }
                        }       
                        
                        
                        


                        if (bNotFound)
                        {
                            SearchBoxItems.RemoveAt(i);

                            iRemoved++;
                        }
                    }
                    // ---

                    // ---
                    for (Int32 i = 0; i < iMax; i++)
                    {
                        // Second pass, run forward: position i must end up holding hit i. Example:
                        // shown [A,B,C], hits [B,D,A]. The first pass removes C, leaving [A,B]. At
                        // i=0, A differs from B, so B is inserted and the later B removed, giving
                        // [B,A]. At i=1, D is inserted, giving [B,D,A]. At i=2, A already sits
                        // there and is counted as same.
                        SearchResult result = results[i];
                        Layer2VM.Item itemBox = null;
                        
                        // Past the end of the list the hit is simply appended.
                        if (i >= SearchBoxItems.Count)
                        {
                            SearchBoxItems.Add(new Layer2VM.Item(result.eType, result.Product, false));

                            iAdded++;
                        }
                        else
                        {
                            itemBox = SearchBoxItems[i];

                             if (itemBox.eType == result.eType)
                             {
                                 if (itemBox.eType != Layer2VM.EItem.Product || itemBox.peProduct.Value == result.Product.Value)
                                 {

                                     iSame++;
                                     continue;
                                 }
                             }

                             // A different item sits at i, so the hit is inserted ahead of it; the
                             // existing item moves down and may match a later hit.
                             SearchBoxItems.Insert(i, new Layer2VM.Item(result.eType, result.Product, false));

                            iAdded++;

                            // the same hit shown further down moves up here: drop its old entry
                            for (Int32 j = SearchBoxItems.Count - 1; j > i; j--)
                            {
                                // Scans backward from the end so removals beyond i do not disturb
                                // the positions still to be checked.
                                itemBox = SearchBoxItems[j];

                                if (itemBox.eType == result.eType && (itemBox.eType != Layer2VM.EItem.Product || itemBox.peProduct.Value == result.Product.Value))
                                {
                                    SearchBoxItems.RemoveAt(j);

                                    iRemoved++;
                                }
                            }
                        }
                    }
                    // ---

					Globals.Log.Assert(SearchBoxItems.Count == iMax, "Layer1VM.Search", "249");
                }

                // ---
                SearchBoxIsAnyFound = SearchBoxItems.Count > 0;
                // results is non-null whenever SearchBoxIsAnyFound is true, since the list can
                // only hold entries after the else branch; seven visible hits give five shown and
                // SearchBoxIsMoreFound true.
                SearchBoxIsMoreFound = SearchBoxIsAnyFound && results.Count > 5;
                // ---
            }
            catch (Exception e1)
            {
                // Any failure is logged; the list and flags keep whatever state they had reached.
                Globals.Log.Error("Layer1VM.Search", e1);
            }
        }
        
        /// <summary>
        /// Feedback and ContactUs delegate to static handlers on MainWndVM, passing the command
        /// parameter through.
        /// </summary>
        private void Feedback(Object o)
        {
            MainWndVM.Feedback(o);
        }

        private void ContactUs(Object o)
        {
            MainWndVM.ContactUs(o);
        }

        /// <summary>
        /// Opens a fixed web address through the shell; unlike the Outlook tool commands it has no
        /// activation check.
        /// </summary>
        private void BuyBundle(Object o)
        {
            Globals.ShellExec("http://www.bundle-shop.example/save_and_bundle/default.asp");
        }

        /// <summary>
        /// Opens the default PST location only when a path exists and
        /// Globals.IsActivatedOrTrial(false, MainWnd.Instance) returns true; otherwise it does
        /// nothing.
        /// </summary>
        private void OutlookFileLocation(Object o)
        {
            String sPath = Globals.GetDefaultPstPath();

            if (!String.IsNullOrEmpty(sPath))
            {
                if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
                {
                    Globals.ShellExec(sPath);
                }
            }
        }

        /// <summary>
        /// OST counterpart of OutlookFileLocation, with the same path and activation checks.
        /// </summary>
        private void OutlookFileLocation2(Object o)
        {
            String sPath = Globals.GetDefaultOstPath();

            if (!String.IsNullOrEmpty(sPath))
            {
                if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
                {
                    Globals.ShellExec(sPath);
                }
            }
        }

        /// <summary>
        /// Runs the mail control panel applet through CplExec rather than ShellExec, under the same
        /// path and activation checks.
        /// </summary>
        private void OutlookMailCpl(Object o)
        {
            String sMailCpl = OutlookInfo.MailCplPath;

            if (!String.IsNullOrEmpty(sMailCpl))
            {
                if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
                {
                    Globals.CplExec(sMailCpl);
                }
            }
        }

        /// <summary>
        /// Calls RepairAddinLoadBehavior with MainWnd.Instance and false, but only after the
        /// activation check passes.
        /// </summary>
        private void AddinLoadBehavior(Object o)
        {
            if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
            {
                Globals.RepairAddinLoadBehavior(MainWnd.Instance, false);
            }
        }

        /// <summary>
        /// Builds the report archive, then opens the folder that contains it; an empty path from
        /// CreateZip opens nothing, and exceptions are logged.
        /// </summary>
        private void ReportZip(Object o)
        {
            try
            {
                String sZip = Report.CreateZip();

                if (!String.IsNullOrEmpty(sZip))
                {
                    Globals.ShellExec(Path.GetDirectoryName(sZip));
                }
            }
            catch (Exception e1)
            {
                Globals.Log.Error("Layer1VM.ReportZip", e1);
            }
        }

        /// <summary>
        /// ComAddins and DataFileManager each run an Outlook dialog, chosen by an OutlookDialog.ID
        /// value, only after the activation check passes.
        /// </summary>
        private void ComAddins(Object o)
        {
            if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
            {
                OutlookDialog.ExecuteMso(OutlookDialog.ID.ComAddInsDialog);
            }
        }

        private void DataFileManager(Object o)
        {
            if (Globals.IsActivatedOrTrial(false, MainWnd.Instance))
            {
                OutlookDialog.ExecuteMso(OutlookDialog.ID.DataFileManagement);
            }
        }

        /// <summary>
        /// Opens ProductsWnd modally; ShowDialog blocks until that window closes.
        /// </summary>
        private void Debug(Object o)
        {
            ProductsWnd wnd = new ProductsWnd();

            wnd.ShowDialog();
        }

        public void OnWindowClosing(ref Boolean bCancelClose)
        {
       
        }

        /// <summary>
        /// Detaches the handlers the constructor added, under the same design-mode check, so this
        /// view model stops receiving activation events.
        /// </summary>
        public void OnWindowClosed()
        {
            Boolean bDesignMode = DesignerProperties.GetIsInDesignMode(this);
            if (!bDesignMode)
            {
                Globals.Lib4Team.OnActivated -= OnLib4teamActivated;
                Globals.Lib4Team.OnDeactivated -= OnLib4teamDeactivated;
            }

        }

        /// <summary>
        /// Combines two sources: WinapiTools.GetWindowsDisplayVersion supplies the product name,
        /// current build, release id and update revision, and RtlGetVersion, or GetVersionEx when
        /// it fails, supplies the numeric version.
        /// </summary>
        public static void GetWindowsDisplayVersion(out String sDisplayVersion, out String sDisplayBuild, out String sInternalVersion, Boolean bDisplayVersionNoW = true)
        {
            // All outputs start empty, so a failure partway through leaves any output not yet
            // assigned as an empty string.
            sDisplayVersion = String.Empty;
            sDisplayBuild = String.Empty;
            sInternalVersion = String.Empty;

            try
            {
                //https://msdn.microsoft.com/en-us/library/windows/desktop/ms724439%28v=vs.85%29.aspx
                String sProductName = null;
                String sDisplayWindowsVersion = null;
                String sBuildUbr = null;
                String sCurrentBuildNumber = null;
                String sReleaseId = null;

                Boolean bWindows10 = false;
                WinapiTools.OSVERSIONINFOEX vinfo = new WinapiTools.OSVERSIONINFOEX();

                WinapiTools.GetWindowsDisplayVersion(out sProductName, out sCurrentBuildNumber, out sReleaseId, out sBuildUbr);

                // Strips a leading "Windows " ignoring case, so "Windows 10 Pro" becomes "10 Pro";
                // null, empty or differently prefixed names pass through unchanged.
                sDisplayWindowsVersion = String.IsNullOrEmpty(sProductName) || !sProductName.StartsWith("Windows ", StringComparison.OrdinalIgnoreCase) ? sProductName : sProductName.Substring("Windows ".Length);

                try
                {
                    // The size field must be set before the call, as the Win32 version structure
                    // requires.
                    vinfo.dwOSVersionInfoSize = Marshal.SizeOf(vinfo);

                    WinapiTools.RtlGetVersion(ref vinfo);
                }
                catch (Exception ex1)
                {
                    Globals.Log.Error(MODULENAME, ex1, "RtlGetVersion");

                    // If RtlGetVersion throws, the error is logged and GetVersionEx fills the same
                    // structure instead.
                    WinapiTools.GetVersionEx(ref vinfo);
                }

                // The release id is shown only for major version 10 or later with a non-empty id;
                // otherwise the major.minor pair is shown.
                bWindows10 = vinfo.dwMajorVersion >= 10 && !String.IsNullOrEmpty(sReleaseId);

                // Example: stripped name "10 Pro", release id "2009" and a 64-bit OS give "10 Pro
                // (2009) " plus the x64 label. On major 6, minor 1 without a release id, the
                // middle part becomes "6.1". The bitness labels are the same ones the Outlook text
                // uses.
                sDisplayVersion = String.Format("{0} ({1}) {2}", bDisplayVersionNoW ? sDisplayWindowsVersion : sProductName, bWindows10 ? sReleaseId : String.Format("{0}.{1}", vinfo.dwMajorVersion, vinfo.dwMinorVersion), Environment.Is64BitOperatingSystem ? Globals.Lang.Layer1.OUTLOOK_VERSION__X64 : Globals.Lang.Layer1.OUTLOOK_VERSION__X86);
                // Example: build 19045, revision "3803" and current build "19045" give
                // "19045.3803: 19045"; the revision is added only in the release-id case, and the
                // suffix only when a current build was read.
                sDisplayBuild = String.Format("{0}{1}{2}", vinfo.dwBuildNumber, bWindows10 && !String.IsNullOrEmpty(sBuildUbr) ? "." + sBuildUbr : String.Empty, !String.IsNullOrEmpty(sCurrentBuildNumber) ? ": " + sCurrentBuildNumber : String.Empty);
                // Dotted major.minor.build, such as "10.0.19045".
                sInternalVersion = String.Format("{0}.{1}.{2}", vinfo.dwMajorVersion, vinfo.dwMinorVersion, vinfo.dwBuildNumber);
            }
            catch (Exception e1)
            {
                Globals.Log.Error(MODULENAME, e1, "Windows Version");
            }
        }

        /// <summary>
        /// Backing fields for the two search flags, changed only through their private setters.
        /// </summary>
        private Boolean m_bAnyFound;
        private Boolean m_bMoreFound;
        /// <summary>
        /// Starts empty rather than null, so SearchBoxText reads as empty before any input.
        /// </summary>
        private String m_sSearchText = String.Empty;
        
        /// <summary>
        /// Filled in the constructor and only queried afterwards by Search.
        /// </summary>
        private SearchAliases<SearchResult> m_SearchAliases;

        /// <summary>
        /// Immutable description of one search hit: a Layer2VM item type, plus a product when that
        /// type is EItem.Product. Equality is defined through the packed hash code.
        /// </summary>
        private class SearchResult
        {
            public Layer2VM.EItem eType { get; private set; }
            public EProduct? Product { get; private set; }

            /// <summary>
            /// Product hits always get the Product type.
            /// </summary>
            public SearchResult(EProduct eProduct)
            {
                eType = Layer2VM.EItem.Product;
                Product = eProduct;
            }

            public SearchResult(Layer2VM.EItem eType)
            {
                // Rejecting EItem.Product here means a Product-type result can only come from the
                // other constructor, so it always has a product value.
                if (eType == Layer2VM.EItem.Product)
                {
                    throw new Exception("wrong constructor");
                }

                this.eType = eType;
                Product = null;
            }

            /// <summary>
            /// Returns the product name when there is one, otherwise the item type.
            /// </summary>
            public override String ToString()
            {
                if (Product == null)
                {
                    return eType.ToString();
                }
                else
                {
                    return Product.Value.ToString();
                }
            }

            public override Int32 GetHashCode()
            {
                // Packs the low 16 bits of the item type into the upper half and the low 16 bits
                // of the product into the lower half, counting a null product as 0. Example: type
                // 5 with no product gives 0x00050000.
                return ((Int32)eType & 0xFFFF) << 16 | ((Int32)(Product == null ? 0 : Product.Value) & 0xFFFF);
            }

            public override Boolean Equals(object o)
            {
                SearchResult otherResult = o as SearchResult; 

                // Two results are equal when their packed codes are equal, that is, the same type
                // and the same product within those 16 bits.
                return otherResult != null && GetHashCode() == otherResult.GetHashCode();
            }
        }

        /// <summary>
        /// Top-level menu entries; values start at 1, and UnifiedInbox has the highest value even
        /// though the constructor adds it first.
        /// </summary>
        public enum EItem
        {
            OutlookFiles = 1,
            OfficeOutlook = 2,
            OutlookShortcuts = 3,
            Synchronize,
            MoveMigrate,
            Backup,
            ManageFiles,
            RemoveDuplicates,
            Activate,
            Help,
            Support,
            About,
            UnifiedInbox
        }

        /// <summary>
        /// One menu tile: a header, description and icon chosen by type, a visibility flag, and a
        /// command that performs the type's action.
        /// </summary>
        public class Item : ViewModel
        {
            private const String MODULENAME = "Layer1VM.Item";

            public EItem eType { get; private set; }

            /// <summary>
            /// Header, Desc and GeometryData are set once by the constructor, and their setters
            /// raise no change notification.
            /// </summary>
            public String Header { get; set; }
            public String Desc { get; set; }

            public Geometry GeometryData { get; set; }

            public Brush ThemeColor { get { return Globals.ThemeColorBrush; } }

            /// <summary>
            /// The setter always raises notifications for both IsVisible and the derived
            /// Visibility, even when the value is unchanged.
            /// </summary>
            public Boolean IsVisible { get { return m_bVisible; } set { m_bVisible = value; OnPropertyChanged("IsVisible"); OnPropertyChanged("Visibility"); } }
            public Visibility Visibility { get { return IsVisible ? Visibility.Visible : Visibility.Collapsed; } }

            // -----
            public RelayCommand ExecCommand { get; private set; }

            /// <summary>
            /// Entries start visible; the constructor changes this only for Activate.
            /// </summary>
            private Boolean m_bVisible = true;

            // -----
            public Item(EItem eType, Boolean bDesignMode)
            {
                // Every EItem value has a case, so the default only catches numbers outside the
                // enum, which throw. FindResource throws when its icon key is missing, while
                // TryFindResource leaves GeometryData null.
                switch (eType)
                {
                    case EItem.UnifiedInbox:
                        Header = Globals.Lang.Layer1.UNIFIED_INBOX_HEADER;
                        Desc = Globals.Lang.Layer1.UNIFIED_INBOX_DESC;
                        GeometryData = Application.Current.TryFindResource("UnifiedInboxIcon") as Geometry;
                        break;

                    case EItem.OutlookFiles:
                        Header = Globals.Lang.Layer1.OUTLOOK_FILES_HEADER;
                        Desc = Globals.Lang.Layer1.OUTLOOK_FILES_DESC;
                        GeometryData = Application.Current.TryFindResource("ProductInstallerIcon") as Geometry;
                        break;

                    case EItem.OfficeOutlook:
                        Header = Globals.Lang.Layer1.OFFICE_OUTLOOK_HEADER;
                        Desc = Globals.Lang.Layer1.OFFICE_OUTLOOK_DESC;
                        GeometryData = Application.Current.TryFindResource("OutlookRepairIcon") as Geometry;
                        break;

                    case EItem.OutlookShortcuts:
                        Header = Globals.Lang.Layer1.OUTLOOK_SHORTCUTS_HEADER;
                        Desc = Globals.Lang.Layer1.OUTLOOK_SHORTCUTS_DESC;
                        GeometryData = Application.Current.FindResource("OutlookIconPlusIcon") as Geometry;
                        break;

                    case EItem.Synchronize:
                        Header = Globals.Lang.Layer1.SYNC_HEADER;
                        Desc = Globals.Lang.Layer1.SYNC_DESC;
                        GeometryData = Application.Current.TryFindResource("Sync2Icon") as Geometry;
                        break;

                    case EItem.MoveMigrate:
                        Header = Globals.Lang.Layer1.MOVE_MIGRATE_HEADER;
                        Desc = Globals.Lang.Layer1.MOVE_MIGRATE_DESC;
                        GeometryData = Application.Current.TryFindResource("PSTMoverIcon") as Geometry;
                        break;

                    case EItem.Backup:
                        Header = Globals.Lang.Layer1.BACKUP_HEADER;
                        Desc = Globals.Lang.Layer1.BACKUP_DESC;
                        GeometryData = Application.Current.TryFindResource("SPBIcon") as Geometry;
                        break;

                    case EItem.ManageFiles:
                        Header = Globals.Lang.Layer1.MANAGE_FILES_HEADER;
                        Desc = Globals.Lang.Layer1.MANAGE_FILES_DESC;
                        GeometryData = Application.Current.TryFindResource("PSTSplitterIcon") as Geometry;
                        break;

                    case EItem.RemoveDuplicates:
                        Header = Globals.Lang.Layer1.REMOVE_DUPLICATES_HEADER;
                        Desc = Globals.Lang.Layer1.REMOVE_DUPLICATES_DESC;
                        GeometryData = Application.Current.TryFindResource("DRIcon") as Geometry;
                        break;

                    case EItem.Activate:
                        Header = Globals.Lang.Layer1.ACTIVATE_HEADER;
                        Desc = Globals.Lang.Layer1.ACTIVATE_DESC;
                        GeometryData = Application.Current.FindResource("ActivateIcon") as Geometry;
                        if (!bDesignMode)
                        {
                            // Outside design mode the Activate entry is shown only while GetRest()
                            // is nonzero, the same test RefreshVisibility and Exec use.
                            IsVisible = Globals.Lib4Team.GetRest() != 0;
                        }
                        break;

                    case EItem.Help:
                        Header = Globals.Lang.Layer1.HELP_HEADER;
                        Desc = Globals.Lang.Layer1.HELP_DESC;
                        GeometryData = Application.Current.FindResource("HelpIcon") as Geometry;
                        break;

                    case EItem.About:
                        Header = Globals.Lang.Layer1.ABOUT_HEADER;
                        Desc = Globals.Lang.Layer1.ABOUT_DESC;
                        GeometryData = Application.Current.FindResource("AboutIcon") as Geometry;
                        break;

                    case EItem.Support:
                        Header = Globals.Lang.Layer1.SUPPORT_HEADER;
                        Desc = Globals.Lang.Layer1.SUPPORT_DESC;
                        GeometryData = Application.Current.FindResource("PremiumSupport") as Geometry;
                        break;

                    default:
                        throw new Exception("Invalid eType = " + eType.ToString());
                }
                this.eType = eType;

                ExecCommand = new RelayCommand(Exec);
            }
            /// <summary>
            /// Starts from the current value, so types with no rule keep it, and a condition that
            /// throws is logged and also leaves the old value. IsVisible is then reassigned, which
            /// notifies even when nothing changed.
            /// </summary>
            public void RefreshVisibility()
            {
                Boolean bVisible = IsVisible;

                try
                {
                    switch (eType)
                    {
                        case EItem.UnifiedInbox:
                            bVisible = Globals.UnifiedInbox_IsAvailable;
                            break;

                        case EItem.OutlookShortcuts:
                            bVisible = OutlookInfo.IsInstalled;
                            break;

                        case EItem.Activate:
                            bVisible = Globals.Lib4Team.GetRest() != 0;
                            break;

                        // Help and Support are forced visible on every refresh.
                        case EItem.Help:
                        case EItem.Support:
                            bVisible = true;
                            break;

                        case EItem.OutlookFiles:
                        case EItem.OfficeOutlook:
                        case EItem.Synchronize:
                        case EItem.MoveMigrate:
                        case EItem.Backup:
                        case EItem.ManageFiles:
                        case EItem.RemoveDuplicates:
                        case EItem.About:
                            break;

                        default:
                            Globals.Log.Assert(false, "Layer1VM.Item.RefreshVisibility", "140");
                            break;
                    }
                }
                catch (Exception e1)
                {
                    Globals.Log.Error("Layer1VM.Item.RefreshVisibility", e1, eType.ToString());
                }
                IsVisible = bVisible;
            }
            /// <summary>
            /// Runs the action for this entry; most types open the matching Layer2VM screen through
            /// MainWnd.Instance.VM, and errors are logged rather than rethrown.
            /// </summary>
            private void Exec(Object o)
            {
                try
                {
                    switch (eType)
                    {
                        case EItem.UnifiedInbox:
                            // Unified Inbox opens the third layer directly; the second layer is
                            // reset to None only when that switch succeeds.
                            if (MainWnd.Instance.VM.SwitchToLayer3(Layer3VM.EType.UnifiedInbox))
                            {
                                MainWnd.Instance.VM.Layer2Type = Layer2VM.EType.None;
                            }
                            break;

                        case EItem.OutlookFiles:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.OutlookFiles);
                            break;

                        case EItem.OfficeOutlook:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.OfficeOutlook);
                            break;

                        case EItem.OutlookShortcuts:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.OutlookShortcuts);
                            break;

                        case EItem.Synchronize:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.Synchronize);
                            break;

                        case EItem.MoveMigrate:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.MoveMigrate);
                            break;

                        case EItem.Backup:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.Backup);
                            break;

                        case EItem.ManageFiles:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.ManageFiles);
                            break;

                        case EItem.RemoveDuplicates:
                            MainWnd.Instance.VM.SwitchToLayer2(Layer2VM.EType.RemoveDuplicates);
                            break;

                        case EItem.Activate:
                            // If GetRest() is already zero the entry just hides itself; otherwise
                            // Activate runs and visibility is rechecked, so the entry disappears
                            // once GetRest() returns zero.
                            if (Globals.Lib4Team.GetRest() == 0)
                            {
                                IsVisible = false;
                            }
                            else
                            {
                                Globals.Lib4Team.Activate();
                                IsVisible = Globals.Lib4Team.GetRest() != 0;
                            }
                            break;

                        case EItem.Help:
                            Globals.Lib4Team.ShowContextHelp();
                            break;

                        case EItem.Support:
                            // Opens the premium support product's website address with its
                            // arguments through the shell.
                            Globals.ShellExec(CProducts.Instance[EProduct.PremiumSupport].Website_withArgs);
                            break;

                        case EItem.About:
                            Globals.Lib4Team.ShowAbout();
                            break;

                        default:
                            Globals.Log.Assert(false, "Layer1VM.Item.Exec", "140");
                            break;
                    }
                }
                catch (Exception e1)
                {
                    Globals.Log.Error("Layer1VM.Item.Exec", e1, eType.ToString());
                }
            }
        }
    }
}
