using System;

namespace OLToolbox.Layers
{
    // SKELETON: to be completed
    public class Layer3VM : ViewModel
    {
        public enum EType
        {
            OutlookCommandLine,
            UnifiedInbox,
        }

        public EType eType { get; private set; }

        internal Layer3VM(OutlookCommandsVM vmOutlookCommands, UnifiedInboxVM vmUnifiedInbox)
        {
        }

        public void Init(EType eType)
        {
            this.eType = eType;
        }

        public void OnEnter() { }
        public void OnExit(ref bool bCancel) { }
        public void OnWindowClosing(ref bool bCancel) { }
        public void OnWindowClosed() { }

        public static void ShowIndexingOptions() { }
    }
}
