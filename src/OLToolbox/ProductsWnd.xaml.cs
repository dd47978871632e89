/*
 * Creates the products window with a new ProductsWndVM and publishes itself as the static
 * Instance, which the view model uses to reach the layer controls.
 */
using OLToolbox.Layers;
using System.Windows;
using System.Windows.Controls;

namespace OLToolbox
{
    /// <summary>
    /// Interaction logic for ProductsWnd.xaml
    /// </summary>
    public partial class ProductsWnd : Window
    {
        public static ProductsWnd Instance { get; private set; }
        internal ProductsWndVM VM { get { return this.DataContext as ProductsWndVM; } }

        //---------------------------------------------------------------------

        public ProductsWnd()
        {
            InitializeComponent();
            this.DataContext = new ProductsWndVM();

            // Instance is set only after the view model is constructed, so that constructor cannot
            // reach the layer controls through it.
            Instance = this;
        }

        /// <summary>
        /// Cancel is copied to a local because a property cannot be passed by ref. The view model's
        /// answer is then written back.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e) { bool bCancel = e.Cancel; VM.OnClosing(ref bCancel); e.Cancel = bCancel; }
    }
}
