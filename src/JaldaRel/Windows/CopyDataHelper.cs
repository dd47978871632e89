/*
 * Sends and receives commands over WM_COPYDATA as one Unicode string of quoted, space-separated
 * parts. SendCopyData joins the command and its arguments. AllocCopyData builds an unmanaged
 * COPYDATASTRUCT tagged with a fixed signature, SendMessage delivers it, and FreeCopyData then
 * releases both blocks. On the receiving side, OnCopyData checks the signature, reads the string
 * back and uses Split to undo the quoting; the first part becomes the command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace JaldaRel.Windows
{
    /// <summary>
    /// WM_COPYDATA between the app's and the add-in's windows: one Unicode string carries
    /// the command and its arguments, each quoted, quotes inside doubled.
    /// </summary>
    internal static class CopyDataHelper
    {
        public const int WM_COPYDATA = 0x004A;
        const int COPYDATA_SIGNATURE = 0x4A52;  // "JR"

        [StructLayout(LayoutKind.Sequential)]
        struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public static CopyDataEventArgs OnCopyData(IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            if (lParam == IntPtr.Zero)
                return null;

            var cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            // A message without this signature or without data is left unhandled, so bHandled
            // keeps the value the caller gave it.
            if (cds.dwData != new IntPtr(COPYDATA_SIGNATURE) || cds.lpData == IntPtr.Zero)
                return null;

            // cbData counts bytes, so halving it gives UTF-16 characters; an odd byte count drops
            // its last byte.
            string sCmdAndArgs = Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2);
            var arParts = Split(sCmdAndArgs);
            if (arParts.Count == 0)
                return null;

            // This is set only once a command was parsed; an empty string or one of only spaces
            // returns null before it.
            bHandled = true;
            string sCmd = arParts[0];
            arParts.RemoveAt(0);
            return new CopyDataEventArgs(wParam, sCmd, arParts.ToArray(), sCmdAndArgs);
        }

        public static IntPtr SendCopyData(IntPtr hwndFrom, IntPtr hwndTo, string sCmd, params object[] args)
        {
            var arArgs = new List<string>();
            arArgs.Add(sCmd);
            if (args != null)
                foreach (var arg in args)
                    arArgs.Add(arg == null ? "" : arg.ToString());
            return SendCopyData(hwndFrom, hwndTo, arArgs.ToArray());
        }

        public static IntPtr SendCopyData(IntPtr hwndFrom, IntPtr hwndTo, string[] arArgs)
        {
            IntPtr lParam = AllocCopyData(arArgs);
            try
            {
                // SendMessage returns only after the receiving window has handled the message, so
                // the buffers can be freed right after it; wParam carries the sender's window.
                return SendMessage(hwndTo, WM_COPYDATA, hwndFrom, lParam);
            }
            finally
            {
                FreeCopyData(lParam);
            }
        }

        /// <summary>Builds the COPYDATASTRUCT that SendCopyData sends; FreeCopyData releases it.</summary>
        internal static IntPtr AllocCopyData(string[] arArgs)
        {
            var sb = new StringBuilder();
            foreach (var sArg in arArgs)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                // An argument a"b becomes "a""b", and a null or empty argument becomes "", which
                // Split still keeps as a part.
                sb.Append('"').Append((sArg ?? "").Replace("\"", "\"\"")).Append('"');
            }
            string sData = sb.ToString();

            var cds = new COPYDATASTRUCT();
            cds.dwData = new IntPtr(COPYDATA_SIGNATURE);
            // This is the byte count without a terminating null; the receiver reads cbData/2
            // characters, so it needs no terminator.
            cds.cbData = sData.Length * 2;
            cds.lpData = Marshal.StringToHGlobalUni(sData);
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            Marshal.StructureToPtr(cds, lParam, false);
            return lParam;
        }

        internal static void FreeCopyData(IntPtr lParam)
        {
            // lpData is read back from the struct so that both the string block and the struct
            // block are freed; lParam must come from AllocCopyData.
            var cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            Marshal.FreeHGlobal(cds.lpData);
            Marshal.FreeHGlobal(lParam);
        }

        static List<string> Split(string sCmdAndArgs)
        {
            var arParts = new List<string>();
            var sb = new StringBuilder();
            bool bQuoted = false, bPart = false;
            for (int i = 0; i < sCmdAndArgs.Length; i++)
            {
                char c = sCmdAndArgs[i];
                if (c == '"')
                {
                    // Inside quotes, a doubled quote gives one literal quote; any other quote
                    // toggles quoting, so "a""b" gives a"b.
                    if (bQuoted && i + 1 < sCmdAndArgs.Length && sCmdAndArgs[i + 1] == '"')
                    {
                        sb.Append('"');
                        i++;
                    }
                    else
                        bQuoted = !bQuoted;
                    bPart = true;
                }
                else if (c == ' ' && !bQuoted)
                {
                    // A run of unquoted spaces adds no empty parts, because bPart is false after
                    // the first space.
                    if (bPart)
                        arParts.Add(sb.ToString());
                    sb.Clear();
                    bPart = false;
                }
                else
                {
                    sb.Append(c);
                    bPart = true;
                }
            }
            if (bPart)
                arParts.Add(sb.ToString());
            return arParts;
        }
    }
}
