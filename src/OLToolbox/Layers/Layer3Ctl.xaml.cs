/*
 * Builds the Layer3VM from the view models of two child controls.
 */
using OLToolbox.Layers;
using System.Windows;
using System.Windows.Controls;

namespace OLToolbox.Layers
{
    /// <summary>
    /// Interaction logic for Layer3Ctl.xaml
    /// </summary>
    public partial class Layer3Ctl : UserControl
    {
        private readonly Layer3VM viewModel;

        //---------------------------------------------------------------------

        public Layer3Ctl()
        {
            InitializeComponent();
            // InitializeComponent must run first, because it creates the child controls whose vm
            // fields are passed here.
            viewModel = new Layer3VM(ctlOutlookCmd.vm, ctlUnifiedInbox.vm);
            this.DataContext = viewModel;
        }
    }
}
