/*
 * Wraps the base options store with typed properties for this add-in: string values under numbered
 * dat[...] names, an event-posting flag, the saved size of a folder-picking dialog, and
 * per-profile unified-inbox settings. Getters use the base class readers, mostly the CU or CULM
 * forms, but every setter writes only through the CU writers. Per-profile settings live in
 * UnifiedInboxOptions objects, which UnifiedInbox caches by upper-cased profile name and which
 * address a profile subkey under RegPath. BuildQuery turns one profile's stored selection,
 * folders, age window and read filter into a search string. The dat[3] and dat[ui] values are kept
 * as numbers shifted by a fixed offset and are decoded on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OLToolbox
{
    /// <summary>
    /// Adds no state of its own beyond the lazily built per-profile cache; all persistence goes
    /// through the inherited read and write helpers, so the constructor only forwards its
    /// arguments.
    /// </summary>
    class OptionsEx : JaldaRel.IO.Options
    {
        #region Consts: REG_...
        /// <summary>
        /// The comment records a DWORD type and a default of 1, which the
        /// PostEvents2GoogleAnalytics getter passes explicitly.
        /// </summary>
        const string POST_EVENTS_TO_GOOGLE_ANALYTICS= "PostEvents2GoogleAnalytics";//REG_DWORD, def=1

        /// <summary>
        /// Value names for the dialog size; both are read through the CULM reader with default 0
        /// and written through the CU writer.
        /// </summary>
        const string REG_RDO_PICK_FOLDER_WIDTH  = "RdoPickFolder.Width";
        const string REG_RDO_PICK_FOLDER_HEIGHT = "RdoPickFolder.Height";
        #endregion Consts: REG_...

        #region Construction =====================================================
        public OptionsEx(
            string  sAssemblyLocation,
            string  sCompanyShortName,
            string  sProductShortName,
            JaldaRel.IO.Log   log = null,
            System.Drawing.Icon icoMain = null,
            string  sRegPath = null,
            string  sCompanyLongName = null,
            string  sProductLongName = null
          )
        : base(sAssemblyLocation, sCompanyShortName, sProductShortName, log, icoMain, sRegPath, sCompanyLongName, sProductLongName)
        { 
        }
        #endregion Construction =====================================================

        #region Common+OL2K3-specific Options: dat[...] ==========================================================
        /// <summary>
        /// Passes an explicit null default, so a missing value reads as null; dat2LM is the
        /// read-only LM counterpart of the same name.
        /// </summary>
        public string dat2CU
        {
            get { return ReadStringOptionCU("dat[2]", null); }
            set { WriteStringOptionCU("dat[2]", value); }
        }
        public string dat2LM
        {
            get { return ReadStringOptionLM("dat[2]", null); }
        }
        public string dat3CU
        {
            get { return ReadStringOptionCU("dat[3]"); }
        }
        /// <summary>
        /// Returns string.Empty, rather than throwing, when dat[3] is missing, empty, not a valid
        /// int (including too large for int), below the offset, or when anything inside fails.
        /// </summary>
        public string dat3CU_ToVersion
        {
            get {
                try {

                string sDat3 = this.dat3CU;
                int    n3 = 0;
                int[]  dots = new int[3];

                if (string.IsNullOrEmpty(sDat3)) return string.Empty;
                if (!int.TryParse(sDat3, out n3)) return string.Empty;

                // Values below the fixed offset are rejected on the next line, so the rest of the
                // arithmetic only sees non-negative numbers.
                n3 -= 1094324810;
                if (n3 < 0) return string.Empty;

                // Splits the remainder into millions, then two digits, then four digits: a
                // remainder of 5020030 gives 5, then 2 with 30 left, then 30.
                dots[0] = n3 / 1000000;
                n3 -= dots[0]*1000000;

                dots[1] = n3 / 10000;
                n3 -= dots[1]* 10000;

                dots[2] = n3;

                // Zero-pads the last two parts, so the example remainder 5020030 becomes
                // "5.02.0030".
                return string.Format("{0}.{1:00}.{2:0000}", dots[0], dots[1], dots[2]);

                } catch { return string.Empty; }
            }
        }
        /// <summary>
        /// Uses the base reader's default overload; dat17LM reads the same name through the LM
        /// reader and has no setter.
        /// </summary>
        public string dat17CU
        {
            get { return ReadStringOptionCU("dat[17]"); }
            set { WriteStringOptionCU("dat[17]", value); }
        }
        public string dat17LM
        {
            get { return ReadStringOptionLM("dat[17]"); }
        }

        /// <summary>
        /// Any nonzero DWORD reads as true, and a missing value yields the default 1, so the flag
        /// is on until false is written as 0.
        /// </summary>
        public bool PostEvents2GoogleAnalytics
        {
            get { return (ReadDWORDOptionCU(POST_EVENTS_TO_GOOGLE_ANALYTICS, /*def=*/1) != 0); }//DWORD
            set { WriteDWORDOptionCU(POST_EVENTS_TO_GOOGLE_ANALYTICS, (value ? 1 : 0)); }//DWORD
        }
        /// <summary>
        /// Gives the base RegPath for a null or empty profile name and RegPath\profileName
        /// otherwise; UnifiedInbox rejects empty names, so its objects always get the subkey form.
        /// </summary>
        string RegPathOutlookProfile(string profileName)
        {
            return string.IsNullOrEmpty(profileName)
                 ? this.RegPath
                 : this.RegPath + @"\" + profileName;
        }
        #endregion Common OLToolbox Options: dat[...] ==========================================================

        #region Common OLToolbox Options: RdoPickFolder* ==========================================================
        /// <summary>
        /// Запомнить геометрию диалогового окна Rdo Pick Folder
        /// </summary>
        public int RdoPickFolder_Width
        {
            // A value never written reads as 0, so callers must treat 0 as no stored size.
            get { return ReadDWORDOptionCULM(REG_RDO_PICK_FOLDER_WIDTH, 0); }
            set { WriteDWORDOptionCU(REG_RDO_PICK_FOLDER_WIDTH, value); }
        }
        public int RdoPickFolder_Height
        {
            get { return ReadDWORDOptionCULM(REG_RDO_PICK_FOLDER_HEIGHT, 0); }
            set { WriteDWORDOptionCU(REG_RDO_PICK_FOLDER_HEIGHT, value); }
        }
        #endregion Common OLToolbox Options: RdoPickFolder* ==========================================================

        #region OL2K3-specific Options: UnifiedInbox* +  ==========================================================
        const string REG_UNIFIED_INBOX_AUTORUN="UnifiedInbox.AutoRun";
        const string REG_UNIFIED_INBOX_INBOX_FOLDERS="UnifiedInbox.InboxFolders";
        const string REG_UNIFIED_INBOX_INBOX_FOLDERS_RFA="UnifiedInbox.InboxFolders.RefreshFromAddin";
        const string REG_UNIFIED_INBOX_CUSTOM_FOLDERS="UnifiedInbox.CustomFolders";
        const string REG_UNIFIED_INBOX_RECEIVED="UnifiedInbox.Received";
        const string REG_UNIFIED_INBOX_SELECTION="UnifiedInbox.Selection";
        const string REG_UNIFIED_INBOX_ISREAD="UnifiedInbox.IsRead";

        /// <summary>
        /// Name of the counter behind UnifiedInbox_RunsRested, stored with a base offset rather
        /// than as the plain count.
        /// </summary>
        const string REG_UNIFIED_INBOX_RUNS_RESTED = "dat[ui]";

        /// <summary>
        /// Keys are upper-cased profile names, so "Work" and "WORK" share one object whose
        /// ProfileName keeps the spelling of the first request; created on first use.
        /// </summary>
        Dictionary<string/*UPPER()*/,UnifiedInboxOptions> m_mapUnifiedInbox;

        /// <summary>
        /// Holds one profile's unified-inbox settings; every property reads and writes the profile
        /// subkey through the owning OptionsEx, so values are not cached here and each get hits the
        /// store.
        /// </summary>
        public class UnifiedInboxOptions
        {
            public string  ProfileName { get; private set; }
            string m_regPath; //m_parent.RegPathOutlookProfile
            OptionsEx m_parent;

            /// <summary>
            /// Создает опции для указанного профиля
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="profileName"></param>
            /// <returns></returns>
            internal static UnifiedInboxOptions Create(OptionsEx parent, string profileName)
            {
                return new UnifiedInboxOptions(parent, profileName);
            }
            private UnifiedInboxOptions(OptionsEx parent, string profileName)
            {
                this.m_parent = parent;
                this.ProfileName = profileName;

                // Computed once, so the object keeps addressing this subkey for its whole
                // lifetime.
                this.m_regPath = this.m_parent.RegPathOutlookProfile(this.ProfileName); //read-only
            }

            /// <summary>
            /// Reads through CULM but writes only through CU; a missing value means false.
            /// </summary>
            public bool AutoRun
            {
                get { return (m_parent.ReadDWORDOptionCULM(REG_UNIFIED_INBOX_AUTORUN, 0, m_regPath) != 0);/* default value = false*/ }
                set { m_parent.WriteDWORDOptionCU(REG_UNIFIED_INBOX_AUTORUN, value ? 1 : 0, m_regPath); }
            }

            /// <summary>
            /// 3-state: {-1=null, 0=false, 1=true}
            /// </summary>
            public bool? IsRead
            {
                get {
                    // A missing value gives -1, which maps to null; any other nonzero value maps
                    // to true and 0 maps to false.
                    int nIsReadStatus = m_parent.ReadDWORDOptionCULM(REG_UNIFIED_INBOX_ISREAD, -1, m_regPath);
                    return (nIsReadStatus == -1) ? (bool?)null : (bool?)(nIsReadStatus != 0);
                }
                set {
                    // Inverse of the getter: null is stored as -1, true as 1, false as 0.
                    int nIsReadStatus
                        = (value == null) ? -1
                                          : ((value == true) ? 1 : 0);
                    m_parent.WriteDWORDOptionCU(REG_UNIFIED_INBOX_ISREAD, nIsReadStatus, m_regPath);
                }
            }
            /// <summary>
            /// True only when a value of 0 is stored; a null (unset) IsRead gives false.
            /// </summary>
            public bool IsRead_IsFalse
            {
                get { 
                    bool? b = this.IsRead; 
                    return (b != null && !((bool)b)); 
                }
            }

            public string/*"inbox1"[;...]*/[] InboxFolders
            {
                get {
                    // Cleaned by FixFolderNames, so the getter returns null, never an empty array,
                    // when no usable name is stored.
                    return FixFolderNames(m_parent.ReadMultiStringOptionCULM(REG_UNIFIED_INBOX_INBOX_FOLDERS, m_regPath));
                }
                set {
                    // A null value is written as an empty list, which the getter then turns back
                    // into null.
                    m_parent.WriteMultiStringOptionCU(REG_UNIFIED_INBOX_INBOX_FOLDERS, value ?? new string[] { }, m_regPath);
                }
            }
                
            public bool InboxFolders_RefreshFromAddin
            {
                // Unlike the other per-profile settings this one is read through the CU reader
                // only.
                get { return (m_parent.ReadDWORDOptionCU(REG_UNIFIED_INBOX_INBOX_FOLDERS_RFA, 0, m_regPath) != 0); }
                set { m_parent.WriteDWORDOptionCU(REG_UNIFIED_INBOX_INBOX_FOLDERS_RFA, value ? 1 : 0, m_regPath); }
            }

            public string/*"customfolder1"[;...]*/[] CustomFolders
            {
                get {
                    return FixFolderNames(m_parent.ReadMultiStringOptionCULM(REG_UNIFIED_INBOX_CUSTOM_FOLDERS, m_regPath));
                }
                set {
                    m_parent.WriteMultiStringOptionCU(REG_UNIFIED_INBOX_CUSTOM_FOLDERS, value ?? new string[] { }, m_regPath);
                }
            }
              
            /// <summary>
            /// Из массива имен папок выбрасывается все лишнее:
            /// - удаляются кавычки (наиболее бессмысленный символ в имени папки)
            /// - удаляются пустые имена папок
            /// - удаляются несколько вхождений одного и того же имени папок (первое  вхождение сохраняется)
            /// - удаляются вхождения имен папок, которые уже  есть в baseNames
            /// </summary>
            /// <param name="srcNames"></param>
            public static string[] FixFolderNames(string[] srcNames, string[] baseNames=null)
            {
                // GetUpperBound(0) + 1 is the array length; a null array gives zero iterations and
                // a null result.
                int                  srcCount = (srcNames == null) ? 0 : srcNames.GetUpperBound(0) + 1;
                List<string>         names = null;

                for (int i = 0; i < srcCount; i++)
                {
                    string nm = srcNames[i];
                    // Null entries become empty and are skipped; quotes are removed anywhere in
                    // the name, so "\"In\"box" becomes Inbox.
                    string acceptedName = (nm == null) ? string.Empty : nm.Replace("\"", "");
                    bool   blDuplicate = false;

                    if (acceptedName.Length == 0)
                        continue;

                    // check presence of the folder in inbox names
                    if (names != null)
                    {
                        // Case-insensitive linear search, so the cost grows quadratically with the
                        // number of names; the first spelling seen is kept.
                        for (int j = 0; j < names.Count && !blDuplicate; j++)
                        {
                            blDuplicate = (string.Compare(acceptedName, names[j], true) == 0);
                        }
                        if (blDuplicate)
                            continue; // don't add this folder - it exists already in the list
                    }

                    // check presence of the folder in base names
                    if (baseNames != null)
                    {
                        // Example: source {"\"Inbox\"", "", "inbox", "Sent"} with baseNames
                        // {"SENT"} keeps only "Inbox": the empty name, the later case variant and
                        // the base match are dropped.
                        for (int j = 0; j <= baseNames.GetUpperBound(0) && !blDuplicate; j++)
                        {
                            blDuplicate = (string.Compare(acceptedName, baseNames[j], true) == 0);
                        }
                        if (blDuplicate)
                            continue; // don't add this folder - it exists already in the list
                    }

                    //add caption for corresponding array
                    if (names == null)
                    {
                        names = new List<string>();
                    }
                    names.Add(acceptedName);
                } // for ()

                // Returns null, not an empty array, when nothing survives, which BuildQuery then
                // rejects with ArgumentException.
                return (names != null && names.Count != 0) ? names.ToArray() : null;
            }

            public  UnifiedInboxSelection Selection {
                get {
                    // An empty or missing value, and any text other than "inboxes" or "custom" in
                    // any case, falls back to inboxes.
                    string str = m_parent.ReadStringOptionCULM(REG_UNIFIED_INBOX_SELECTION, "", m_regPath);

                    return string.IsNullOrEmpty(str) ? UnifiedInboxSelection.inboxes
                         :  (string.Compare(str, UnifiedInboxSelection.inboxes.ToString(),/*ignoreCase=*/true) == 0) ? UnifiedInboxSelection.inboxes
                         : ((string.Compare(str, UnifiedInboxSelection.custom.ToString(),/*ignoreCase=*/true) == 0) ? UnifiedInboxSelection.custom
                         : UnifiedInboxSelection.inboxes);
                }
                set {
                    m_parent.WriteStringOptionCU(REG_UNIFIED_INBOX_SELECTION, value.ToString(), m_regPath);
                }
            }

            /// <summary>
            /// Доступ к REG_UNIFIED_INBOX_RECEIVED в реестре, нормализация
            /// </summary>
            public string ReceivedAsString
            {
                get {
                    // Missing, blank and whitespace-only values all end up as "lastweek" after
                    // trimming and lower-casing.
                    string sResult = m_parent.ReadStringOptionCULM(REG_UNIFIED_INBOX_RECEIVED, "", m_regPath);
                    sResult = (sResult == null) ? null : sResult.Trim();
                    return ((!string.IsNullOrEmpty(sResult)) ? sResult : UnifiedInboxReceived.LastWeek.ToString()).ToLower();
                }
            }

            /// <summary>
            /// Доступ к REG_UNIFIED_INBOX_RECEIVED в реестре, нормализация
            /// </summary>
            public UnifiedInboxReceived Received {
                get {
                    return String2UnifiedInboxReceived(this.ReceivedAsString);
                }
                set {
                    // Stored in lower case; reading is case-insensitive, so either case
                    // round-trips.
                    m_parent.WriteStringOptionCU(REG_UNIFIED_INBOX_RECEIVED, value.ToString().ToLower(), m_regPath);
                }
            }
              
            /// <summary>
            /// Convert from string to Received is case-insensetive
            /// 2013-11-05: We now validate an input from RegStg whether it belongs to UnifiedInboxReceived{month,...} else return defValue
            /// </summary>
            /// <param name="value"></param>
            /// <param name="defValue"></param>
            /// <returns></returns>
            UnifiedInboxReceived String2UnifiedInboxReceived(string value, UnifiedInboxReceived defValue = UnifiedInboxReceived.LastWeek)
            {
                UnifiedInboxReceived[] map = new UnifiedInboxReceived[] {
                    UnifiedInboxReceived.LastWeek,
                    UnifiedInboxReceived.Last2Weeks,
                    UnifiedInboxReceived.LastMonth,
                    UnifiedInboxReceived.Last3Months,
                    UnifiedInboxReceived.Last6Months,
                    UnifiedInboxReceived.LastYear,
                  };
                // Text outside the six listed enum names, including other values of the enum,
                // yields defValue.
                for (int i = 0; i <= map.GetUpperBound(0); i++)
                    if (string.Compare(value, map[i].ToString(), true) == 0)
                        return map[i];
                return defValue;
            }
              
            public string BuildQuery()
            {
                // Reads all five settings from the store on each call, so an empty folder list for
                // the current selection makes this throw ArgumentException.
                return BuildQuery(this.Selection, this.InboxFolders, this.CustomFolders, this.Received, this.IsRead);
            }
            public static string BuildQuery(UnifiedInboxSelection selection, string[] foldersInbox, string[] foldersCustom, UnifiedInboxReceived received, bool? isread)
            {
                string query = "";
                switch (selection)
                {
                  case UnifiedInboxSelection.inboxes:
                    // Only the list matching the selection is used and checked; the other may be
                    // null.
                    if (foldersInbox == null || foldersInbox.Length == 0)
                        throw new ArgumentException("foldersInbox");
                    for (int ind = 0; ind < foldersInbox.Length; ind++)
                    {
                        // Joins names with " OR ": {"Inbox", "Work"} gives folder:"Inbox" OR
                        // folder:"Work"; names are inserted without escaping.
                        query += string.Format("{1}folder:\"{0}\"", foldersInbox[ind], (ind == 0 ? "" : " OR "));
                    }
                    break;
                  case UnifiedInboxSelection.custom:
                    if (foldersCustom == null || foldersCustom.Length == 0)
                        throw new ArgumentException("foldersCustom");
                    for (int ind = 0; ind < foldersCustom.Length; ind++)
                    {
                        query += string.Format("{1}folder:\"{0}\"", foldersCustom[ind], (ind == 0 ? "" : " OR "));
                    }
                    break;
                  default:
                    throw new Exception("selection");
                }
                // Counts back the enum's numeric value plus one day from today's date, so an enum
                // value of 7 gives a cutoff eight days before today.
                DateTime minReceived = DateTime.Now.Date - new TimeSpan((int)received + 1, 0, 0, 0);
                // The date is formatted with the current culture's short date pattern, and the
                // term follows the folder terms after a space.
                query += string.Format("{1}received:>{0}", minReceived.ToShortDateString(), (query.Length == 0) ? "" : " ");
                if (isread != null)
                {
                  // Added only when a read filter is set; null leaves read state unrestricted.
                  query += string.Format("{1}isread:{0}", ((bool)isread ? "true" : "false"), (query.Length == 0) ? "" : " ");
                }
                return query;
            }
              
            public void Reset2Defaults()
            {
                // Each setting is written only when it differs from its default, so a profile
                // already at defaults causes no writes; folder lists and
                // InboxFolders_RefreshFromAddin are left unchanged.
                if (this.Selection != UnifiedInboxSelection.inboxes)
                    this.Selection = UnifiedInboxSelection.inboxes;
                if (this.Received != UnifiedInboxReceived.LastWeek)
                    this.Received = UnifiedInboxReceived.LastWeek;
                if (this.IsRead != null)
                    this.IsRead = null;
                if (this.AutoRun)
                    this.AutoRun = false;
            }
        }
        public UnifiedInboxOptions UnifiedInbox(string profileName) //throw
        {
            UnifiedInboxOptions ui = null;

            // Upper-casing uses the current culture; null or empty names throw ArgumentException
            // just below, before the cache is touched.
            string sKeyUpper = string.IsNullOrEmpty(profileName) ? null : profileName.ToUpper(); 
            if (string.IsNullOrEmpty(profileName))
                throw new ArgumentException();

            if (m_mapUnifiedInbox == null)
                m_mapUnifiedInbox = new Dictionary<string,UnifiedInboxOptions>();

            // Creates and stores an object only on the first request for a name, so later calls
            // return the same instance.
            if (!m_mapUnifiedInbox.TryGetValue(sKeyUpper,out ui)) {
                ui = UnifiedInboxOptions.Create(this, profileName);
                m_mapUnifiedInbox[sKeyUpper] = ui;
            }

            return ui;
        }
        #endregion OL2K3-specific Options: UnifiedInbox* ==========================================================

        #region OL2K3-specific Options: dat[ui]+ ==========================================================
        /// <summary>
        /// The stored DWORD equals the run count plus this base.
        /// </summary>
        int UNIFIED_INBOX_RUNS_RESTED__BASE = 2167493;
        /// <summary>
        /// Evaluates to 3, the largest count that is stored or returned.
        /// </summary>
        int UNIFIED_INBOX_RUNS_RESTED__MAX  = 0xD - 0xA;
        public int UnifiedInbox_RunsRested
        {
            get {
                // When the value is missing, the default decodes to the maximum, 3, so a fresh
                // store reports the count as already at its limit.
                int n = ReadDWORDOptionCU(REG_UNIFIED_INBOX_RUNS_RESTED, UNIFIED_INBOX_RUNS_RESTED__BASE+UNIFIED_INBOX_RUNS_RESTED__MAX);
                n = n - UNIFIED_INBOX_RUNS_RESTED__BASE;
                // Any stored value outside base..base+3 decodes to 0 rather than being clamped.
                if (n < 0 || n > UNIFIED_INBOX_RUNS_RESTED__MAX) n = 0;
                return n;
            }
            set {
                int m = value;
                // Clamps to 0..3 before adding the base, so writing 10 stores base+3 and reads
                // back as 3.
                if (m < 0) m = 0;
                if (m > UNIFIED_INBOX_RUNS_RESTED__MAX) m = UNIFIED_INBOX_RUNS_RESTED__MAX;
                WriteDWORDOptionCU(REG_UNIFIED_INBOX_RUNS_RESTED, m + UNIFIED_INBOX_RUNS_RESTED__BASE);
            }
        }
        #endregion OL2K3-specific Options: dat[ui]+ ==========================================================
    } // class OptionsEx
}
