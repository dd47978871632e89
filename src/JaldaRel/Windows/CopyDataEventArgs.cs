/*
 * Carries one received copy-data message: the sender's window handle, the command, its argument
 * array, the full command text and a Result that handlers may set for the message's reply.
 */
using System;

namespace JaldaRel.Windows
{
    public class CopyDataEventArgs : EventArgs
    {
        public readonly IntPtr hwndFrom;
        public readonly string CmdAndArgs;
        public readonly string Cmd;
        public readonly int cArgs;
        public readonly string[] arArgs;
        public IntPtr Result;

        public CopyDataEventArgs(IntPtr hwndFrom, string sCmd, string[] arArgs, string sCmdAndArgs)
        {
            this.hwndFrom = hwndFrom;
            this.CmdAndArgs = sCmdAndArgs;
            this.Cmd = sCmd;
            // A null argument array gives a count of 0, but arArgs itself stays null.
            this.cArgs = arArgs == null ? 0 : arArgs.GetLength(0);
            this.arArgs = arArgs;
            // Result is -1 unless a handler overwrites it.
            this.Result = new IntPtr(-1);
        }

        override public string ToString()
        {
            return CmdAndArgs;
        }
    }
}
