using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using JaldaRel.Windows;
using OLToolbox.Layers;

namespace OLToolbox
{
    /// <summary>
    /// OutlookToolbox.exe: the toolbox window, and the WM_COPYDATA window through which the Outlook add-in
    /// and the app talk. Command line: -UnifiedInbox.Show|-UnifiedInbox.Exec -OutlookProfile "P"
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Prefix for log sources, as "App.OnStartup".
        /// </summary>
        const string MODULENAME = "App";

        Mutex m_mutex = null;
        static WndCopyData s_wndCopyData = null;

        /// <summary>The Outlook profile that the add-in named last; null while no add-in did.</summary>
        internal static string OutlookProfileName { get; private set; }

        /// <summary>
        /// A second instance forwards its command to the first one and exits. The first instance
        /// creates the WM_COPYDATA window before the main window, so the add-in can reach it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                string sCmd, sProfile;
                ParseCommandLine(e.Args, out sCmd, out sProfile);

                Globals.Init(IntPtr.Zero);

                bool bCreatedNew;
                // The mutex is created without taking ownership. bCreatedNew reports whether
                // another process already holds a handle to this name.
                m_mutex = new Mutex(false, Globals.APP_MUTEX, out bCreatedNew);
                if (!bCreatedNew)
                {
                    // Already running: hand the command to the running app
                    IntPtr hwndApp = Globals.FindAppWnd();
                    // With no command, or with no app window found, the command is dropped and
                    // this instance still exits. This instance has no window of its own, so it
                    // sends with no sender handle.
                    if (hwndApp != IntPtr.Zero && sCmd != null)
                        CopyDataHelper.SendCopyData(IntPtr.Zero, hwndApp, sCmd, sProfile);
                    Shutdown(0);
                    return;
                }

                s_wndCopyData = new WndCopyData();
                s_wndCopyData.Title = Globals.APP_WINDOW_NAME;
                s_wndCopyData.OnCopyData += OnCopyData;
                // Creates the HWND without showing the window. That fires OnSourceInitialized,
                // which installs the message hook.
                new WindowInteropHelper(s_wndCopyData).EnsureHandle();

                MainWindow = new MainWnd();
                MainWindow.Show();

                // Without a command line, ask the add-in for its profile. The answer comes back as
                // "GetAddinSessionName.Reply" in OnCopyData. If no add-in window exists,
                // SendToAddin only logs.
                if (sCmd != null)
                    Exec(sCmd, sProfile);
                else
                    SendToAddin("GetAddinSessionName");
            }
            catch (Exception ex)
            {
                Globals.Log.Error(MODULENAME + ".OnStartup", ex);
                Shutdown(1);
            }
        }

        /// <summary>
        /// The mutex is closed before Globals.Done, so a new instance can start as soon as this one
        /// has gone. LogEnd comes last so that earlier steps can still log.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (s_wndCopyData != null)
                s_wndCopyData.Close();
            if (m_mutex != null)
                m_mutex.Close();
            Globals.Done();
            Globals.Log.LogEnd();

            base.OnExit(e);
        }

        /// <summary>
        /// "-OutlookProfile" takes the next argument as its value. Any other argument starting with
        /// "-" becomes the command, and the last one wins. Example: -UnifiedInbox.Exec
        /// -OutlookProfile "P" gives sCmd "UnifiedInbox.Exec" and sProfile "P". A trailing
        /// -OutlookProfile with no value is taken as the command.
        /// </summary>
        private static void ParseCommandLine(string[] args, out string sCmd, out string sProfile)
        {
            sCmd = null;
            sProfile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (string.Compare(args[i], "-OutlookProfile", true) == 0 && i + 1 < args.Length)
                    sProfile = args[++i];
                else if (args[i].StartsWith("-"))
                    sCmd = args[i].Substring(1);
            }
        }

        private void OnCopyData(object sender, CopyDataEventArgs ea)
        {
            try
            {
                Globals.Log.Info3(MODULENAME + ".OnCopyData", ea.CmdAndArgs);

                // The first argument is read as the profile for every command.
                string sProfile = ea.cArgs > 0 ? ea.arArgs[0] : null;
                if (string.Compare(ea.Cmd, "GetAddinSessionName.Reply", true) == 0)
                    OutlookProfileName = sProfile;
                else if (string.Compare(ea.Cmd, "OnAddinDone", true) == 0)
                    OutlookProfileName = null;
                else
                    Exec(ea.Cmd, sProfile);
                // Zero is what the sender receives as the SendMessage result, once the command has
                // been handled without an exception.
                ea.Result = IntPtr.Zero;
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".OnCopyData", e);
            }
        }

        private void Exec(string sCmd, string sProfile)
        {
            // An empty profile keeps the one named last. The add-in sends "" when Outlook reports
            // no profile.
            if (!string.IsNullOrEmpty(sProfile))
                OutlookProfileName = sProfile;

            if (string.Compare(sCmd, "UnifiedInbox.Show", true) == 0)
            {
                MainWindow.Activate();
                // As Layer 1's own Unified Inbox item: asked for over Layer 1, Back goes to Layer 1, not to the last category
                MainWndVM vmMain = MainWnd.Instance.VM;
                bool bFromLayer1 = vmMain.LayerIndex == 1;
                // Layer2Type is reset only when the switch took place.
                if (vmMain.SwitchToLayer3(Layer3VM.EType.UnifiedInbox) && bFromLayer1)
                    vmMain.Layer2Type = Layer2VM.EType.None;
            }
            else if (string.Compare(sCmd, "UnifiedInbox.Exec", true) == 0)
                UnifiedInboxExec(OutlookProfileName);
            else
                Globals.Log.Error(MODULENAME + ".Exec", "unknown command=" + sCmd);
        }

        /// <summary>
        /// Runs the Unified Inbox of the profile in Outlook: behind the licence check, the add-in runs the search.
        /// </summary>
        internal static bool UnifiedInboxExec(string sProfileName)
        {
            // Returns false without sending when the licence check fails.
            if (!Globals.IsActivatedOrTrial(false, MainWnd.Instance))
                return false;
            return SendToAddin("UnifiedInbox.Exec", sProfileName);
        }

        /// <summary>
        /// Returns true once the message is sent, whatever the add-in's reply. s_wndCopyData must
        /// already exist, since it is the sender.
        /// </summary>
        internal static bool SendToAddin(string sCmd, params object[] args)
        {
            IntPtr hwndAddin = JaldaRel.Windows.Forms.FormCopyData.FindWindow(null, Globals.ADDIN_WINDOW_NAME);
            if (hwndAddin == IntPtr.Zero)
            {
                Globals.Log.Warning(MODULENAME + ".SendToAddin", "no add-in window for " + sCmd);
                return false;
            }
            s_wndCopyData.SendCopyData(hwndAddin, sCmd, args);
            return true;
        }
    }
}
