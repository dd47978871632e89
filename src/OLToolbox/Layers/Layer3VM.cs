using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace OLToolbox.Layers
{
    /// <summary>
    /// Layer 3: one of two panels with Run and Back. The Outlook command line (OutlookCommandsVM) starts OUTLOOK.EXE
    /// with the checked switches; the Unified Inbox (UnifiedInboxVM) saves the profile's settings and has the add-in
    /// run the search.
    /// </summary>
    public class Layer3VM : ViewModel
    {
        private const string MODULENAME = "Layer3VM";
        private const string OUTLOOK_PROCESS_NAME = "OUTLOOK";     // OUTLOOK.EXE
        /// <summary>
        /// The 10000 ms deadline is shared by all Outlook processes, not given to each one.
        /// </summary>
        private const int CLOSE_OUTLOOK_TIMEOUT = 10000;           // ms to wait for Outlook to end after its window was closed

        public enum EType
        {
            OutlookCommandLine,
            UnifiedInbox,
        }

        private readonly OutlookCommandsVM m_vmOutlookCommands;
        private readonly UnifiedInboxVM m_vmUnifiedInbox;

        #region Properties
        private static LangEx.Layer3Section Lang { get { return Globals.Lang.Layer3; } }

        public EType eType { get; private set; }

        public string Title { get { return eType == EType.UnifiedInbox ? Lang.TITLE_UNIFIED_INBOX : Lang.TITLE_OUTLOOK_COMMAND_LINE; } }
        public System.Windows.Media.Brush ThemeColor { get { return Globals.ThemeColorBrush; } }
        public Visibility OutlookCommandLineVisibility { get { return eType == EType.OutlookCommandLine ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility UnifiedInboxVisibility { get { return eType == EType.UnifiedInbox ? Visibility.Visible : Visibility.Collapsed; } }

        public string RunText { get { return Lang.RUN; } }
        public string BackText { get { return Lang.BACK; } }
        /// <summary>Disabled for the Unified Inbox while no Outlook profile is known.</summary>
        public RelayCommand RunCommand { get; private set; }
        public RelayCommand BackCommand { get; private set; }
        #endregion

        internal Layer3VM(OutlookCommandsVM vmOutlookCommands, UnifiedInboxVM vmUnifiedInbox)
        {
            m_vmOutlookCommands = vmOutlookCommands;
            m_vmUnifiedInbox = vmUnifiedInbox;
            eType = EType.OutlookCommandLine;

            RunCommand = new RelayCommand(Run, CanRun);
            BackCommand = new RelayCommand(Back);
        }

        #region Layer
        public void Init(EType eType)
        {
            this.eType = eType;
            // Where Layer3 is already shown (the add-in asks for the Unified Inbox again): OnEnter does not come then
            if (eType == EType.UnifiedInbox && MainWnd.Instance.VM.LayerIndex == 3)
                InitUnifiedInbox();

            OnPropertyChanged("eType");
            OnPropertyChanged("Title");
            OnPropertyChanged("OutlookCommandLineVisibility");
            OnPropertyChanged("UnifiedInboxVisibility");
            // CanRun depends on the panel and the profile, so WPF must query it again.
            RefreshCommands();
        }

        public void OnEnter()
        {
            if (eType == EType.UnifiedInbox)
                InitUnifiedInbox();
            RefreshCommands();
        }

        /// <summary>Loads the settings of the add-in's profile; with none known yet, asks the add-in first (Outlook may have started since).</summary>
        private void InitUnifiedInbox()
        {
            if (string.IsNullOrEmpty(App.OutlookProfileName))
                App.SendToAddin("GetAddinSessionName");     // the reply comes in while the request is sent
            m_vmUnifiedInbox.Init(App.OutlookProfileName);
        }

        public void OnExit(ref bool bCancel)
        {
            if (eType == EType.UnifiedInbox)
                AskSaveUnifiedInbox(ref bCancel);
            // The switches are cleared only when leaving goes ahead; a cancelled exit keeps them.
            if (!bCancel)
                m_vmOutlookCommands.Clear();
        }

        public void OnWindowClosing(ref bool bCancel)
        {
            if (eType == EType.UnifiedInbox)
                AskSaveUnifiedInbox(ref bCancel);
        }

        public void OnWindowClosed() { }
        #endregion

        #region Commands
        private bool CanRun(object o)
        {
            // The Outlook command line can always run.
            return eType != EType.UnifiedInbox || m_vmUnifiedInbox.IsProfileKnown;
        }

        private void Run(object o)
        {
            try
            {
                if (eType == EType.UnifiedInbox)
                    RunUnifiedInbox();
                else
                    RunOutlookCommandLine();
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Run", e, eType.ToString());
            }
        }

        private void Back(object o)
        {
            try
            {
                // To the Layer 2 category that opened this panel; Layer2Type is None where Layer 1 opened it
                MainWndVM vmMain = MainWnd.Instance.VM;
                if (vmMain.Layer2Type == Layer2VM.EType.None)
                    vmMain.SwitchToLayer1();
                else
                    vmMain.SwitchToLayer2();
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Back", e);
            }
        }

        /// <summary>Starts OUTLOOK.EXE with the checked switches; first closes Outlook where a switch needs that and the user agrees.</summary>
        private void RunOutlookCommandLine()
        {
            // Nothing is started or closed while the checked switches are not valid.
            if (!m_vmOutlookCommands.IsValid(false))
                return;

            // The question comes only when a checked switch needs Outlook closed and it is
            // running. No answers Yes and nothing starts.
            if (m_vmOutlookCommands.IsOutlookMustBeClosed() && IsOutlookRunning())
            {
                if (ShowMessage(Lang.MSG_CLOSE_OUTLOOK, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                if (!CloseOutlook(CLOSE_OUTLOOK_TIMEOUT))
                {
                    ShowMessage(Lang.MSG_OUTLOOK_NOT_CLOSED, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // The path is checked after Outlook was closed, just before the start.
            string sOutlookExe = JaldaRel.OutlookInfo.OutlookPath;
            if (string.IsNullOrEmpty(sOutlookExe) || !File.Exists(sOutlookExe))
            {
                ShowMessage(Lang.MSG_OUTLOOK_NOT_FOUND, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string sCmdLine = m_vmOutlookCommands.ToCmdLine();
            Globals.Log.Info3(MODULENAME + ".RunOutlookCommandLine", sOutlookExe + " " + sCmdLine);
            // The event is posted only when the start succeeded.
            if (Globals.Exec(sOutlookExe, sCmdLine))
                Globals.GoogleAnalytics.PostStartOutlookEvent(sCmdLine);
        }

        /// <summary>Saves the profile's settings, then has the add-in run the Unified Inbox (behind the licence check).</summary>
        private void RunUnifiedInbox()
        {
            if (!SaveUnifiedInbox())
                return;
            // The add-in runs only after the save succeeded. An unknown profile or empty folders
            // stop here.
            App.UnifiedInboxExec(m_vmUnifiedInbox.ProfileName);
        }

        private bool SaveUnifiedInbox()
        {
            if (!m_vmUnifiedInbox.IsProfileKnown)
                return false;
            if (!m_vmUnifiedInbox.IsValid)
            {
                ShowMessage(Globals.Lang.UnifiedInboxCtl.MSG_FOLDERS_EMPTY, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return m_vmUnifiedInbox.Save();
        }

        /// <summary>Unsaved Unified Inbox settings: Yes saves them, No drops them, Cancel (or a failed save) stays.</summary>
        private void AskSaveUnifiedInbox(ref bool bCancel)
        {
            // No question when an earlier handler has already cancelled or nothing was changed.
            if (bCancel || !m_vmUnifiedInbox.IsChanged)
                return;
            switch (ShowMessage(Lang.MSG_SAVE_CHANGES, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    // A failed save keeps the panel open.
                    bCancel = !SaveUnifiedInbox();
                    break;
                case MessageBoxResult.No:
                    // The saved settings are reloaded, dropping the edits.
                    m_vmUnifiedInbox.Init(m_vmUnifiedInbox.ProfileName);
                    break;
                default:
                    // Cancel, or closing the message box, keeps the panel.
                    bCancel = true;
                    break;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Opens Windows' Indexing Options. It is the Control Panel applet in srchadmin.dll (a DLL with CPlApplet, not a
        /// .cpl file): Globals.CplExec runs %SystemRoot%\System32\rundll32.exe shell32.dll,Control_RunDLL "srchadmin.dll",
        /// which is what control.exe does for an applet file, with no search of PATH for control.exe, and logs a failure.
        /// </summary>
        public static void ShowIndexingOptions()
        {
            Globals.CplExec("srchadmin.dll");
        }

        private static MessageBoxResult ShowMessage(string sText, MessageBoxButton eButtons, MessageBoxImage eImage)
        {
            return MessageBox.Show(MainWnd.Instance, sText, Globals.Lang.Globals.APP_TITLE, eButtons, eImage);
        }

        private static void RefreshCommands()
        {
            // Makes WPF re-evaluate CanExecute for all commands, including RunCommand.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private static bool IsOutlookRunning()
        {
            Process[] arProcesses = Process.GetProcessesByName(OUTLOOK_PROCESS_NAME);
            // The processes are only counted, so each is disposed at once.
            foreach (Process p in arProcesses)
                p.Dispose();
            return arProcesses.Length > 0;
        }

        /// <summary>Asks every OUTLOOK.EXE to close its main window, and waits for them to end. TRUE when none runs any more.</summary>
        private static bool CloseOutlook(int nTimeout)
        {
            Process[] arProcesses = Process.GetProcessesByName(OUTLOOK_PROCESS_NAME);
            try
            {
                foreach (Process p in arProcesses)
                {
                    try
                    {
                        // Closing the main window is only a request, since Outlook may ask the
                        // user first. A failure for one process is logged, and the others are
                        // still asked.
                        p.CloseMainWindow();
                    }
                    catch (Exception e)
                    {
                        Globals.Log.Error(MODULENAME + ".CloseOutlook", e);
                    }
                }

                // Each wait gets only the time left. With 10000 ms and a first process that takes
                // 7000, the second waits at most 3000.
                DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeout);
                foreach (Process p in arProcesses)
                {
                    // A timeout of -1 would wait forever, so the value is never allowed below 0.
                    int nLeft = Math.Max(0, (int)(dtEnd - DateTime.Now).TotalMilliseconds);
                    try
                    {
                        // A process that has already ended returns true at once.
                        if (!p.WaitForExit(nLeft))
                            return false;
                    }
                    catch (Exception e)
                    {
                        Globals.Log.Error(MODULENAME + ".CloseOutlook", e);
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                // Every process is disposed on every way out, including the early false returns.
                foreach (Process p in arProcesses)
                    p.Dispose();
            }
        }
        #endregion
    }
}
