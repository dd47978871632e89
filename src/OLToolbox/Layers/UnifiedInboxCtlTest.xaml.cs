/*
 * A WPF window whose only code-behind behaviour is building its markup-declared content when
 * constructed.
 */
namespace OLToolbox.Layers
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for UnifiedInboxCtlTest.xaml
    /// </summary>
    public partial class UnifiedInboxCtlTest : Window
    {
        #region Construction – Destruction

        public UnifiedInboxCtlTest()
        {
            // Loads the XAML content; without this call the window would show none of it.
            this.InitializeComponent();
        }

        #endregion
    }
}
