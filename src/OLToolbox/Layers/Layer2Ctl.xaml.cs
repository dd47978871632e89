/*
 * Creates its own Layer2VM as the data context and scrolls the second-layer item list back to the
 * top whenever the control's visibility changes.
 */
using OLToolbox.Layers;
using System.Windows;
using System.Windows.Controls;

namespace OLToolbox.Layers
{
    public partial class Layer2Ctl : UserControl
    {
        private readonly Layer2VM VM = new Layer2VM();

        public Layer2Ctl()
        {
            InitializeComponent();
            this.DataContext = VM;
        }

        void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SecondLayerItems.ScrollToTop();
        }
    }
}
