/*
 * WPF user control code-behind: after loading its XAML layout, it creates a UnifiedInboxVM, keeps
 * it in vm and sets it as the binding data context.
 */
using System.Windows;
using System.Windows.Controls;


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
