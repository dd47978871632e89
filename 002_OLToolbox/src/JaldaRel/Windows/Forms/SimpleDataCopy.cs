using System.Windows.Forms;

namespace JaldaRel.Windows.Forms {
    #region Delegates
    internal delegate void OnCopyDataEventHandler(object sender, CopyDataEventArgs ea);
    #endregion
}
