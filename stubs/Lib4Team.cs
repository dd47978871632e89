// Stand-in for the Lib4Team licensing library (Lib4Team.dll), which cannot be had here.
// It is never activated: GetRest() answers "not activated" (non-zero) and Activate() refuses
// and changes nothing. Log messages handed to it go to System.Diagnostics.Trace.
using System;

namespace JaldaRel.Licensing.Wrapper
{
    internal enum ELogType
    {
        Info = 1,
        Warning,
        Error
    }

    internal enum eLogLevel
    {
        None = 0,
        Min = 1,
        Average,
        Full
    }

    internal class CLib4Team
    {
        const string MODULENAME = "CLib4Team";
        const int REST_NOT_ACTIVATED = -1;

        public event Lib4TeamActivationChangeHandler OnActivated;
        public event Lib4TeamActivationChangeHandler OnDeactivated;

        /// <summary>0 when activated, non-zero while the product is not activated.</summary>
        public int GetRest()
        {
            return REST_NOT_ACTIVATED;
        }

        /// <summary>No licence server can be reached: activation is refused, nothing changes.</summary>
        public void Activate()
        {
            LogMsg("activation refused: no licence server", REST_NOT_ACTIVATED, MODULENAME + ".Activate", ELogType.Warning, eLogLevel.Min);
        }

        public void ShowContextHelp()
        {
            LogMsg("context help is not available", 0, MODULENAME + ".ShowContextHelp", ELogType.Info, eLogLevel.Average);
        }

        public void ShowAbout()
        {
            LogMsg("about box is not available", 0, MODULENAME + ".ShowAbout", ELogType.Info, eLogLevel.Average);
        }

        public void LogMsg(string sDesc, int nErrNo, string sFrom, ELogType eType, eLogLevel eLevel)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} [{2}] {3} {4}", eType, eLevel, nErrNo, sFrom, sDesc));
        }
    }
}
