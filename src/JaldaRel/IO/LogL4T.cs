/*
 * Acts as the main product log, writing files with a forced header until a CLib4Team is supplied.
 * From then on the file sinks report off and every message is forwarded to that library. Before
 * that, files are closed after each message.
 */
using System;
using JaldaRel.Licensing.Wrapper;

namespace JaldaRel.IO
{
    internal class LogL4T : Log
    {
        #region Properties and Variables

        private CLib4Team m_lib;

        #endregion

        #region Constructor

        public LogL4T(string sAssemblyLocation, string sCompanyShortName, string sProductShortName)
            : base(sAssemblyLocation, sCompanyShortName, sProductShortName, sProductShortName, default(EMode?), true, ELogHeader.Force)
        {
        }

        #endregion

        /// <summary>
        /// Closes any open files when a library arrives, since file output stops from here on.
        /// </summary>
        public void SetLib4Team(CLib4Team lib)
        {
            m_lib = lib;
            if (m_lib != null)
            {
                CloseFilesTemporary();
            }
        }

        protected override bool log2Log()
        {
            return m_lib == null && base.log2Log();
        }
        protected override bool log2Err()
        {
            return m_lib == null && base.log2Err();
        }

        /// <summary>
        /// The base level filter gates only file output; every call is forwarded with type and
        /// level passed by numeric value.
        /// </summary>
        protected override void log(string sFrom, EType nType, ELevel nLevel, int? pnErrNo, string sDescFormat, params object[] args)
        {
            base.log(sFrom, nType, nLevel, pnErrNo, sDescFormat, args);
            if (m_lib == null)
                CloseFilesTemporary();
            if (m_lib != null)
            {
                string sDesc = (sDescFormat == null) ? "" : ((args == null) ? sDescFormat : String.Format(sDescFormat, args));
                int nTID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (nTID != MainThreadID)
                {
                    sFrom = String.Format("TID[{0}] ", nTID.ToString("00")) + sFrom;
                }
                if (sDesc.Length > 0)
                {
                    // Reinterprets the UTF-8 bytes in the system default code page.
                    sDesc = System.Text.Encoding.Default.GetString(System.Text.Encoding.UTF8.GetBytes(sDesc));
                }
                m_lib.LogMsg(sDesc, pnErrNo == null ? 0 : (int)pnErrNo, sFrom, (ELogType)nType, (eLogLevel)nLevel);
            }
        }

        /// <summary>
        /// With a library set, the end marker goes to it as an Info message.
        /// </summary>
        public override void LogEnd()
        {
            if (m_lib == null)
            {
                base.LogEnd();
                return;
            }
            m_lib.LogMsg("END.", 0, "LOG", ELogType.Info, eLogLevel.Min);
        }
    }
}
