using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaldaRel;
using JaldaRel.IO;
using JaldaRel.Windows.Forms;
using Microsoft.Win32;

namespace OLToolbox {
    internal class Globals {
        #region Constants
        private const string MODULENAME = "Globals";
        public const string COMPANY_SHORT_NAME = "braveBex";
        private const string COMPANY_LONG_NAME = "braveBex Corporation";

        public const string PRODUCT_SHORT_NAME = "OutlookToolbox";
        public const string APP_MUTEX = "braveBex.OutlookToolbox.Application";
        public const string APP_WINDOW_NAME = "braveBex.OutlookToolbox.Application";
        public const string ADDIN_MUTEX = "braveBex.OutlookToolbox.Addin";
        public const string ADDIN_WINDOW_NAME = "braveBex.OutlookToolbox.Addin";
        private const string LANG_MAIN_SECTION = "OutlookToolboxAddin.dll";
        #endregion


        #region Properties
        public static Microsoft.Office.Interop.Outlook.Application OutlookApp {
            get;
            private set;
        }

        static int m_nOutlookVersion;  // Public Property below
        #endregion

        #region ~PROPERTIES Globals
        static Log m_oLog = null;
        internal static Log Log { get { return m_oLog == null ? EnsureLog() : m_oLog;}}
        public static string LogFolder { get { return m_oLog != null ? m_oLog.Directory : GetLogFolder(COMPANY_SHORT_NAME, PRODUCT_SHORT_NAME); }}
        public static bool IsDebug { get { return Log.IsDebug;}}

        static Log EnsureLog() { if (m_oLog == null) m_oLog = new Log(System.Reflection.Assembly.GetExecutingAssembly().Location, COMPANY_SHORT_NAME, PRODUCT_SHORT_NAME, "Addin"); return m_oLog; }

        public static OptionsEx Options
        {
            get { return m_options == null  // Only assigns once
                ? m_options = new OptionsEx(System.Reflection.Assembly.GetExecutingAssembly().Location, COMPANY_SHORT_NAME, PRODUCT_SHORT_NAME, Log, OLToolbox.Properties.Resources.MAIN_ICON)
                : m_options;
            }
        }
        static OptionsEx m_options = null;

        public static string AppPath { get { return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);}}
        #endregion ~PROPERTIES Globals


        #region Globals
        public static void InitOutlook(
            Microsoft.Office.Interop.Outlook.Application oOutlook
        ) {
            OutlookApp = oOutlook;
        }


        public static bool Init(IntPtr hModule
        ) {
            try {
                JaldaRel.PrimaryDPI.ReInit();
                EnsureLog();
                Lang = new LangEx.LangTexts(Log);
                Lang.InitEx( AppPath, LANG_MAIN_SECTION, Options);
            } catch( Exception ex) {
                Log.Error( "Globals.Init", ex);
                Done();
                return false;
            }
            return true;
        }


        public static void Done() {
            try {
                ReleaseComObject( OutlookApp);
                OutlookApp = null;
            } catch {}
        }

        public static int OutlookVersion
        {
            get {
                if( m_nOutlookVersion == 0) {
                    string sVer = "0";
                    try {
                        string s = OutlookApp.Version;  // 16.0
                        int nEnd = s.IndexOf('.');
                        sVer = s.Substring( 0, nEnd);
                    } catch( Exception ex) {
                        Log.Error( "Globals.OutlookVersion", ex);
                    }
                    int.TryParse( sVer, out m_nOutlookVersion);
                }
                return m_nOutlookVersion;
            }
        }

        public static string OutlookProfileName
        {
            get {
                Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = null;
                try {
                    oNameSpace = OutlookApp.Session;
                    return oNameSpace.CurrentProfileName;
                } catch( Exception ex) {
                    Log.Error( "Globals.OutlookProfileName", ex);
                } finally {
                    ReleaseComObject( oNameSpace);
                }
                return null;
            }
        }

        private static string GetLogFolder(string sCompanyShortName, string sProductShortName) {
            string sFolder = "";
            try {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders"))
                if (rk != null) {
                    string sAppDataFolder = (string)rk.GetValue("AppData", "");
                    if (sAppDataFolder != null  &&  sAppDataFolder.Length > 0) {
                        sFolder = sAppDataFolder + @"\" + sCompanyShortName + @"\" + sProductShortName;
                        System.IO.Directory.CreateDirectory(sFolder);
                    }
                }
            } catch (Exception ex) {
                Log.Error("Globals.GetLogFolder", ex);
            }
            if (sFolder.Length == 0)
                sFolder = Path.GetDirectoryName(Application.ExecutablePath);

            return sFolder;
        }

        public static void ReleaseComObject( object obj) {
            try {
                if( obj != null)
                    Marshal.ReleaseComObject( obj);
            } catch( Exception ex) {
                Log.Error( "Globals.ReleaseComObject", ex);
            }
        }


        public static stdole.IPictureDisp ImageToPictureDisp( System.Drawing.Image image) { return AxPictureConverter.ImageToPictureDisp( image);}
        public static stdole.IPictureDisp IconToPictureDisp( System.Drawing.Icon icon) { return AxPictureConverter.IconToPictureDisp( icon);}
        public static System.Drawing.Image PictureDispToImage( stdole.IPictureDisp picture) { return AxPictureConverter.PictureDispToImage( picture);}

        /// <summary>
        /// Executes a file or app using ShellExecute(), without waiting for the exe to end.
        /// Returns TRUE on success.
        /// </summary>
        /// <param name="sArguments">optional</param>
        public static bool ShellExec( string sFilename, string sArguments = null) {
            return ExecEx( sFilename, sArguments, EExecFlags.UseShellExec | EExecFlags.CloseProcess) != null;
        }

        public static bool CplExec( string sFilename) {
            return ExecEx(
                Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.System), "rundll32.exe"),
                string.Format( "Shell32.dll,Control_RunDLL \"{0}\"", sFilename),
                EExecFlags.CloseProcess) != null;
        }


        public static bool Exec( string sFilename, string sArguments = null) {
            return ExecEx( sFilename, sArguments, EExecFlags.CloseProcess) != null;
        }

        public static Process SelfExec( string sArguments, EExecFlags eFlags) {
            return ExecEx( System.Reflection.Assembly.GetExecutingAssembly().Location, sArguments, eFlags);
        }

        public static Process ExecEx( string sFilename, string sArguments, EExecFlags eFlags) {
            Process process = null;
            bool bError = false;

            if( String.IsNullOrEmpty( sFilename))
                return null;
            try {
                process = new Process();// Configure the process using the StartInfo properties.
                process.StartInfo.FileName = sFilename;
                if( !String.IsNullOrEmpty( sArguments))
                    process.StartInfo.Arguments = sArguments;

                if( (eFlags & EExecFlags.RunAsAdmin) == EExecFlags.RunAsAdmin) {
                    process.StartInfo.Verb = "RunAs";
                    process.StartInfo.UseShellExecute = true;
                } else if( (eFlags & EExecFlags.UseShellExec) == EExecFlags.UseShellExec) {
                    process.StartInfo.Verb = "Open";
                    process.StartInfo.UseShellExecute = true;
                } else {
                    process.StartInfo.Verb = "";
                    process.StartInfo.UseShellExecute = false;
                }

                process.Start();    // May create various exceptions
                return process;

            } catch( Exception ex) {
                Log.Error( "Globals.ExecEx", ex);
                bError = true;
                return null;
            } finally {
                if( process != null) {
                    if( bError  ||  (eFlags & EExecFlags.CloseProcess) == EExecFlags.CloseProcess)
                        process.Close();
                }
            }
        }

        /// <summary>
        /// Splits a command line, e.g. an uninstall or repair string, into the program (quoted, or up to ".exe" or the first space) and its arguments.
        /// </summary>
        internal static void SplitCommandLine(string sCmdLine, out string sFilename, out string sArguments) {
            sCmdLine = sCmdLine.Trim();
            int iEnd;
            if (sCmdLine.StartsWith("\"")) {
                iEnd = sCmdLine.IndexOf('"', 1);
                if (iEnd < 0)
                    iEnd = sCmdLine.Length;
                sFilename = sCmdLine.Substring(1, iEnd - 1);
                iEnd = Math.Min(iEnd + 1, sCmdLine.Length);
            } else {
                iEnd = sCmdLine.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                iEnd = iEnd >= 0 ? iEnd + 4 : sCmdLine.IndexOf(' ');
                if (iEnd < 0)
                    iEnd = sCmdLine.Length;
                sFilename = sCmdLine.Substring(0, iEnd);
            }
            sArguments = sCmdLine.Substring(iEnd).Trim();
        }

        public static IntPtr FindAppWnd() {
            return FormCopyData.FindWindow( null, APP_WINDOW_NAME);
        }

        /// <summary>
        /// The .net mutex used by app is different from the outlook plugins could check. Therefore we check the window.
        /// </summary>
        public static bool IsAppWindow { get { return FindAppWnd() != System.IntPtr.Zero; }}

        public static bool IsAppRunning {
            get {
                System.Threading.Mutex mutex = null;
                try {
                    mutex = System.Threading.Mutex.OpenExisting( APP_MUTEX, System.Security.AccessControl.MutexRights.Synchronize);
                } catch( System.Threading.WaitHandleCannotBeOpenedException) {
                    return false;
                } catch( Exception ex) {
                    Log.Error( "Globals.IsAppRunning", ex);
                    return false;
                }
                mutex.Close();
                return true;
            }
        }

        public static IntPtr WaitAppWnd(
            int timeout = 5000)
        {
            IntPtr hWnd = IntPtr.Zero;
            DateTime dtNow = DateTime.Now;
            DateTime dtEnd = timeout < 0 ? dtNow : dtNow + new TimeSpan(0, 0, 0, 0, timeout);
            bool bRunning = IsAppRunning;
            while( true) {
                bool bWasRunning = bRunning;
                bRunning = IsAppRunning;
                if( bRunning) {
                    hWnd = FindAppWnd();
                    if( hWnd != IntPtr.Zero)
                        return hWnd;
                }
                if( bWasRunning  &&  !bRunning)     // App added mutex and ended without window
                    return IntPtr.Zero;
                if( timeout >= 0) {
                    if( timeout == 0)
                        return IntPtr.Zero;
                    System.Threading.Thread.Sleep( 1);
                    if( timeout > 0  &&  DateTime.Now >= dtEnd)
                        break;
                }
            }
            return IntPtr.Zero;
        }
        #endregion

        public static LangEx.LangTexts Lang;

        #region The app's globals
        public const string ADDIN_PROGID = "OLToolBoxAddin.Connect";
        private const string ADDIN_REG_KEY = @"Software\Microsoft\Office\Outlook\Addins\" + ADDIN_PROGID;
        private const int ADDIN_LOAD_BEHAVIOR_LOAD_AT_STARTUP = 3;

#if DEMO_BUILD
        public static readonly bool IsDemoBuild = true;
#else
        public static readonly bool IsDemoBuild = false;
#endif

        /// <summary>
        /// A copy that runs without being installed: the installer registers the add-in, a portable copy does not.
        /// </summary>
        public static bool IsPortable {
            get {
                using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(ADDIN_PROGID))
                    return rk == null;
            }
        }

        static JaldaRel.Licensing.Wrapper.CLib4Team m_lib4Team = null;
        internal static JaldaRel.Licensing.Wrapper.CLib4Team Lib4Team {
            get { return m_lib4Team == null ? m_lib4Team = new JaldaRel.Licensing.Wrapper.CLib4Team() : m_lib4Team; }
        }

        static GoogleAnalyticsEx m_googleAnalytics = null;
        internal static GoogleAnalyticsEx GoogleAnalytics {
            get { return m_googleAnalytics == null ? m_googleAnalytics = new GoogleAnalyticsEx(System.Reflection.Assembly.GetExecutingAssembly().Location) : m_googleAnalytics; }
        }

        /// <summary>No field of a WPF type here: the add-in uses Globals where WPF may not load.</summary>
        public static System.Windows.Media.Brush ThemeColorBrush {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x72, 0xC6)); }
        }

        /// <summary>The add-in's Explorer ribbon, and so the Unified Inbox, needs Outlook 2010 or later.</summary>
        public static bool UnifiedInbox_IsAvailable {
            get { return JaldaRel.OutlookInfo.IsInstalled && JaldaRel.OutlookInfo.Version >= (int)JaldaRel.EOutlookVersion.n2010; }
        }

        /// <summary>Outlook's default folder of the user's .pst files, null where there is none.</summary>
        public static string GetDefaultPstPath() {
            return ExistingFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Outlook Files"));
        }

        /// <summary>Outlook's default folder of the user's .ost files (and of .pst files before Outlook 2010), null where there is none.</summary>
        public static string GetDefaultOstPath() {
            return ExistingFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Outlook"));
        }

        private static string ExistingFolder(string sPath) {
            return System.IO.Directory.Exists(sPath) ? sPath : null;
        }

        /// <summary>
        /// The licence check of the app's tools: TRUE only while the product is activated. Tells the user otherwise, unless silent.
        /// </summary>
        public static bool IsActivatedOrTrial(bool bSilent, System.Windows.Window owner) {
            if (Lib4Team.GetRest() == 0)
                return true;
            if (!bSilent)
                System.Windows.MessageBox.Show(owner, Lang["MSG_NOT_ACTIVATED"], Lang.Globals.APP_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            return false;
        }

        /// <summary>
        /// Sets the add-in's LoadBehavior back to "load at startup" where it is registered (HKCU, HKLM), or for this user.
        /// </summary>
        public static bool RepairAddinLoadBehavior(System.Windows.Window owner, bool bSilent) {
            bool bRepaired = RepairAddinLoadBehavior();
            if (!bSilent)
                System.Windows.MessageBox.Show(owner, Lang[bRepaired ? "MSG_ADDIN_LOAD_BEHAVIOR_REPAIRED" : "MSG_ADDIN_LOAD_BEHAVIOR_FAILED"], Lang.Globals.APP_TITLE,
                    System.Windows.MessageBoxButton.OK, bRepaired ? System.Windows.MessageBoxImage.Information : System.Windows.MessageBoxImage.Error);
            return bRepaired;
        }

        internal static bool RepairAddinLoadBehavior() {
            bool bRepaired = false;
            try {
                foreach (RegistryKey rkRoot in new[] { Registry.CurrentUser, Registry.LocalMachine }) {
                    using (RegistryKey rk = rkRoot.OpenSubKey(ADDIN_REG_KEY, true)) {
                        if (rk != null) {
                            rk.SetValue("LoadBehavior", ADDIN_LOAD_BEHAVIOR_LOAD_AT_STARTUP, RegistryValueKind.DWord);
                            bRepaired = true;
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Error(MODULENAME + ".RepairAddinLoadBehavior", ex);
            }
            if (!bRepaired) {
                try {
                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(ADDIN_REG_KEY))
                        rk.SetValue("LoadBehavior", ADDIN_LOAD_BEHAVIOR_LOAD_AT_STARTUP, RegistryValueKind.DWord);
                    bRepaired = true;
                } catch (Exception ex) {
                    Log.Error(MODULENAME + ".RepairAddinLoadBehavior", ex);
                }
            }
            return bRepaired;
        }
        #endregion

        public Globals() { }

        class AxPictureConverter : AxHost
        {
            private AxPictureConverter() : base( String.Empty) { }
                
            public static stdole.IPictureDisp ImageToPictureDisp( System.Drawing.Image image) {
                return (stdole.IPictureDisp) AxHost.GetIPictureDispFromPicture( image);
            }

            public static stdole.IPictureDisp IconToPictureDisp( System.Drawing.Icon icon) {
                return ImageToPictureDisp( icon.ToBitmap());
            }

            public static System.Drawing.Image PictureDispToImage( stdole.IPictureDisp picture) {
                return AxHost.GetPictureFromIPicture( picture);
            }
        }
    }
}
