/*
 * A WPF window that receives WM_COPYDATA messages as OnCopyData events and sends them through
 * CopyDataHelper. Once the native window source exists, a hook passes every message to WndProc.
 * CopyDataHelper parses copy-data messages into CopyDataEventArgs, and the Result that subscribers
 * set becomes the message's return value. HWND is zero until the source is initialized.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace JaldaRel.Windows
{
    public class WndCopyData : Window
    {
        // http://msdn.microsoft.com/en-us/library/system.windows.interop.hwndsource.aspx
        private HwndSource m_hwndSource;

        public event OnCopyDataEventHandler OnCopyData;

        public IntPtr HWND { 
            get { 
                if (m_hwndSource != null)
                    return m_hwndSource.Handle;
                else
                    return IntPtr.Zero;
            } 
        }

        public WndCopyData()
        {
            this.Title = "CopyDataWnd";
            this.Height = 100;
            this.Width = 260;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // http://msdn.microsoft.com/en-us/library/system.windows.presentationsource.aspx
            m_hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // No message reaches WndProc before this hook is added.
            m_hwndSource.AddHook(this.WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean bHandled)
        {
            // CopyDataHelper can set bHandled through the ref parameter.
            bHandled = false;

            if (msg == CopyDataHelper.WM_COPYDATA)
            {
                CopyDataEventArgs e = CopyDataHelper.OnCopyData(wParam, lParam, ref bHandled);
                if (e != null)
                {
                    return OnCopyDataEvent(e);
                }
            }

            // Other messages, and copy-data messages that CopyDataHelper parses to null, return
            // zero.
            return IntPtr.Zero;
        }

        virtual protected IntPtr OnCopyDataEvent(CopyDataEventArgs args)
        {
            // With no subscribers the result is zero, not the -1 default.
            if (OnCopyData == null)
                return IntPtr.Zero;

            OnCopyData(this, args);
            return args.Result;
        }
        public IntPtr SendCopyData(IntPtr hwndTo, string sCmd, params Object[] arArgs)
        {
            return CopyDataHelper.SendCopyData(this.HWND, hwndTo, sCmd, arArgs);
        }
        public IntPtr SendCopyData(IntPtr hwndTo, string[] arArgs)
        {
            return CopyDataHelper.SendCopyData(this.HWND, hwndTo, arArgs);
        }
    }
}
