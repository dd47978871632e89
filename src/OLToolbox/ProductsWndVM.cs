/*
 * The products window's view model switches between two layers: a product list and a single
 * product's page. It builds the window title with admin and debug suffixes. Layer view models are
 * read from the ProductsWnd.Instance controls on each access. Changes to the visible layer raise
 * change notices only when the index really changes.
 */
using OLToolbox.Layers;
using OLToolbox.Resources.Texts;
using System.Windows;

namespace OLToolbox
{
    public class ProductsWndVM : ViewModel
    {
        const string MODULENAME = "ProductsWndVM";

        public string WindowTitle { get; private set; }
        /// <summary>
        /// Holds the current layer. It starts at 1, so the product list is visible first.
        /// </summary>
        private int m_iLayer = 1;

        public Visibility Layer1Visibility { get { return m_iLayer == 1 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Layer2Visibility { get { return m_iLayer == 2 ? Visibility.Visible : Visibility.Collapsed; } }

        public int LayerIndex { get { return m_iLayer; } }

        private ProductsLayerVM Layer1 { get { return ProductsWnd.Instance.ctlLayer1.DataContext as ProductsLayerVM; } }
        private ProductLayerVM Layer2 { get { return ProductsWnd.Instance.ctlLayer2.DataContext as ProductLayerVM; } }

        //---------------------------------------------------------------------

        public ProductsWndVM()
        {
            // Window Title
            string sTitleExtra = string.Empty;
            if (Globals.Options.IsRunningAsAdmin)
                sTitleExtra += (sTitleExtra.Length == 0 ? string.Empty : ", ") + Globals.Lang.MainWnd.TITLE__ADMIN_MODE;
            if (Globals.Options.IsDebug)
                sTitleExtra += (sTitleExtra.Length == 0 ? string.Empty : ", ") + "DEBUG";
            // The suffixes follow the same ", "-joined scheme as the main window, but there is no
            // demo flag here.
            WindowTitle = JaldaRelProducts.WindowTitle + (sTitleExtra.Length == 0 ? string.Empty : string.Format(" ({0})", sTitleExtra));
        }

        //---------------------------------------------------------------------

        public void OnClosing(ref bool bCancelClose)
        {
            // Only the product layer may cancel the close. The list layer and index 0 are not
            // asked.
            switch (LayerIndex)
            {
                case 0: break;
                case 2: Layer2.OnWindowClosing(ref bCancelClose); break;
            }
        }

        public void SwitchToLayer1()
        {
            ShowLayer(1);
        }

        public void SwitchToLayer2(ProductVM item)
        {
            // Init runs before the layer is shown, so the product page already holds the chosen
            // item when it becomes visible.
            Layer2.Init(item);
            ShowLayer(2);
        }

        private void ShowLayer(int iNewIndex)
        {
            // Switching to the already visible layer raises no notices.
            if (m_iLayer == iNewIndex)
                return;
            int iOldLayer = m_iLayer;
            m_iLayer = iNewIndex;

            if (iOldLayer >= 1 && iOldLayer <= 3)
                OnPropertyChanged(string.Format("Layer{0}Visibility", iOldLayer));
            if (iNewIndex >= 1 && iNewIndex <= 3)
                OnPropertyChanged(string.Format("Layer{0}Visibility", iNewIndex));
        }
    }
}
