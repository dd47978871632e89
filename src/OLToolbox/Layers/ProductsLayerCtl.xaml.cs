using System.Windows.Controls;

namespace OLToolbox.Layers
{
    /// <summary>
    /// The list of the products in four groups (ProductsLayerVM): the first layer of the Products window.
    /// </summary>
    public partial class ProductsLayerCtl : UserControl
    {
        public ProductsLayerCtl()
        {
            // Builds the children declared in the XAML; they do not exist before this call.
            InitializeComponent();
        }
    }
}
