/*
 * Backs the Layer 2 page, which lists the tools and product pages of one category. Init looks the
 * category up in a static table, builds one Item per entry, and raises change notices for the
 * category and title. OnEnter recomputes each item's visibility, so changes since the items were
 * built are picked up. When clicked, an Item switches the main window to Layer 3 or 4, runs a
 * Layer 1 command, opens the index-rebuild help window, or calls Layer2Tools. Errors in Init,
 * Back, IsVisible and Exec are logged instead of thrown.
 */
using JaldaRel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace OLToolbox.Layers
{
    public class Layer2VM : ViewModel
    {
        private const String MODULENAME = "Layer2VM";

        /// <summary>
        /// The category shown on the page. None has no entry in the table, so Init(None) leaves an
        /// empty title and no items. Exec also uses None to clear the main window's last category.
        /// </summary>
        public enum EType
        {
            None = 0,
            OutlookFiles,
            OfficeOutlook,
            OutlookShortcuts,
            Synchronize,
            MoveMigrate,
            Backup,
            ManageFiles,
            RemoveDuplicates,
        }

        /// <summary>
        /// Numbering starts at 1, so default(EItem) matches no member, and the Item constructor
        /// rejects it. Product marks an entry that stands for an EProduct, which the item carries
        /// in peProduct.
        /// </summary>
        public enum EItem
        {
            RepairPST = 1,
            RepairOffice,
            RebuildIndex,
            UnifiedInbox,
            UpdateOffice,
            OutlookVisualStyle,
            RunOutlook,
            AddinLoadBehavior,
            OutlookMailCpl,
            ComAddins,
            DataFileManager,
            OutlookFileLocation,
            OutlookFileLocationPst,
            OutlookFileLocationOst,
            Product,
        }

        /// <summary>
        /// Set only by Init. The private setter raises no notice, so Init raises it by hand.
        /// </summary>
        public EType eType { get; private set; }
        public String Title { get; private set; }
        /// <summary>
        /// Init reuses this same collection instance and clears and refills it, so bindings to
        /// Items stay attached across categories.
        /// </summary>
        public ObservableCollection<Item> Items { get; private set; }

        public Brush ThemeColor { get { return Globals.ThemeColorBrush; } }

        public String BackLabel { get { return Globals.Lang.Layer2.BACK; } }
        public RelayCommand BackCommand { get; private set; }

        // The items of each category, in their order: an EItem is a tool, an EProduct is the page of that product
        private static readonly Dictionary<EType, Object[]> m_mapType2Items = new Dictionary<EType, Object[]>
        {
            { EType.OutlookFiles, new Object[] { EItem.OutlookFileLocationPst, EItem.OutlookFileLocationOst, EItem.DataFileManager, EItem.RepairPST,
                EProduct.SafePSTBackup, EProduct.OstPstViewer, EProduct.OST2, EProduct.PSTSplitter, EProduct.PSTMerger, EProduct.PSTMover } },
            { EType.OfficeOutlook, new Object[] { EItem.RepairOffice, EItem.UpdateOffice, EItem.OutlookVisualStyle, EItem.AddinLoadBehavior,
                EItem.ComAddins, EItem.OutlookMailCpl, EItem.RebuildIndex, EProduct.PremiumSupport } },
            { EType.OutlookShortcuts, new Object[] { EItem.RunOutlook, EItem.UnifiedInbox, EProduct.SendLater } },
            { EType.Synchronize, new Object[] { EProduct.Sync2, EProduct.Sync2Cloud, EProduct.SyncGene, EProduct.vCardWizard } },
            { EType.MoveMigrate, new Object[] { EProduct.PSTMover, EProduct.OST2, EProduct.vCardWizard } },
            { EType.Backup, new Object[] { EProduct.SafePSTBackup, EItem.OutlookFileLocationPst, EItem.OutlookFileLocationOst } },
            { EType.ManageFiles, new Object[] { EProduct.PSTSplitter, EProduct.PSTMerger, EProduct.OST2, EProduct.OstPstViewer, EItem.RepairPST } },
            { EType.RemoveDuplicates, new Object[] { EProduct.DuplicateRemover, EProduct.DuplicateKiller, EProduct.Mergix } },
        };

        /// <summary>
        /// In the designer, items skip IsVisible, so no Outlook, Office or registry lookups run
        /// there, and every item keeps its initial visible state.
        /// </summary>
        private readonly Boolean m_bDesignMode;

        public Layer2VM()
        {
            // GetIsInDesignMode needs a DependencyObject. A fresh instance is enough to tell
            // whether the code runs inside the designer.
            m_bDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());

            Items = new ObservableCollection<Item>();
            BackCommand = new RelayCommand(Back);
            Title = String.Empty;
        }

        /// <summary>
        /// Can be called again for another category. Each call replaces the title and the items.
        /// </summary>
        public void Init(EType eType)
        {
            try
            {
                this.eType = eType;
                Title = GetTitle(eType);

                // Cleared first so that a second call does not append to the previous category's
                // items.
                Items.Clear();

                Object[] arItems;
                if (m_mapType2Items.TryGetValue(eType, out arItems))
                {
                    foreach (Object o in arItems)
                    {
                        // The type of the entry picks the constructor. An EProduct becomes an Item
                        // with EItem.Product and that product, and any other entry is cast to
                        // EItem with no product. For example, OutlookShortcuts gives RunOutlook,
                        // UnifiedInbox and one Product item, in that order.
                        Items.Add(o is EProduct ? new Item(EItem.Product, (EProduct)o, m_bDesignMode) : new Item((EItem)o, null, m_bDesignMode));
                    }
                }
            }
            catch (Exception e1)
            {
                // An exception from an Item constructor stops the loop. Items keeps the entries
                // added before it, and the notices below still fire.
                Globals.Log.Error(MODULENAME + ".Init", e1, eType.ToString());
            }

            // These notices come after the try block, so the title and category are refreshed on
            // the page even when building the items failed.
            OnPropertyChanged("eType");
            OnPropertyChanged("Title");
        }

        public void OnEnter()
        {
            // Visible's setter raises both Visible and Visibility, so each item's row is shown or
            // collapsed again.
            foreach (Item item in Items)
            {
                item.RefreshVisibility();
            }
        }

        /// <summary>
        /// Nothing to cancel here: bCancel is left as it was.
        /// </summary>
        public void OnWindowClosing(ref Boolean bCancel)
        {
        }

        public void OnWindowClosed()
        {
        }

        /// <summary>
        /// Uses the same Layer 1 header texts as the category buttons. None and any value without a
        /// case give an empty title.
        /// </summary>
        private static String GetTitle(EType eType)
        {
            switch (eType)
            {
                case EType.OutlookFiles: return Globals.Lang.Layer1.OUTLOOK_FILES_HEADER;
                case EType.OfficeOutlook: return Globals.Lang.Layer1.OFFICE_OUTLOOK_HEADER;
                case EType.OutlookShortcuts: return Globals.Lang.Layer1.OUTLOOK_SHORTCUTS_HEADER;
                case EType.Synchronize: return Globals.Lang.Layer1.SYNC_HEADER;
                case EType.MoveMigrate: return Globals.Lang.Layer1.MOVE_MIGRATE_HEADER;
                case EType.Backup: return Globals.Lang.Layer1.BACKUP_HEADER;
                case EType.ManageFiles: return Globals.Lang.Layer1.MANAGE_FILES_HEADER;
                case EType.RemoveDuplicates: return Globals.Lang.Layer1.REMOVE_DUPLICATES_HEADER;
                default: return String.Empty;
            }
        }

        /// <summary>
        /// The command parameter is not used, and a failed switch is only logged.
        /// </summary>
        private void Back(Object o)
        {
            try
            {
                MainWnd.Instance.VM.SwitchToLayer1();
            }
            catch (Exception e1)
            {
                Globals.Log.Error(MODULENAME + ".Back", e1);
            }
        }

        /// <summary>
        /// One row of the list, either a tool (EItem) or a product page (EItem.Product with
        /// peProduct).
        /// </summary>
        public class Item : ViewModel
        {
            private const String MODULENAME = "Layer2VM.Item";

            public EItem eType { get; private set; }
            /// <summary>
            /// Non-null only when eType is Product (see the constructor).
            /// </summary>
            public EProduct? peProduct { get; private set; }

            public String Header { get; set; }
            public String Desc { get; set; }

            public Geometry GeometryData { get; set; }

            public Brush ThemeColor { get { return Globals.ThemeColorBrush; } }

            // Not "IsVisible": that name is the static rule below (a property cannot share a method's name)
            public Boolean Visible { get { return m_bVisible; } set { m_bVisible = value; OnPropertyChanged("Visible"); OnPropertyChanged("Visibility"); } }
            /// <summary>
            /// Collapsed instead of Hidden, so a hidden item takes no space in the list. Its change
            /// notice is raised from Visible's setter.
            /// </summary>
            public Visibility Visibility { get { return Visible ? Visibility.Visible : Visibility.Collapsed; } }

            // -----
            public RelayCommand ExecCommand { get; private set; }

            /// <summary>
            /// Starts true, so items built in the designer, where IsVisible is skipped, stay
            /// visible.
            /// </summary>
            private Boolean m_bVisible = true;

            // -----
            public Item(EItem eType, EProduct? peProduct, Boolean bDesignMode)
            {
                LangEx.Layer2Section lang = Globals.Lang.Layer2;
                LangEx.GlobalsSection langP = Globals.Lang.Globals;

                // Each case sets the header, the description and the resource key of the icon. An
                // unknown EItem or EProduct throws, and Init catches it.
                switch (eType)
                {
                    case EItem.RepairPST: SetTexts(lang.REPAIR_PST_HEADER, lang.REPAIR_PST_DESC, "OutlookRepairIcon"); break;
                    case EItem.RepairOffice: SetTexts(lang.REPAIR_OFFICE_HEADER, lang.REPAIR_OFFICE_DESC, "InstallationFixIcon"); break;
                    case EItem.RebuildIndex: SetTexts(lang.REBUILD_INDEX_HEADER, lang.REBUILD_INDEX_DESC, "OutlookRepairIcon"); break;
                    case EItem.UnifiedInbox: SetTexts(lang.UNIFIED_INBOX_HEADER, lang.UNIFIED_INBOX_DESC, "UnifiedInboxIcon"); break;
                    case EItem.UpdateOffice: SetTexts(lang.UPDATE_OFFICE_HEADER, lang.UPDATE_OFFICE_DESC, "ProductInstallerIcon"); break;
                    // The description depends on the current registry state when the item is
                    // built. Exec reads it again after a toggle.
                    case EItem.OutlookVisualStyle: SetTexts(lang.OUTLOOK_VISUAL_STYLE_HEADER, VisualStyleDesc, "OutlookIconPlusIcon"); break;
                    case EItem.RunOutlook: SetTexts(lang.RUN_OUTLOOK_HEADER, lang.RUN_OUTLOOK_DESC, "OutlookIconPlusIcon"); break;
                    case EItem.AddinLoadBehavior: SetTexts(lang.ADDIN_LOAD_BEHAVIOR_HEADER, lang.ADDIN_LOAD_BEHAVIOR_DESC, "InstallationFixIcon"); break;
                    case EItem.OutlookMailCpl: SetTexts(lang.OUTLOOK_MAIL_CPL_HEADER, lang.OUTLOOK_MAIL_CPL_DESC, "OutlookIconPlusIcon"); break;
                    case EItem.ComAddins: SetTexts(lang.COM_ADDINS_HEADER, lang.COM_ADDINS_DESC, "OutlookIconPlusIcon"); break;
                    case EItem.DataFileManager: SetTexts(lang.DATA_FILE_MANAGER_HEADER, lang.DATA_FILE_MANAGER_DESC, "ProductInstallerIcon"); break;
                    case EItem.OutlookFileLocation: SetTexts(lang.OUTLOOK_FILE_LOCATION_HEADER, lang.OUTLOOK_FILE_LOCATION_DESC, "ProductInstallerIcon"); break;
                    case EItem.OutlookFileLocationPst: SetTexts(lang.OUTLOOK_FILE_LOCATION_PST_HEADER, lang.OUTLOOK_FILE_LOCATION_PST_DESC, "ProductInstallerIcon"); break;
                    case EItem.OutlookFileLocationOst: SetTexts(lang.OUTLOOK_FILE_LOCATION_OST_HEADER, lang.OUTLOOK_FILE_LOCATION_OST_DESC, "ProductInstallerIcon"); break;

                    case EItem.Product:
                        if (peProduct == null)
                        {
                            // A Product item without a product cannot open any page, so it is
                            // rejected here.
                            throw new ArgumentNullException("peProduct");
                        }
                        switch (peProduct.Value)
                        {
                            case EProduct.Sync2: SetTexts(langP.SYNC2, langP.SYNC2_DESC, "Sync2Icon"); break;
                            case EProduct.Sync2Cloud: SetTexts(langP.SYNC2CLOUD, langP.SYNC2CLOUD_DESC, "Sync2CIcon"); break;
                            case EProduct.SyncGene: SetTexts(langP.SYNCGENE, langP.SYNCGENE_DESC, "SGIcon"); break;
                            case EProduct.Mergix: SetTexts(langP.MERGIX, langP.MERGIX_DESC, "MergixIcon"); break;
                            case EProduct.DuplicateRemover: SetTexts(langP.DR, langP.DR_DESC, "DRIcon"); break;
                            case EProduct.DuplicateKiller: SetTexts(langP.DK, langP.DK_DESC, "DKIcon"); break;
                            case EProduct.SafePSTBackup: SetTexts(langP.SAFEPSTBACKUP, langP.SAFEPSTBACKUP_DESC, "SPBIcon"); break;
                            case EProduct.OstPstViewer: SetTexts(langP.OSTPSTVIEWER, langP.OSTPSTVIEWER_DESC, "OPVIcon"); break;
                            case EProduct.OST2: SetTexts(langP.OST2, langP.OST2_DESC, "OST2Icon"); break;
                            case EProduct.PSTSplitter: SetTexts(langP.PSTSPLITTER, langP.PSTSPLITTER_DESC, "PSTSplitterIcon"); break;
                            case EProduct.PSTMerger: SetTexts(langP.PSTMERGER, langP.PSTMERGER_DESC, "PSTMergerIcon"); break;
                            case EProduct.PSTMover: SetTexts(langP.PSTMOVER, langP.PSTMOVER_DESC, "PSTMoverIcon"); break;
                            case EProduct.vCardWizard: SetTexts(langP.VCARDWIZARD, langP.VCARDWIZARD_DESC, "VWIcon"); break;
                            case EProduct.SendLater: SetTexts(langP.SENDLATER, langP.SENDLATER_DESC, "SLIcon"); break;
                            // a web service with no product page: as Layer 1's Support item
                            case EProduct.PremiumSupport: SetTexts(Globals.Lang.Layer1.SUPPORT_HEADER, Globals.Lang.Layer1.SUPPORT_DESC, "PremiumSupport"); break;
                            default: throw new Exception("Invalid peProduct = " + peProduct.Value.ToString());
                        }
                        break;

                    default:
                        throw new Exception("Invalid eType = " + eType.ToString());
                }
                this.eType = eType;
                // Clears any product passed with a non-Product item, so IsVisible and Exec only
                // see a product on Product items.
                this.peProduct = eType == EItem.Product ? peProduct : null;

                if (!bDesignMode)
                {
                    // Computed once when the item is built. RefreshVisibility recomputes it later.
                    m_bVisible = IsVisible(eType, this.peProduct);
                }

                ExecCommand = new RelayCommand(Exec);
            }

            // Shows whether Outlook runs with Windows' visual styles
            private static String VisualStyleDesc
            {
                // The == false test shows the OFF text only when DISABLETHEMES is confirmed. A
                // null result, when Outlook is not installed, shows the normal description.
                get { return Layer2Tools.IsOutlookVisualStyleEnabled == false ? Globals.Lang.Layer2.OUTLOOK_VISUAL_STYLE_DESC_OFF : Globals.Lang.Layer2.OUTLOOK_VISUAL_STYLE_DESC; }
            }

            private void SetTexts(String sHeader, String sDesc, String sIconKey)
            {
                Header = sHeader;
                Desc = sDesc;
                // TryFindResource returns null for an unknown key, and "as Geometry" gives null
                // for a resource of another type, so a missing icon leaves GeometryData null
                // instead of throwing.
                GeometryData = Application.Current.TryFindResource(sIconKey) as Geometry;
            }

            /// <summary>
            /// Shown only when the tool's target exists. Product pages are always shown.
            /// </summary>
            public static Boolean IsVisible(EItem eType, EProduct? peProduct)
            {
                try
                {
                    switch (eType)
                    {
                        case EItem.Product:
                            return true;

                        case EItem.UnifiedInbox:
                            return Globals.UnifiedInbox_IsAvailable;

                        case EItem.OutlookFileLocation:
                        case EItem.OutlookFileLocationPst:
                            // The general location item and the PST item share the same test: a
                            // default PST path must exist.
                            return !String.IsNullOrEmpty(Globals.GetDefaultPstPath());

                        case EItem.OutlookFileLocationOst:
                            return !String.IsNullOrEmpty(Globals.GetDefaultOstPath());

                        case EItem.OutlookMailCpl:
                            return !String.IsNullOrEmpty(OutlookInfo.MailCplPath);

                        case EItem.UpdateOffice:
                            // Shown when a Click-to-Run client path is known.
                            return !String.IsNullOrEmpty(OfficeInfo.OfficeC2RClientPath);

                        case EItem.RepairOffice:
                            // Runs the uninstall-entry query every time visibility is computed.
                            return Layer2Tools.GetOfficeToRepair() != null;

                        case EItem.RepairPST:
                        case EItem.RebuildIndex:
                        case EItem.OutlookVisualStyle:
                        case EItem.RunOutlook:
                        case EItem.AddinLoadBehavior:
                        case EItem.ComAddins:
                        case EItem.DataFileManager:
                            // These tools act on the installed Outlook, so they depend only on
                            // whether it is installed.
                            return OutlookInfo.IsInstalled;

                        default:
                            // Every EItem member has a case above, so only a value outside the
                            // enum reaches here. It asserts and hides the item.
                            Globals.Log.Assert(false, MODULENAME + ".IsVisible", eType.ToString());
                            return false;
                    }
                }
                catch (Exception e1)
                {
                    // Any failure during a lookup hides the item instead of breaking the list.
                    Globals.Log.Error(MODULENAME + ".IsVisible", e1, eType.ToString());
                    return false;
                }
            }

            public void RefreshVisibility()
            {
                Visible = IsVisible(eType, peProduct);
            }

            private void Exec(Object o)
            {
                try
                {
                    MainWndVM vmMain = MainWnd.Instance.VM;
                    // Read before the switch below, because switching layers changes LayerIndex.
                    Boolean bFromLayer1 = vmMain.LayerIndex == 1;   // an item of Layer 1's search box
                    Boolean bSwitched = false;

                    switch (eType)
                    {
                        case EItem.Product:
                            // peProduct.Value is present here because the constructor throws for a
                            // Product item without a product.
                            if (peProduct.Value == EProduct.PremiumSupport)
                            {
                                // This entry has no product page, so it opens the product's
                                // website with arguments instead. bSwitched stays false, so the
                                // last category is kept.
                                Globals.ShellExec(CProducts.Instance[EProduct.PremiumSupport].Website_withArgs);
                            }
                            else
                            {
                                // bSwitched is set from the result of SwitchToLayer4, so the
                                // category below is cleared only after an actual switch.
                                bSwitched = vmMain.SwitchToLayer4(peProduct.Value);
                            }
                            break;

                        case EItem.UnifiedInbox:
                            bSwitched = vmMain.SwitchToLayer3(Layer3VM.EType.UnifiedInbox);
                            break;

                        case EItem.RunOutlook:
                            bSwitched = vmMain.SwitchToLayer3(Layer3VM.EType.OutlookCommandLine);
                            break;

                        // Layer 1's links do these, behind the licence check
                        case EItem.OutlookFileLocation:
                        case EItem.OutlookFileLocationPst:
                            // The general location item and the PST item run the same Layer 1
                            // command. The OST item uses the second command.
                            Layer1.OutlookFileLocationCommand.Execute(o);
                            break;

                        case EItem.OutlookFileLocationOst:
                            Layer1.OutlookFileLocation2Command.Execute(o);
                            break;

                        case EItem.OutlookMailCpl:
                            Layer1.OutlookMailCplCommand.Execute(o);
                            break;

                        case EItem.AddinLoadBehavior:
                            Layer1.AddinLoadBehaviorCommand.Execute(o);
                            break;

                        case EItem.ComAddins:
                            Layer1.ComAddinsCommand.Execute(o);
                            break;

                        case EItem.DataFileManager:
                            Layer1.DataFileManagerCommand.Execute(o);
                            break;

                        case EItem.RebuildIndex:
                            // Modal and owned by the main window, so this call returns only after
                            // the help window closes.
                            new Explanation.RebuildIndexHelpWnd { Owner = MainWnd.Instance }.ShowDialog();
                            break;

                        case EItem.RepairPST:
                            Layer2Tools.RepairPST(MainWnd.Instance);
                            break;

                        case EItem.RepairOffice:
                            Layer2Tools.RepairOffice(MainWnd.Instance);
                            break;

                        case EItem.UpdateOffice:
                            Layer2Tools.UpdateOffice(MainWnd.Instance);
                            break;

                        case EItem.OutlookVisualStyle:
                            Layer2Tools.ToggleOutlookVisualStyle(MainWnd.Instance);
                            // Desc is read again from the registry after the toggle, so it shows
                            // the actual state even when the write failed. Desc's setter raises
                            // nothing, so the notice is raised by hand.
                            Desc = VisualStyleDesc;
                            OnPropertyChanged("Desc");
                            break;

                        default:
                            Globals.Log.Assert(false, MODULENAME + ".Exec", eType.ToString());
                            break;
                    }

                    // As Layer 1's own Unified Inbox item: a layer opened from Layer 1 goes back to Layer 1, not to the last category
                    if (bSwitched && bFromLayer1)
                    {
                        vmMain.Layer2Type = EType.None;
                    }
                }
                catch (Exception e1)
                {
                    // Logged with the item type, and the page stays as it was.
                    Globals.Log.Error(MODULENAME + ".Exec", e1, eType.ToString());
                }
            }

            /// <summary>
            /// Read on each use through Layer 1's control, so it follows that control's current
            /// DataContext. The as cast gives null if the DataContext is not a Layer1VM.
            /// </summary>
            private static Layer1VM Layer1 { get { return MainWnd.Instance.ctlLayer1.DataContext as Layer1VM; } }
        }
    }
}
