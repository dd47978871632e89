/*
 * The main window's view model keeps track of which of four stacked layers is visible and builds a
 * title suffix from the admin, demo and debug flags. The layer view models are read from the
 * window's layer controls through the MainWnd.Instance singleton. SwitchToLayer is the single path
 * for navigation. It lets layer 3 veto leaving, re-initializes the target layer when a new
 * selection type or product is given, and raises visibility change notices for the old and new
 * layer. It then calls the target layer's OnEnter. Closing requests go only to the visible layer,
 * while the closed notice reaches all four.
 */
using System.Collections.Generic;
using System.Windows;

using OLToolbox.Layers;

namespace OLToolbox
{
    public class MainWndVM : ViewModel
    {
        const string MODULENAME = ".MainWndVM";

        public string WindowTitle { get; private set; }
        /// <summary>
        /// Holds the current layer, 1 to 4, or 0 after an out-of-range index was requested. It
        /// starts at 1, so layer 1 is visible at start-up.
        /// </summary>
        private int m_iLayer = 1;

        /// <summary>
        /// Exactly one of these is Visible at a time. SwitchToLayer raises notices using names
        /// built as "Layer{n}Visibility", so these property names must keep that pattern.
        /// </summary>
        public Visibility Layer1Visibility { get { return m_iLayer == 1 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Layer2Visibility { get { return m_iLayer == 2 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Layer3Visibility { get { return m_iLayer == 3 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Layer4Visibility { get { return m_iLayer == 4 ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// The setter re-initializes Layer2 only when the type differs. It raises no property
        /// change notice of its own.
        /// </summary>
        public Layer2VM.EType Layer2Type
        {
            get { return Layer2.eType; }
            set
            {
                if (Layer2.eType != value)
                    Layer2.Init(value);
            }
        }
        public int LayerIndex { get { return m_iLayer; } }

        /// <summary>
        /// Each access looks the view model up again through MainWnd.Instance, so these are usable
        /// only once that window and its layer controls exist. If a control's DataContext is some
        /// other type, the result is null.
        /// </summary>
        private Layer1VM Layer1 { get { return MainWnd.Instance.ctlLayer1.DataContext as Layer1VM; } }
        private Layer2VM Layer2 { get { return MainWnd.Instance.ctlLayer2.DataContext as Layer2VM; } }
        private Layer3VM Layer3 { get { return MainWnd.Instance.ctlLayer3.DataContext as Layer3VM; } }
        private ProductLayerVM Layer4 { get { return MainWnd.Instance.ctlLayer4.DataContext as ProductLayerVM; } }

        /// <summary>
        /// Holds one ProductVM per product, created once in the constructor and reused every time
        /// layer 4 shows that product.
        /// </summary>
        Dictionary<EProduct, ProductVM> m_mapProduct2VM;

        //---------------------------------------------------------------------

        public MainWndVM()
        {
            // Window Title
            string sTitleExtra = string.Empty;
            // Each active flag appends its text, joined by ", ". For example, admin plus debug
            // gives "TITLE (admin text, DEBUG)", while no flags leave the bare title.
            if (Globals.Options.IsRunningAsAdmin)
                sTitleExtra += (sTitleExtra.Length == 0 ? string.Empty : ", ") + Globals.Lang.MainWnd.TITLE__ADMIN_MODE;
            if (Globals.IsDemoBuild)
                sTitleExtra += (sTitleExtra.Length == 0 ? string.Empty : ", ") + Globals.Lang.MainWnd.TITLE__DEMO_MODE;
            if (Globals.Options.IsDebug)
                sTitleExtra += (sTitleExtra.Length == 0 ? string.Empty : ", ") + "DEBUG";
            WindowTitle = Globals.Lang.MainWnd.TITLE + (sTitleExtra.Length == 0 ? string.Empty : string.Format(" ({0})", sTitleExtra));
            
            // Init Layer4 ViewModels, one per EProduct
            EProduct[] arrProducts = new EProduct[]
            {
                EProduct.Sync2,
                EProduct.Sync2Cloud,
                EProduct.SyncGene,
                EProduct.Mergix,
                EProduct.DuplicateRemover,
                EProduct.DuplicateKiller,
                EProduct.SafePSTBackup,
                EProduct.OstPstViewer,
                EProduct.OST2,
                EProduct.PSTSplitter,
                EProduct.PSTMerger,
                EProduct.PSTMover,
                EProduct.vCardWizard,
                EProduct.SendLater
            };
            m_mapProduct2VM = new Dictionary<EProduct, ProductVM>();
            // Dictionary.Add throws on a duplicate key, so each product may appear only once in
            // the array above.
            foreach (EProduct ePrd in arrProducts)
                m_mapProduct2VM.Add(ePrd, new ProductVM(ePrd, EWnd.Main));

            Layer4.Owner = EWnd.Main;

            // At start-up - Enter Layer1
            Layer1.OnEnter(); // There is no other way to trigger Layer1 OnEnter
        }

        //---------------------------------------------------------------------

        public void OnClosing(ref bool bCancelClose)
        {
            // Only the visible layer gets the chance to cancel the close. Index 0 means no layer
            // is shown, so nothing is asked.
            switch (LayerIndex)
            {
                case 0: break;
                case 1: Layer1.OnWindowClosing(ref bCancelClose); break;
                case 2: Layer2.OnWindowClosing(ref bCancelClose); break;
                case 3: Layer3.OnWindowClosing(ref bCancelClose); break;
                case 4: Layer4.OnWindowClosing(ref bCancelClose); break;
            }
        }

        /// <summary>
        /// Every layer is notified, whether or not it is the one currently visible.
        /// </summary>
        public void OnClosed()
        {
            Layer1.OnWindowClosed();
            Layer2.OnWindowClosed();
            Layer3.OnWindowClosed();
            Layer4.OnWindowClosed();
        }

        public static void Feedback(object o)
        {
            MessageBox.Show("TODO: Feedback");
        }

        public static void ContactUs(object o)
        {
            Globals.ShellExec(Globals.Lang.Globals.CONTACT_US_URL, null);
        }

        public bool SwitchToLayer1()
        {
            return SwitchToLayer(1);
        }
        /// <summary>
        /// The enum is cast to int? so the shared SwitchToLayer can carry either layer's type. A
        /// null type keeps the layer's current selection.
        /// </summary>
        public bool SwitchToLayer2(Layer2VM.EType? peType = null)
        {
            return SwitchToLayer(2, (int?)peType);
        }
        public bool SwitchToLayer3(Layer3VM.EType? peType = null)
        {
            return SwitchToLayer(3, (int?)peType);
        }
        public bool SwitchToLayer4(EProduct eProduct, bool bAutoInstall = false)
        {
            return SwitchToLayer(4, null, eProduct, bAutoInstall);
        }

        private bool SwitchToLayer(int iNewIndex, int? peType = null, EProduct? peProduct = null, bool bAutoInstall = false)
        {
            ProductVM vmProduct = null;

            // Only leaving layer 3 can be vetoed. If its OnExit sets the flag, the state stays as
            // it was and false is returned.
            if (m_iLayer != iNewIndex && m_iLayer == 3)
            {
                bool bCancel = false;
                Layer3.OnExit(ref bCancel);
                if (bCancel)
                    return false; // Skip layer change
            }

            switch (iNewIndex)
            {
                case 1:
                    // Layer1 does not have/accept any selection type
                    Globals.Log.Assert(!peType.HasValue, MODULENAME + ".SwitchToLayer", "67");
                    break;
                case 2:
                    // Layer2 is re-initialized only when the requested type differs from its
                    // current one.
                    if (peType != null && (int)Layer2.eType != peType.Value)
                        Layer2.Init((Layer2VM.EType)peType);
                    break;
                case 3:
                    // Layer3 is also re-initialized when it is already showing, so asking again
                    // for the same type while on layer 3 refreshes it.
                    if (peType != null && ((int)Layer3.eType != peType.Value || m_iLayer == 3))
                        Layer3.Init((Layer3VM.EType)peType);
                    break;
                case 4:
                    // A missing or unmapped product logs an assertion and returns false, leaving
                    // the current layer unchanged.
                    if (!peProduct.HasValue || !m_mapProduct2VM.TryGetValue(peProduct.Value, out vmProduct))
                    {
                        Globals.Log.Assert(false, MODULENAME + ".SwitchToLayer", "147");
                        return false;
                    }
                    Layer4.Init(vmProduct);
                    break;
                default:
                    // An unknown index becomes 0, which collapses all four layers.
                    iNewIndex = 0;
                    break;
            }

            // Notices and OnEnter fire only on a real change. For example, going from 3 to 2
            // raises Layer3Visibility, calls Layer2.OnEnter, then raises Layer2Visibility.
            // Re-selecting the current layer only runs the Init step above.
            if (m_iLayer != iNewIndex)
            {
                int iOldLayer = m_iLayer;
                m_iLayer = iNewIndex;

                if (iOldLayer >= 1 && iOldLayer <= 4)
                    OnPropertyChanged(string.Format("Layer{0}Visibility", iOldLayer));
                if (iNewIndex >= 1 && iNewIndex <= 4)
                {
                    switch (iNewIndex)
                    {
                        case 1: Layer1.OnEnter(); break;
                        case 2: Layer2.OnEnter(); break;
                        case 3: Layer3.OnEnter(); break;
                        // Layer 4 has no OnEnter step; its Init call above prepares it.
                        case 4: break;
                        default: Globals.Log.Assert(false, MODULENAME + ".SwitchToLayer", "189"); break;
                    }

                    OnPropertyChanged(string.Format("Layer{0}Visibility", iNewIndex));
                }
            }

            // Exclusively for Layer4 - optionally initiate install already
            if (iNewIndex == 4)
                if (bAutoInstall)
                    Layer4.Install();

            // True means the switch was accepted, including when the layer index did not change.
            return true;
        }
    }
}
