/*
 * Event signature that hands a handler its sender and a CopyDataEventArgs payload.
 */
namespace JaldaRel.Windows
{
    public delegate void OnCopyDataEventHandler(object sender, CopyDataEventArgs ea);
}
