using System.Windows.Controls;

namespace OLToolbox.Layers
{
    /// <summary>
    /// The detail page of one product (ProductLayerVM): Layer 4 of the main window and the second layer of the Products window.
    /// </summary>
    public partial class ProductLayerCtl : UserControl
    {
        /// <summary>
        /// Builds the XAML-defined visual tree. It must run before any named element is used.
        /// </summary>
        public ProductLayerCtl()
        {
            InitializeComponent();
        }
    }
}
