namespace OLToolbox.Layers
{
    // SKELETON: to be completed
    public class ProductLayerVM : FrameworkElementVM
    {
        public EWnd Owner { get; set; }

        public void Init(ProductVM vmProduct) { }
        public void Install() { }
        public void OnWindowClosing(ref bool bCancel) { }
        public void OnWindowClosed() { }
    }
}
