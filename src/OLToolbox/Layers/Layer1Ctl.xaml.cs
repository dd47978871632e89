using System.Windows.Controls;

namespace OLToolbox.Layers
{
    /// <summary>
    /// Layer 1: the main menu, the search box, system information and the tool links.
    /// </summary>
    public partial class Layer1Ctl : UserControl
    {
        /// <summary>
        /// This only loads the XAML markup; the control keeps no state of its own in code-behind.
        /// </summary>
        public Layer1Ctl()
        {
            InitializeComponent();
        }
    }
}
