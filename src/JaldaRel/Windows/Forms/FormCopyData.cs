/*
 * Hidden WinForms window that other processes can find by its title. It turns each WM_COPYDATA
 * message into an OnCopyData event and answers the sender with the result the handlers set;
 * SendCopyData goes the other way, with this window's handle as the sender.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaldaRel.Windows;

namespace JaldaRel.Windows.Forms {
    /// <summary>
    /// WinForms twin of WndCopyData: a hidden window with a title that receives WM_COPYDATA.
    /// </summary>
    internal class FormCopyData : Form {
        public event OnCopyDataEventHandler OnCopyData;

        public IntPtr HWND { get { return Handle; } }

        /// <summary>
        /// CreateHandle makes the native window without ever showing it, so FindWindow on the title
        /// works from construction on.
        /// </summary>
        public FormCopyData(string sTitle) {
            Text = sTitle;
            ShowInTaskbar = false;
            CreateHandle();
        }

        protected override void WndProc(ref Message m) {
            if (m.Msg == CopyDataHelper.WM_COPYDATA) {
                bool bHandled = false;
                CopyDataEventArgs e = CopyDataHelper.OnCopyData(m.WParam, m.LParam, ref bHandled);
                // A null result means CopyDataHelper did not turn the message into event args, so
                // the message falls through to base.WndProc.
                if (e != null) {
                    if (OnCopyData != null)
                        OnCopyData(this, e);
                    // Returning here skips base.WndProc, so the sender receives e.Result as the
                    // message result.
                    m.Result = e.Result;
                    return;
                }
            }
            base.WndProc(ref m);
        }

        public IntPtr SendCopyData(IntPtr hwndTo, string sCmd, params object[] arArgs) {
            return CopyDataHelper.SendCopyData(HWND, hwndTo, sCmd, arArgs);
        }

        /// <summary>
        /// A null class name matches windows of any class, so only the title decides.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    }
}
