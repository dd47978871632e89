using System.ComponentModel;
using System.Windows;

namespace OLToolbox
{
    /// <summary>
    /// The toolbox window: four layers, one shown at a time (MainWndVM).
    /// </summary>
    public partial class MainWnd : Window
    {
        public static MainWnd Instance { get; private set; }
        internal MainWndVM VM { get { return this.DataContext as MainWndVM; } }

        public MainWnd()
        {
            InitializeComponent();
            // Set before the view model is built, because MainWndVM's constructor reaches the
            // layer controls through Instance.
            Instance = this;
            this.DataContext = new MainWndVM();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // The value goes through a local because a property cannot be passed by ref.
            bool bCancel = e.Cancel;
            VM.OnClosing(ref bCancel);
            e.Cancel = bCancel;
        }

        private void OnClosed(object sender, System.EventArgs e)
        {
            VM.OnClosed();
        }
    }
}
