using System.Windows;

namespace OLToolbox.Layers.Explanation
{
    /// <summary>
    /// The wizard that explains how to rebuild Outlook's search index in Windows' Indexing Options (RebuildIndexHelpWndVM).
    /// </summary>
    public partial class RebuildIndexHelpWnd : Window
    {
        public RebuildIndexHelpWnd()
        {
            InitializeComponent();
            // The view model closes this window through the OnClose callback instead of holding a
            // reference to it.
            this.DataContext = new RebuildIndexHelpWndVM(OnClose);
        }

        /// <summary>
        /// WPF throws when DialogResult is set on a window that was opened with Show() instead of
        /// ShowDialog().
        /// </summary>
        private void OnClose(bool bResult)
        {
            DialogResult = bResult;     // shown by ShowDialog(): this closes it
        }
    }
}
