using System;
using System.Collections.Generic;
using System.Linq;

namespace OLToolbox.Layers
{
    /// <summary>
    /// The Unified Inbox settings of one Outlook profile, as Globals.Options.UnifiedInbox(profile) keeps them: which
    /// folders (the inboxes or custom folders, by name), the received period, the read state and the auto-run.
    /// Init loads them, Save writes them back; the profile is the one the add-in named (App.OutlookProfileName).
    /// </summary>
    internal class UnifiedInboxVM : ViewModel
    {
        private const string MODULENAME = "UnifiedInboxVM";

        /// <summary>Folder names are edited one per line; ';' separates them too.</summary>
        private static readonly char[] FOLDER_SEPARATORS = new char[] { '\r', '\n', ';' };
        /// <summary>
        /// The order of the choices in the received list.
        /// </summary>
        private static readonly UnifiedInboxReceived[] RECEIVED_PERIODS = new UnifiedInboxReceived[]
        {
            UnifiedInboxReceived.LastWeek,
            UnifiedInboxReceived.Last2Weeks,
            UnifiedInboxReceived.LastMonth,
            UnifiedInboxReceived.Last3Months,
            UnifiedInboxReceived.Last6Months,
            UnifiedInboxReceived.LastYear,
        };

        /// <summary>
        /// One entry of the received list: the value bound to Received and its localised title.
        /// </summary>
        internal class ReceivedChoice
        {
            public UnifiedInboxReceived Value { get; private set; }
            public string Title { get; private set; }
            public ReceivedChoice(UnifiedInboxReceived eValue, string sTitle) { Value = eValue; Title = sTitle; }
        }

        private string m_sProfileName;
        private UnifiedInboxSelection m_eSelection = UnifiedInboxSelection.inboxes;
        private string m_sInboxFolders = string.Empty;
        private string m_sCustomFolders = string.Empty;
        private UnifiedInboxReceived m_eReceived = UnifiedInboxReceived.LastWeek;
        private bool? m_bIsRead;
        private bool m_bAutoRun;
        private bool m_bChanged;
        private List<ReceivedChoice> m_lstReceived;

        #region Properties
        private static LangEx.UnifiedInboxCtlSection Lang { get { return Globals.Lang == null ? null : Globals.Lang.UnifiedInboxCtl; } }

        /// <summary>The profile whose settings are shown; null while no add-in named one.</summary>
        public string ProfileName { get { return m_sProfileName; } }
        public bool IsProfileKnown { get { return !string.IsNullOrEmpty(m_sProfileName); } }
        public string ProfileText { get { return IsProfileKnown ? string.Format(Lang.PROFILE, m_sProfileName) : Lang.NO_PROFILE; } }
        /// <summary>Settings were changed and not saved.</summary>
        public bool IsChanged { get { return m_bChanged; } }
        /// <summary>The selected kind of folders has at least one name (the add-in's query needs one).</summary>
        public bool IsValid { get { return ParseFolderNames(m_eSelection == UnifiedInboxSelection.custom ? m_sCustomFolders : m_sInboxFolders) != null; } }

        public bool IsSelectionInboxes
        {
            get { return m_eSelection == UnifiedInboxSelection.inboxes; }
            // Only true acts. Checking the other radio button sets this one to false, and that
            // must not change the selection.
            set { if (value) SetSelection(UnifiedInboxSelection.inboxes); }
        }
        public bool IsSelectionCustom
        {
            get { return m_eSelection == UnifiedInboxSelection.custom; }
            set { if (value) SetSelection(UnifiedInboxSelection.custom); }
        }
        public string InboxFolders
        {
            get { return m_sInboxFolders; }
            // null is stored as "" so Set compares strings and IsValid follows the text.
            set { Set(ref m_sInboxFolders, value ?? string.Empty, "InboxFolders", "IsValid"); }
        }
        public string CustomFolders
        {
            get { return m_sCustomFolders; }
            set { Set(ref m_sCustomFolders, value ?? string.Empty, "CustomFolders", "IsValid"); }
        }
        public List<ReceivedChoice> ReceivedChoices
        {
            get
            {
                // Built once; the titles are read from Lang at first use.
                if (m_lstReceived == null)
                {
                    m_lstReceived = new List<ReceivedChoice>();
                    foreach (UnifiedInboxReceived e in RECEIVED_PERIODS)
                        m_lstReceived.Add(new ReceivedChoice(e, ReceivedTitle(e)));
                }
                return m_lstReceived;
            }
        }
        public UnifiedInboxReceived Received
        {
            get { return m_eReceived; }
            set { Set(ref m_eReceived, value, "Received"); }
        }
        /// <summary>Three states: true only read mail, false only unread mail, null both.</summary>
        public bool? IsRead
        {
            get { return m_bIsRead; }
            set { Set(ref m_bIsRead, value, "IsRead", "IsReadText"); }
        }
        public bool AutoRun
        {
            get { return m_bAutoRun; }
            set { Set(ref m_bAutoRun, value, "AutoRun"); }
        }

        // Labels
        public string SelectionLabel { get { return Lang.SELECTION; } }
        public string SelectionInboxesLabel { get { return Lang.SELECTION_INBOXES; } }
        public string SelectionCustomLabel { get { return Lang.SELECTION_CUSTOM; } }
        public string InboxFoldersLabel { get { return Lang.INBOX_FOLDERS; } }
        public string CustomFoldersLabel { get { return Lang.CUSTOM_FOLDERS; } }
        public string ReceivedLabel { get { return Lang.RECEIVED; } }
        public string IsReadText { get { return m_bIsRead == null ? Lang.IS_READ_ANY : (m_bIsRead.Value ? Lang.IS_READ_TRUE : Lang.IS_READ_FALSE); } }
        public string AutoRunLabel { get { return Lang.AUTO_RUN; } }
        #endregion

        public UnifiedInboxVM()
        {
        }

        #region Methods
        /// <summary>Shows the settings of the profile; with no profile, the defaults, and the view says that no profile is known.</summary>
        internal void Init(string sProfileName)
        {
            // An empty name counts as no profile, so IsProfileKnown and Save treat it as unknown.
            m_sProfileName = string.IsNullOrEmpty(sProfileName) ? null : sProfileName;
            try
            {
                // On an error the fields keep whatever was loaded before it, and the view is still
                // refreshed below.
                if (m_sProfileName != null)
                    Load(Globals.Options.UnifiedInbox(m_sProfileName));
                else
                    LoadDefaults();
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Init", e);
            }
            // Load bypasses Set, so the flag is cleared and all bindings are refreshed here.
            m_bChanged = false;
            OnPropertyChanged(string.Empty);    // every property
        }

        /// <summary>
        /// Writes the settings to the profile's options, folder names normalised. FALSE (nothing written) with no
        /// profile, when the selected kind of folders has no name (IsValid), or on an error.
        /// </summary>
        internal bool Save()
        {
            if (!IsProfileKnown || !IsValid)
                return false;
            try
            {
                OptionsEx.UnifiedInboxOptions options = Globals.Options.UnifiedInbox(m_sProfileName);
                options.Selection = m_eSelection;
                // Both lists are written, the unselected one too, so switching back keeps its
                // names.
                options.InboxFolders = ParseFolderNames(m_sInboxFolders);
                options.CustomFolders = ParseFolderNames(m_sCustomFolders);
                options.Received = m_eReceived;
                options.IsRead = m_bIsRead;
                options.AutoRun = m_bAutoRun;

                // Reloading shows the names as stored, trimmed and fixed, instead of the raw text.
                Load(options);
                m_bChanged = false;
                OnPropertyChanged(string.Empty);
                return true;
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".Save", e);
                return false;
            }
        }

        /// <summary>Folder names as the options keep them: one per line or ';'-separated, trimmed, FixFolderNames; null when none.</summary>
        internal static string[] ParseFolderNames(string sFolders)
        {
            if (string.IsNullOrEmpty(sFolders))
                return null;
            // With "\r\n" line ends the split yields an empty entry between two names; those
            // entries are passed to FixFolderNames too.
            return OptionsEx.UnifiedInboxOptions.FixFolderNames(sFolders.Split(FOLDER_SEPARATORS).Select(s => s.Trim()).ToArray());
        }

        internal static string FormatFolderNames(string[] arFolders)
        {
            // One name per line, the form ParseFolderNames reads back.
            return arFolders == null ? string.Empty : string.Join(Environment.NewLine, arFolders);
        }

        /// <summary>
        /// Writes the fields directly, with no change flag and no notifications; callers refresh
        /// afterwards.
        /// </summary>
        private void Load(OptionsEx.UnifiedInboxOptions options)
        {
            m_eSelection = options.Selection;
            m_sInboxFolders = FormatFolderNames(options.InboxFolders);
            m_sCustomFolders = FormatFolderNames(options.CustomFolders);
            m_eReceived = options.Received;
            m_bIsRead = options.IsRead;
            m_bAutoRun = options.AutoRun;
        }

        private void LoadDefaults()
        {
            m_eSelection = UnifiedInboxSelection.inboxes;
            m_sInboxFolders = string.Empty;
            m_sCustomFolders = string.Empty;
            m_eReceived = UnifiedInboxReceived.LastWeek;
            m_bIsRead = null;
            m_bAutoRun = false;
        }

        private void SetSelection(UnifiedInboxSelection eSelection)
        {
            Set(ref m_eSelection, eSelection, "IsSelectionInboxes", "IsSelectionCustom", "IsValid");
        }

        private void Set<T>(ref T field, T value, params string[] arNames)
        {
            // An equal value changes nothing: it sets no flag and raises no notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            m_bChanged = true;
            foreach (string sName in arNames)
                OnPropertyChanged(sName);
            // Raised last, after the changed properties have been notified.
            OnPropertyChanged("IsChanged");
        }

        private static string ReceivedTitle(UnifiedInboxReceived e)
        {
            LangEx.UnifiedInboxCtlSection lang = Lang;
            // Without a language section, the enum name is the title.
            if (lang == null)
                return e.ToString();
            switch (e)
            {
                case UnifiedInboxReceived.Last2Weeks: return lang.RECEIVED_LAST_2_WEEKS;
                case UnifiedInboxReceived.LastMonth: return lang.RECEIVED_LAST_MONTH;
                case UnifiedInboxReceived.Last3Months: return lang.RECEIVED_LAST_3_MONTHS;
                case UnifiedInboxReceived.Last6Months: return lang.RECEIVED_LAST_6_MONTHS;
                case UnifiedInboxReceived.LastYear: return lang.RECEIVED_LAST_YEAR;
            }
            // LastWeek and any value not listed above get the last-week title.
            return lang.RECEIVED_LAST_WEEK;
        }
        #endregion
    }
}
