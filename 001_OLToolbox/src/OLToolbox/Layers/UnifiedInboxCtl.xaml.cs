using System.Windows;
using System.Windows.Controls;

using Log = Globals.Log;
using CFG = Globals.CConfig;

namespace OLToolbox.Layers
{
    /// <summary>
    /// Interaction logic for UnifiedInboxCtl.xaml
    /// </summary>
    public partial class UnifiedInboxCtl : System.Windows.Controls.UserControl
    {
        internal readonly UnifiedInboxVM vm;

        public UnifiedInboxCtl()
        {
            InitializeComponent();
            this.DataContext = vm = new UnifiedInboxVM();
        }
    }
}
