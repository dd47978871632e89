namespace OLToolbox.Layers
{
    // SKELETON: to be completed
    internal class UnifiedInboxVM : ViewModel
    {
        public UnifiedInboxVM()
        {
        }
    }
}
