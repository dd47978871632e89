/*
 * Writes timestamped diagnostic lines to per-module files under the user's application data
 * folder. Every accepted message goes to a .log file, while warnings and errors also go, prefixed
 * by the version, to a .err file. All public calls funnel into log, which holds one lock and drops
 * a message when its level exceeds Level or no sink in Mode is active. Files open lazily in append
 * mode and are flushed after every write. Level is read once from the registry and cached. A
 * per-thread tick-count stack feeds timing messages through the same path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;

namespace JaldaRel.IO
{
	internal class Log : IDisposable
	{
        #region nested types

        /// <summary>
        /// A message is written only when its own level is at or below Level. Min passes Info1,
        /// Warning and Error calls but not Info or Info3, and None drops everything.
        /// </summary>
        public enum ELevel
		{
			None = 0,
			Min = 1, // default
			Default	= Min,
			Average,
			Full
		}
        /// <summary>
        /// Auto writes the header before the first .log line, Force writes it during construction,
        /// and None never writes one.
        /// </summary>
        public enum ELogHeader
        {
            None = 0,
            Auto,
            Force
        }

        /// <summary>
        /// Debug counts only when IsDebug is true, which this class never reports, so Debug alone
        /// yields no output.
        /// </summary>
        [Flags]
        public enum EMode
		{
			None = 0,
			FileLog	= 1,
			FileErr	= 2,
			Debug	= 4,
			Default	= FileLog | FileErr | Debug,
		}
		public enum EType
		{
			Info = 1,
			Warn,
			Err
		}

		#endregion

        private const string dbgMODULENAME = "Log";

        /// <summary>
        /// Builds a log with no assembly path, module Default, version 1.00.0000, no header and no
        /// active sinks. Setting Level to Full here also stores that level in the registry.
        /// </summary>
        public static Log CreateDummyLog()
        {
            return new Log(null, "DemoVendor", "Default", "Default", 
                IsDebug ? EMode.Debug : EMode.None, 
                false, 
                ELogHeader.None) {Level = ELevel.Full};
        }

        #region Properties and Variables

        #region lock

        /// <summary>
        /// Guards the writers, Mode changes and the header flag. Timing locks m_mapTiming
        /// separately.
        /// </summary>
        private object m_oLockLog;

        #endregion
        public int MainThreadID { get { return m_nMainThreadID; } }
        /// <summary>
        /// Thread that constructed the log; messages from any other thread get a TID prefix.
        /// </summary>
        private int m_nMainThreadID = -1;

		protected string m_sAssemblyLocation; //Application.ExecutablePath
		protected string m_sCompanyShortName;
        protected string m_sProductShortName;
        protected string m_sModuleName;

        protected bool m_bMainProductLog;
		protected string m_sVersion; //Application.ProductVersion 
		protected string m_sDir;

		/// <summary>
		/// Opened lazily by log and kept open between calls; null means closed or never opened.
		/// </summary>
		protected StreamWriter m_fLog = null;
        /// <summary>
        /// Set once the header is written, so it appears once per instance even after files are
        /// closed and reopened.
        /// </summary>
        private bool m_bLogHeaderWritten = false;
		protected StreamWriter m_fErr = null;

        /// <summary>
        /// -1 marks the level as not yet read from the registry.
        /// </summary>
        ELevel m_nLevel = (ELevel)(-1);
        EMode m_nMode = EMode.Default;
        ELogHeader m_eLogHeader = ELogHeader.Auto;

		public static bool IsDebug
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Per-thread stacks of start tick counts, keyed by managed thread id.
        /// </summary>
        protected Dictionary<int, List<int>> m_mapTiming;

		#endregion

        public string ProductVersion { get; private set; }
        public string FileVersion { get; private set; }

		public Log(string sAssemblyLocation, string sCompanyShortName, string sProductShortName, string sModuleName = null, EMode? pnMode = default(EMode?), bool bMainProductLog = false, ELogHeader eLogHeader = ELogHeader.Auto)
		{
            m_nMainThreadID = Thread.CurrentThread.ManagedThreadId;
            m_oLockLog = new object(); 
			m_sAssemblyLocation = sAssemblyLocation;
			m_sCompanyShortName = sCompanyShortName;
			m_sProductShortName = sProductShortName;
            // Falls back to the assembly file name, then to Default. The result names both files
            // and the per-module registry value.
            m_sModuleName = !string.IsNullOrEmpty(sModuleName) ? sModuleName
                          : !string.IsNullOrEmpty(sAssemblyLocation) ? Path.GetFileNameWithoutExtension(sAssemblyLocation)
                          : "Default";
            FileVersionInfo vi = !string.IsNullOrEmpty(m_sAssemblyLocation) ? FileVersionInfo.GetVersionInfo(m_sAssemblyLocation) : null;
            // Normalised to major.minor.build, so 2.3.0.1517 becomes 2.03.1517.
            ProductVersion = vi == null ? "1.00.0000" : Version2JaldarelVersion(vi.ProductVersion);
            FileVersion = vi == null ? "1.00.0000" : vi.FileVersion;
            m_sVersion = bMainProductLog ? ProductVersion : FileVersion;
                         
            m_nMode = (pnMode == null) ? EMode.Default : pnMode.Value;
			m_mapTiming = new Dictionary<int, List<int>>();

            m_bMainProductLog = bMainProductLog;
            if (bMainProductLog)
            {
                m_sVersion = Version2JaldarelVersion(m_sVersion);
            }
            m_sCompanyShortName = sCompanyShortName;
            m_sProductShortName = sProductShortName;
            // Only the caching side effect matters; the local is unused.
            ELevel n = Level; // принудительно инициализируем
            m_eLogHeader = eLogHeader;
            if (m_eLogHeader == ELogHeader.Force)
            {
                // The forced header is written immediately, then the files are closed again
                // because LogHeader closes them by default.
                LogHeader();
            }
        }

        #region properties

        public string CompanyShortName { get { return m_sCompanyShortName; } }
        public string ProductShortName { get { return m_sProductShortName; } }

		public virtual EMode Mode
		{
			get { return m_nMode; }
			// A sink switched off has its writer closed here. A sink switched on is opened by log
			// on its next message.
			set { lock (m_oLockLog) if (m_nMode != value)
			{
				if (	(m_nMode & EMode.FileLog) == EMode.FileLog
					&&	(value  & EMode.FileLog) == EMode.None
					&&	m_fLog != null )
				{
					m_fLog.Close();
					m_fLog = null;
				}
				if (	(m_nMode & EMode.FileErr) == EMode.FileErr
					&&	(value  & EMode.FileErr) == EMode.None
					&&	m_fErr != null )
				{
					m_fErr.Close();
					m_fErr = null;
				}
				// m_fLog и m_fErr будут открыты в функции log
				m_nMode = value;
			}}
		}
        /// <summary>
        /// Drops the cached level and rereads the registry, picking up values changed elsewhere.
        /// </summary>
        public ELevel Level_Reload()
        {
            m_nLevel = (ELevel)(-1);
            return Level;
        }
        public virtual ELevel Level
        {
            get 
            {
                // Lookup order is the module-specific HKCU value (skipped for the main product
                // log), then HKCU LogLevel, then HKLM LogLevel, then Min. A stored -1 counts as
                // absent.
                if ((int)m_nLevel < 0)
                {
                    int nLogLevel = -1;
                    nLogLevel = m_bMainProductLog ? -1 : RegReadDWORD(Registry.CurrentUser, ProductRegPath, "LogLevel." + m_sModuleName, -1);
                    nLogLevel = nLogLevel != -1 ? nLogLevel : RegReadDWORD(Registry.CurrentUser, ProductRegPath, "LogLevel", -1);
                    nLogLevel = nLogLevel != -1 ? nLogLevel : RegReadDWORD(Registry.LocalMachine, ProductRegPath, "LogLevel", -1);
                    m_nLevel = (ELevel)(nLogLevel == -1 ? (int)ELevel.Default : nLogLevel);
                }
                return m_nLevel;
            }
            // Stores under the value name the getter checks first for this log; a failed write is
            // ignored.
            set 
            {
                m_nLevel = value;
                RegWriteDWORD(Registry.CurrentUser, ProductRegPath, m_bMainProductLog ? "LogLevel" : "LogLevel." + m_sModuleName, (int)m_nLevel);
            }
        }

		public string FilenameErr { get {
				return Path.Combine(Directory, m_sModuleName + ".err"); } }
		public string FilenameLog { get {
				return Path.Combine(Directory, m_sModuleName + ".log"); } }

		/// <summary>
		/// Tries ApplicationData\Company\Product and creates it. The executable's folder is used
		/// only if m_sDir is still empty afterwards. The choice is cached.
		/// </summary>
		public string Directory
		{ get {
			if (!String.IsNullOrEmpty(m_sDir))
				return m_sDir;
			// попытка записи в домашний каталог пользователя
			try
			{
                string sDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				if (sDir != null && sDir.Length > 0)
				{
					m_sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), m_sCompanyShortName + "\\" + m_sProductShortName);
					// Allow to open file in VISTA
					System.IO.Directory.CreateDirectory(m_sDir);
				}
			}
            catch (System.Exception) {}
            if (String.IsNullOrEmpty(m_sDir))
			{
                if (String.IsNullOrEmpty(m_sDir))
					m_sDir = Path.GetDirectoryName(Application.ExecutablePath);
			}
			return m_sDir;
		}}
		#endregion
		#region properties - helpers

		protected string ProductRegPath { get {
			return String.Format(@"Software\{0}\{1}", m_sCompanyShortName, m_sProductShortName);
		}}

		/// <summary>
		/// Returns the default when the key or value is missing or not an int, since the cast
		/// throws and is caught.
		/// </summary>
		protected static int RegReadDWORD(RegistryKey rkRoot, string path, string name, int dwDefVal)
		{
			try
			{
				int dwValue = (Int32)Log.RegReadValue(rkRoot, path, name, dwDefVal);
				return dwValue;
			}
			catch (Exception) { return dwDefVal; }
		}
		/// <summary>
		/// A missing key makes OpenSubKey return null; the resulting exception is caught and the
		/// default returned.
		/// </summary>
		protected static object RegReadValue(RegistryKey rkRoot, string path, string name, object defVal)
		{
			RegistryKey rkKey = null;
			try
			{
				rkKey = rkRoot.OpenSubKey(path );
				return rkKey.GetValue(name, defVal);
			}
			catch (Exception) { return defVal; }
			finally { if (rkKey != null) rkKey.Dispose(); }
		}

		protected static bool RegWriteDWORD(RegistryKey rkRoot, string path, string name, int value)
		{
			try {
				Log.RegWriteValue(rkRoot, path, name, value, RegistryValueKind.DWord);
                return true;
			} catch (Exception) { return false; }
		}
		/// <summary>
		/// CreateSubKey builds any missing path; any failure returns false instead of throwing.
		/// </summary>
		protected static bool RegWriteValue(RegistryKey rkRoot, string path, string name, object value, RegistryValueKind valueKind)
		{
			RegistryKey rkKey = null;
			try
			{
				try
				{
					rkKey = rkRoot.CreateSubKey(path);
					rkKey.SetValue(name, value, valueKind);
				}
				catch (Exception) { return false; }
			}
			finally { if (rkKey != null) rkKey.Dispose(); }
			return true; // success;
		}
		#endregion

		/// <summary>
		/// Info equals Info2 (Average). Across the Info, Warning, Error and TimingEnd families,
		/// suffix 1 means Min, 2 Average and 3 Full.
		/// </summary>
		public void Info(string sFrom, string sDesc)
		{
			log(sFrom, EType.Info, ELevel.Average, null, sDesc, null);
		}
        public void Info1(string sFrom, string sDesc)
        {
            log(sFrom, EType.Info, ELevel.Min, null, sDesc, null);
        }
        public void Info2(string sFrom, string sDesc)
        {
            log(sFrom, EType.Info, ELevel.Average, null, sDesc, null);
        }
        public void Info3(string sFrom, string sDesc)
        {
            log(sFrom, EType.Info, ELevel.Full, null, sDesc, null);
        }

		public void InfoFormat(string sFrom, string sFormat, params object[] args)
		{
			log(sFrom, EType.Info, ELevel.Average, null, sFormat, args);
		}
        public void InfoFormat1(string sFrom, string sFormat, params object[] args)
        {
            log(sFrom, EType.Info, ELevel.Min, null, sFormat, args);
        }
        public void InfoFormat2(string sFrom, string sFormat, params object[] args)
        {
            log(sFrom, EType.Info, ELevel.Average, null, sFormat, args);
        }
        public void InfoFormat3(string sFrom, string sFormat, params object[] args)
        {
            log(sFrom, EType.Info, ELevel.Full, null, sFormat, args);
        }

		public void Warning(string sFrom, string sDesc)
		{
			log(sFrom, EType.Warn, ELevel.Min, null, sDesc, null);
		}
        /// <summary>
        /// lNum appears as the bracketed number after the type.
        /// </summary>
        public void Warning(string sFrom, string sDesc, int lNum)
        {
            log(sFrom, EType.Warn, ELevel.Min, lNum, sDesc, null);
        }
        public void Warning2(string sFrom, string sDesc)
        {
            log(sFrom, EType.Warn, ELevel.Average, null, sDesc, null);
        }
        public void Warning3(string sFrom, string sDesc)
        {
            log(sFrom, EType.Warn, ELevel.Full, null, sDesc, null);
        }

		public void WarningFormat(string sFrom, string sFormat, params object[] args)
		{
			log(sFrom, EType.Warn, ELevel.Min, null, sFormat, args);
		}

		/// <summary>
		/// Unsuffixed errors log at Min, so they show at every level but None.
		/// </summary>
		public void Error(string sFrom, Exception e)
		{
			log(sFrom, EType.Err, ELevel.Min, null, e.ToString(), null);
		}
        public void Error(string sFrom, Exception e, string sAddDesc)
        {
            // Exception text and extra description go in as format arguments, separated by a
            // newline and a tab.
            log(sFrom, EType.Err, ELevel.Min, null, "{0}\n\t{1}", e.ToString(), sAddDesc);
        }

		public void Error(string sFrom, string sDesc)
		{
			log(sFrom, EType.Err, ELevel.Min, null, sDesc, null);
		}
		public void Error(string sFrom, int lNum, string sDesc)
		{
			log(sFrom, EType.Err, ELevel.Min, lNum, sDesc, null);
		}
		public void Error2(string sFrom, int lNum, string sDesc)
		{
			log(sFrom, EType.Err, ELevel.Average, lNum, sDesc, null);
		}
		public void Error3(string sFrom, int lNum, string sDesc)
		{
			log(sFrom, EType.Err, ELevel.Full, lNum, sDesc, null);
		}
		public void Error(string sFrom, int lNum, string sDesc, string sAddDesc)
		{
			log(sFrom, EType.Err, ELevel.Min, lNum, "{0}\n\t{1}", sDesc, sAddDesc);
		}
		public void ErrorFormat(string sFrom, int lNum, string sFormat, params object[] args)
		{
			log(sFrom, EType.Err, ELevel.Min, lNum, sFormat, args);
		}

		/// <summary>
		/// A failed assertion logs as error number 0, shown as "[0]".
		/// </summary>
		public void Assert(bool bAssert, string sFrom, string sDesc)
		{
			if (!bAssert)
			{	Error(sFrom, 0, "ASSERT FAILED - " + sDesc);
			}
		}
		/// <summary>
		/// Formats only on failure, so a passing assertion does no formatting.
		/// </summary>
		public void AssertFormat(bool bAssert, string sFrom, string sFormat, params object[] args)
		{
			if (!bAssert)
			{ 	Assert(bAssert, sFrom, String.Format(sFormat, args));
			}
		}

		#region timing

		/// <summary>
		/// Pushes the current tick count onto this thread's stack; nested starts pair with ends
		/// last-in first-out.
		/// </summary>
		public void TimingStart()
		{
            lock (m_mapTiming)
            {
                int nTID = Thread.CurrentThread.ManagedThreadId;
                List<int> lstTiming = null;
                if (!m_mapTiming.TryGetValue(nTID, out lstTiming))
                {
                    lstTiming = new List<int>();
                    m_mapTiming[nTID] = lstTiming;
                }
                lstTiming.Insert(0, Environment.TickCount);
            }
		}

		public int TimingEnd(string sFrom, string sTimingName)
		{
			return TimingEndEx(sFrom, EType.Info, ELevel.Average, sTimingName);
		}
        public int TimingEnd1(string sFrom, string sTimingName)
        {
            return TimingEndEx(sFrom, EType.Info, ELevel.Min, sTimingName);
        }
        public int TimingEnd2(string sFrom, string sTimingName)
        {
            return TimingEndEx(sFrom, EType.Info, ELevel.Average, sTimingName);
        }
        public int TimingEnd3(string sFrom, string sTimingName)
        {
            return TimingEndEx(sFrom, EType.Info, ELevel.Full, sTimingName);
        }

        /// <summary>
        /// Pops this thread's latest start and logs, for example, "Timing(load) = 120 ms". An end
        /// with no start logs a failed assertion and reports 0. The elapsed value is returned even
        /// when the message is filtered out.
        /// </summary>
        protected int TimingEndEx(string sFrom, EType nType, ELevel nLevel, string sTimingName)
        {
            int nEndTime = Environment.TickCount;
            int nStartTime = 0;
            int nTimingMS = 0;
            lock (m_mapTiming)
            {
                int nTID = Thread.CurrentThread.ManagedThreadId;
                List<int> lstTiming = null;
                m_mapTiming.TryGetValue(nTID, out lstTiming);

                if (lstTiming == null
                    || lstTiming.Count == 0)
                {
                    Assert(false, "Log.TimingEndEx", "lstTiming != null && lstTiming.Count > 0");
                    nStartTime = nEndTime;
                }
                else
                {
                    nStartTime = lstTiming[0];
                    lstTiming.RemoveAt(0);
                }
            }
            nTimingMS = nEndTime - nStartTime;
            log(sFrom, nType, nLevel, null
                , "Timing{0} = {1} ms", string.IsNullOrEmpty(sTimingName) ? string.Empty : "(" + sTimingName + ")", nTimingMS);
            return nTimingMS;
        }
		#endregion

        protected virtual bool log2Debug() { return (m_nMode & EMode.Debug) == EMode.Debug && IsDebug; }
        protected virtual bool log2Log() { return (m_nMode & EMode.FileLog) == EMode.FileLog; }
        protected virtual bool log2Err() { return (m_nMode & EMode.FileErr) == EMode.FileErr; }
        /// <summary>
        /// Builds "[TID]Type[num] in From: text" and writes it with a timestamp to the .log file.
        /// For warnings and errors it also writes the version, timestamp and line to the .err file.
        /// When args is null the description is used verbatim, so braces are not read as format
        /// items.
        /// </summary>
        protected virtual void log(string sFrom, EType nType, ELevel nLevel, int? pnErrNo, string sDescFormat, params object[] args)
		{
            lock (m_oLockLog)
            {
                if (nLevel > Level) return;
                if (!log2Debug() && !log2Log() && !log2Err()) return;

                try
                {
                    int nTID = Thread.CurrentThread.ManagedThreadId;
                    string sTID = nTID == m_nMainThreadID ? "" : string.Format("TID[{0}] ", nTID.ToString("00"));
                    string sDesc = (sDescFormat == null) ? "" : ((args == null) ? sDescFormat : String.Format(sDescFormat, args));
                    DateTime dt = DateTime.Now;
                    // Escaped slashes keep '/' as the separator whatever the culture.
                    string sTime = dt.ToString("MM\\/dd\\/yy HH:mm:ss.fff");
                    string sPrefix = String.Empty;

                    string sTypeLetter;
                    switch (nType)
                    {
                        case EType.Info: sTypeLetter = "Inf"; break;
                        case EType.Warn: sTypeLetter = "War"; break;
                        case EType.Err: sTypeLetter = "Err"; break;
                        default: sTypeLetter = "???"; break;
                    }
                    if (pnErrNo != null)
                    {
                        int nErrNo = (int)pnErrNo;
                        // Decimal for -255..511, lowercase hex otherwise: 1024 gives [0x400], -300
                        // gives [0xfffffed4].
                        bool bHex = nErrNo < -255 || nErrNo > 511;
                        sPrefix = bHex ? String.Format("[0x{0}]", nErrNo.ToString("x")) : String.Format("[{0}]", nErrNo.ToString());
                    }

                    string sOut = String.Format("{4}{0}{1} in {2}: {3}", sTypeLetter, sPrefix, sFrom, sDesc, sTID);
                    bool bDebug = log2Debug();
                    if (log2Log())
                    {
                        string sLog = String.Format("{0} {1}", sTime, sOut);
                        if (m_fLog == null)
                            m_fLog = OpenOrCreateLog(FilenameLog);	// open
                        if (m_fLog != null)
                        {
                            if (!m_bLogHeaderWritten)
                                LogHeader(false);
                            m_fLog.Write(sLog + "\r\n");
                            m_fLog.Flush();
                        }
                    }
                    if (log2Err())
                    {
                        if (nType == EType.Err || nType == EType.Warn)
                        {
                            string sErr = String.Format("{0} {1} {2}", m_sVersion, sTime, sOut);
                            if (m_fErr == null)
                                m_fErr = OpenOrCreateLog(FilenameErr);	// open
                            if (m_fErr != null)
                            {
                                m_fErr.WriteLine(sErr);
                                m_fErr.Flush();
                            }
                        }
                    }
                }
                catch (Exception) { /* логирование не должно вызывать исключения */ }
            }
		}

        #region log header

		/// <summary>
		/// Writes a separator block with module and version, preceded by a blank line when the file
		/// already has content. It does nothing when .log output is off, the header is already
		/// written, or the mode is None.
		/// </summary>
		protected virtual void LogHeader(bool bCloseFilesTemporary = true)
		{
			if (		log2Log()
                    &&  !m_bLogHeaderWritten
					&&	m_eLogHeader != ELogHeader.None ) 
			{
				if (m_fLog == null)
					m_fLog = OpenOrCreateLog(FilenameLog);	// open
				if (m_fLog != null)
				{
					m_bLogHeaderWritten = true;
					m_fLog.Write(String.Format("{0}-----------------------------------------------\r\nstart log: {1} {2}\r\n-----------------------------------------------\r\n", (m_fLog.BaseStream.Position > 0) ? "\r\n" : "", m_sModuleName, m_sVersion));
					m_fLog.Flush();
                    if (bCloseFilesTemporary)
                        CloseFilesTemporary();
				}
			}
		}


        /// <summary>
        /// Appends ":end log", opening the file if needed; no header is written first and the file
        /// stays open.
        /// </summary>
        public virtual void LogEnd()
		{
			lock (m_oLockLog)
			if (log2Log())
			{
				if (m_fLog == null)
					m_fLog = OpenOrCreateLog(FilenameLog);	// open
				if (m_fLog != null)
				{
					m_fLog.Write(String.Format(":end log\r\n"));
					m_fLog.Flush();
				}
			}
		}

		/// <summary>
		/// Opens for append in UTF-8, creating the file if absent; returns null on failure so
		/// callers skip the write.
		/// </summary>
		private StreamWriter OpenOrCreateLog(string sFilename)
		{
			try {
                StreamWriter sw = new StreamWriter(sFilename, true, System.Text.Encoding.UTF8);
                return sw;
            } catch (Exception) { /*не получилось открыть*/ return null; }
		}

        #endregion

        /// <summary>
        /// Leaves the header flag set; log reopens the files on the next message.
        /// </summary>
        protected void CloseFilesTemporary()
        {
            if (m_fLog != null)
            {
                m_fLog.Close();
                m_fLog = null;
            }
            if (m_fErr != null)
            {
                m_fErr.Close();
                m_fErr = null;
            }
        }

        /// <summary>
        /// A later message reopens the files, since log opens them lazily.
        /// </summary>
        public void Dispose()
        {
            lock (m_oLockLog)
                CloseFilesTemporary();
        }

        /// <summary>
        /// Builds major.minor.build with a two-digit minor and four-digit build. A zero build with
        /// a nonzero revision takes the revision, and builds above 9999 are capped, so 5.1.12345
        /// gives 5.01.9999. Missing or non-numeric parts count as 0.
        /// </summary>
        private static string Version2JaldarelVersion(string sVersion)
        {
            string[] saVersion = sVersion.Split('.');
            int n = saVersion == null ? 0 : saVersion.GetLength(0);
            int major = 0, minor = 0, build = 0, revision = 0;
            if (n > 0)
                int.TryParse(saVersion[0], out major);
            if (n > 1)
                int.TryParse(saVersion[1], out minor);
            if (n > 2)
                int.TryParse(saVersion[2], out build);
            if (n > 3)
                int.TryParse(saVersion[3], out revision);
            if (build == 0 && revision != 0)
                build = revision;
            if (build > 9999)
                build = 9999;
            return String.Format("{0}.{1:00}.{2:0000}", major, minor, build);
        }
	}
}
