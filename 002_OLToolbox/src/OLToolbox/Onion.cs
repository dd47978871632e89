using System;
using System.Collections.Concurrent;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace OLToolbox {
    public enum UnifiedInboxReceived {
        _default = LastWeek,
        LastWeek = 7,
        Last2Weeks = 14,
        LastMonth = 31,
        Last3Months = 93,
        Last6Months = 186,
        LastYear = 365
    }

    public enum UnifiedInboxSelection {
        _default = inboxes, 
        inboxes = 0,
        custom = 1
    }

    [Flags]
    public enum EExecFlags {
        None = 0,
        UseShellExec = 1,
        RunAsAdmin = UseShellExec | 2,    // Implicates UseShellExec
        CloseProcess = 4      // ClosesHandle created for the process start. Does NOT wait for the end of the app as it may be a frozen app
    }
}
