using System;
using System.Collections.Generic;
using System.IO;
using JaldaRel;

namespace OLToolbox.Layers.OutlookCommandsVMItems
{
    /// <summary>
    /// The rules of the items that need no WPF: how an argument is checked and how it goes to the command line.
    /// The items call them with their argument and the Outlook version they build for (null: no version limit).
    /// </summary>
    internal static class ItemRules
    {
        /// <summary>The levels that the safe-mode item offers, in this order; all is plain /safe.</summary>
        public static readonly EOutlookCmdSafeFlag[] SafeLevels = new EOutlookCmdSafeFlag[]
        {
            EOutlookCmdSafeFlag.all,
            EOutlookCmdSafeFlag.no_preview,
            EOutlookCmdSafeFlag.no_poll_mail,
            EOutlookCmdSafeFlag.no_extensions,
            EOutlookCmdSafeFlag.no_customize,
        };

        /// <summary>
        /// Null, for example a file the open-file container cannot map, means Outlook need not be
        /// closed.
        /// </summary>
        public static bool IsOutlookMustBeClosed(OutlookCmd cmd)
        {
            return cmd != null && (cmd.Flags & EOutlookCmdFlags.OutlookMustBeClosed) == EOutlookCmdFlags.OutlookMustBeClosed;
        }

        public static string NormalizeText(string sText)
        {
            return (sText ?? string.Empty).Trim();
        }

        public static string NormalizeFilename(string sFilename)
        {
            // Trims whitespace, then all surrounding quotes, then whitespace again: ` "C:\a b.msg"
            // ` becomes `C:\a b.msg`.
            return NormalizeText(sFilename).Trim('"').Trim();
        }

        /// <summary>The extension of the file (".msg"), or null where it has none or is not a path.</summary>
        public static string GetExtension(string sFilename)
        {
            try
            {
                string sExt = Path.GetExtension(NormalizeFilename(sFilename));
                return string.IsNullOrEmpty(sExt) || sExt == "." ? null : sExt;
            }
            catch (ArgumentException)
            {
                // Characters that Path rejects count as having no extension, so the file is
                // reported as such instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// Text arguments: a share URL needs feed://, stssync:// or web:// and something after it; any other text must not be empty.
        /// </summary>
        public static EItemValidStatus ValidateText(OutlookCmd cmd, string sText)
        {
            string s = NormalizeText(sText);
            if (cmd.ArgType != EOutlookCmdArg.ShareUrl)
                return s.Length == 0 ? EItemValidStatus.TextEmpty : EItemValidStatus.Valid;

            if (s.Length == 0)
                return EItemValidStatus.ShareUrlEmpty;
            EShareProtocol? eProtocol = OutlookCmd.ParseShareProtocol(s);
            if (eProtocol == null)
                return EItemValidStatus.ShareUrlNoValidProtocol;
            // The protocol's own text is cut off and the remainder trimmed, so a URL made only of
            // a protocol gives ShareUrlNoValue.
            if (s.Substring(OutlookCmd.ShareProtocol2String(eProtocol.Value).Length).Trim().Length == 0)
                return EItemValidStatus.ShareUrlNoValue;
            return EItemValidStatus.Valid;
        }

        /// <summary>
        /// The command that takes the file: for the open-file container the one of the file's extension (the prompt
        /// variant for .prf when asked), null where the container has none; the command itself otherwise.
        /// </summary>
        public static OutlookCmd FindFileCmd(OutlookCmd cmd, string sFilename, bool bPrompt)
        {
            OutlookCmdOpenFile cmdOpenFile = cmd as OutlookCmdOpenFile;
            if (cmdOpenFile == null)
                return cmd;
            return GetExtension(sFilename) == null ? null : cmdOpenFile.Find(NormalizeFilename(sFilename), bPrompt);
        }

        /// <summary>
        /// File arguments: a file name with an extension; the open-file container must know the extension and the
        /// version must support its command; a command of one file type needs that type.
        /// </summary>
        public static EItemValidStatus ValidateFile(OutlookCmd cmd, string sFilename, EOutlookVersion? ver)
        {
            // The order of the checks decides which message the user sees: empty name, then
            // missing extension, then the type.
            if (NormalizeFilename(sFilename).Length == 0)
                return EItemValidStatus.FilenameEmpty;
            string sExt = GetExtension(sFilename);
            if (sExt == null)
                return EItemValidStatus.FilenameExtEmpty;

            if (cmd is OutlookCmdOpenFile)
            {
                OutlookCmd cmdFile = FindFileCmd(cmd, sFilename, false);
                if (cmdFile == null)
                    return EItemValidStatus.FilenameExtUnknown;
                // With no version, as when every item is shown, any known extension passes.
                if (ver != null && !cmdFile.IsSupported(ver.Value))
                    return EItemValidStatus.FilenameExtUnsupported;
                return EItemValidStatus.Valid;
            }
            // The comparison ignores case, so ".MSG" matches ".msg". A command with no file
            // extension never matches and yields FilenameExtUnsupported.
            return string.Compare(sExt, cmd.ArgTypeAsFileExt, true) == 0 ? EItemValidStatus.Valid : EItemValidStatus.FilenameExtUnsupported;
        }

        public static string FileCmdLine(OutlookCmd cmd, EOutlookVersion? ver, string sFilename, bool bPrompt)
        {
            string s = NormalizeFilename(sFilename);
            // An open-file name with no extension has no command, so no part is produced.
            if (cmd is OutlookCmdOpenFile)
                return GetExtension(s) == null ? null : cmd.ToCmdLineEx(ver, s, bPrompt);
            return cmd.ToCmdLineEx(ver, s);
        }

        /// <summary>
        /// The file dialog's filter: the extensions of the command (of the container's commands that the version
        /// supports), then all files.
        /// </summary>
        public static string FileFilter(OutlookCmd cmd, EOutlookVersion? ver, string sOutlookFiles, string sAllFiles)
        {
            List<string> lstExt = new List<string>();
            OutlookCmdContainer cmdContainer = cmd as OutlookCmdContainer;
            IEnumerable<OutlookCmd> cmds = cmdContainer != null ? cmdContainer.cmds : (IEnumerable<OutlookCmd>)new OutlookCmd[] { cmd };
            foreach (OutlookCmd i in cmds)
            {
                string sExt = i.ArgTypeAsFileExt;
                // An extension is listed once, even when several commands share it.
                if (sExt != null && (ver == null || i.IsSupported(ver.Value)) && !lstExt.Contains("*" + sExt))
                    lstExt.Add("*" + sExt);
            }
            // With labels "O" and "A" and extensions .msg and .pst, the filter is "O
            // (*.msg;*.pst)|*.msg;*.pst|A (*.*)|*.*". With no extension only the all-files entry
            // remains.
            string sFilter = lstExt.Count == 0 ? string.Empty : string.Format("{0} ({1})|{1}|", sOutlookFiles, string.Join(";", lstExt));
            return sFilter + sAllFiles + " (*.*)|*.*";
        }

        /// <summary>
        /// A new item: a note cannot have an attachment; where the version has no /c (Outlook 2000), only /a makes
        /// an item, so the attachment must be given.
        /// </summary>
        public static EItemValidStatus ValidateCreateItem(OutlookCmdCreateItem cmd, string sAttach, EMessageClass eClass, EOutlookVersion? ver)
        {
            bool bAttach = NormalizeFilename(sAttach).Length > 0;
            // No version counts as /c being supported.
            bool bClass = ver == null || cmd.cmdMessageClass.IsSupported(ver.Value);
            if (bAttach && bClass && eClass == EMessageClass.Note)
                return EItemValidStatus.NoteWithAttach;
            if (!bAttach && !bClass)
                return EItemValidStatus.AttachEmpty;
            return EItemValidStatus.Valid;
        }

        public static string CreateItemCmdLine(OutlookCmdCreateItem cmd, EOutlookVersion? ver, string sAttach, EMessageClass eClass, string sRecipient)
        {
            return cmd.ToCmdLineEx(ver, NormalizeFilename(sAttach), OutlookCmd.EMessageClass2String(eClass), NormalizeText(sRecipient));
        }

        /// <summary>The command of one safe level: /safe for all, /safe:1../safe:4 for the others.</summary>
        public static OutlookCmd SafeLevelCmd(OutlookCmdSafe cmd, EOutlookCmdSafeFlag eFlag)
        {
            switch (eFlag)
            {
                case EOutlookCmdSafeFlag.no_preview: return cmd.cmdSafe1_no_preview;
                case EOutlookCmdSafeFlag.no_poll_mail: return cmd.cmdSafe2_no_poll_mail;
                case EOutlookCmdSafeFlag.no_extensions: return cmd.cmdSafe3_no_extensions;
                case EOutlookCmdSafeFlag.no_customize: return cmd.cmdSafe4_no_customize;
            }
            // Any other flag, all included, gives plain /safe.
            return cmd.cmdSafe;
        }
    }

    /// <summary>
    /// One command-line switch of the list (OutlookCommandsVM.Items): checked by the user, validated and turned into
    /// its part of OUTLOOK.EXE's command line. This class is a switch without argument; the subclasses hold one.
    /// </summary>
    internal class Item : ViewModel
    {
        private const string MODULENAME = "OutlookCommandsVMItems.Item";

        private bool m_bIsChecked;

        public OutlookCommandsVM Parent { get; private set; }
        public OutlookCmd Cmd { get; private set; }
        public string Title { get { return Lang.GetCmdTitle(Cmd.ID); } }
        /// <summary>
        /// While ForceItemVisibility is set, every item counts as supported, whatever the version.
        /// </summary>
        public bool IsSupported { get { return Parent.ForceItemVisibility || Cmd.IsSupported(Parent.OutlookVersion); } }
        public bool IsChecked
        {
            get { return m_bIsChecked; }
            set
            {
                if (m_bIsChecked != value)
                {
                    m_bIsChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
        /// <summary>
        /// A switch with no argument is always valid.
        /// </summary>
        public virtual EItemValidStatus ValidStatus { get { return EItemValidStatus.Valid; } }
        public virtual bool IsOutlookMustBeClosed { get { return ItemRules.IsOutlookMustBeClosed(Cmd); } }
        public bool IsValid { get { return ValidStatus == EItemValidStatus.Valid; } }

        // Which argument editor the view shows
        public virtual bool IsTextbox { get { return false; } }
        public virtual bool IsFilebox { get { return false; } }
        public virtual bool IsSafe { get { return false; } }
        public virtual bool IsCreateMessage { get { return false; } }

        // Debug: the item's part of the command line
        public bool ShowCmdLine { get { return Parent.ShowItemCmdLine; } }
        public string CmdLine { get { return ToCmdLine(); } }

        protected LangEx.OutlookCommandsCtlSection Lang { get { return Parent.Lang; } }
        /// <summary>The version that the item builds for; none while every item is shown (debug), so no part is dropped.</summary>
        protected EOutlookVersion? Version { get { return Parent.ForceItemVisibility ? (EOutlookVersion?)null : Parent.OutlookVersion; } }

        public Item(OutlookCommandsVM parent, EOutlookCmd eCmd)
        {
            Parent = parent;
            // eCmd must be in OutlookCmd.MapV; the subclasses cast the result to their own command
            // type.
            Cmd = OutlookCmd.MapV[eCmd];
        }

        public virtual string ToCmdLine() { return Cmd.ToCmdLineEx(Version); }
        public virtual void Clear() { IsChecked = false; }

        /// <summary>
        /// Culture-aware and case-insensitive, matching how titles are read in the list.
        /// </summary>
        public static int SortCmpByTitle(Item a, Item b)
        {
            return string.Compare(a.Title, b.Title, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>An argument changed: a value checks the item, and what depends on the argument changes too.</summary>
        protected void OnArgumentChanged(string sName, bool bHasValue)
        {
            OnPropertyChanged(sName);
            // A value checks the item, but clearing the argument never unchecks it.
            if (bHasValue)
                IsChecked = true;
            // These getters are computed from the argument, so they are raised here for the
            // bindings.
            OnPropertyChanged("ValidStatus");
            OnPropertyChanged("IsValid");
            OnPropertyChanged("IsOutlookMustBeClosed");
            OnPropertyChanged("CmdLine");
        }

        /// <summary>Lets the user choose an existing file; returns it, or null when the dialog is cancelled.</summary>
        protected static string BrowseFile(string sFilter, string sFilename)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = sFilter;
                dlg.CheckFileExists = true;
                string s = ItemRules.NormalizeFilename(sFilename);
                // The current text seeds the dialog only when it has an extension. The directory
                // is used only if it exists.
                if (s.Length > 0 && ItemRules.GetExtension(s) != null)
                {
                    string sDir = Path.GetDirectoryName(s);
                    if (!string.IsNullOrEmpty(sDir) && Directory.Exists(sDir))
                        dlg.InitialDirectory = sDir;
                    dlg.FileName = Path.GetFileName(s);
                }
                if (dlg.ShowDialog(MainWnd.Instance) == true)
                    return dlg.FileName;
            }
            catch (Exception e)
            {
                Globals.Log.Error(MODULENAME + ".BrowseFile", e);
            }
            // A failure is logged and treated like a cancelled dialog.
            return null;
        }
    }

    /// <summary>A switch with a file: _open_file_ (the command follows the file's extension) or one file type (print_msg).</summary>
    internal class ItemFilebox : Item
    {
        private string m_sFilename = string.Empty;
        private bool m_bWithPrompt;

        public string Filename
        {
            get { return m_sFilename; }
            set
            {
                // Null is stored as empty text, so comparisons and trims never meet null.
                value = value ?? string.Empty;
                if (m_sFilename != value)
                {
                    m_sFilename = value;
                    OnArgumentChanged("Filename", ItemRules.NormalizeFilename(value).Length > 0);
                    // The prompt checkbox depends on the file's extension, so it is refreshed with
                    // the name.
                    OnPropertyChanged("IsPromptShown");
                }
            }
        }
        /// <summary>For a .prf file: /promptimportprf instead of /importprf.</summary>
        public bool WithPrompt
        {
            get { return m_bWithPrompt; }
            set
            {
                if (m_bWithPrompt != value)
                {
                    m_bWithPrompt = value;
                    // Toggling the prompt alone does not check the item.
                    OnArgumentChanged("WithPrompt", false);
                }
            }
        }
        public bool IsPromptShown
        {
            get
            {
                OutlookCmdOpenFile cmdOpenFile = Cmd as OutlookCmdOpenFile;
                // The lookup ignores the prompt flag, so the checkbox stays visible once ticked.
                return cmdOpenFile != null && ItemRules.FindFileCmd(Cmd, m_sFilename, false) == cmdOpenFile.cmdPrf;
            }
        }
        public string PromptTitle { get { return Lang.GetCmdTitle(EOutlookCmd.open_prf_with_prompt); } }
        public RelayCommand BrowseCommand { get; private set; }

        public override bool IsFilebox { get { return true; } }
        public override EItemValidStatus ValidStatus { get { return ItemRules.ValidateFile(Cmd, m_sFilename, Version); } }
        /// <summary>
        /// The file's own command decides. An unmapped or missing extension gives false.
        /// </summary>
        public override bool IsOutlookMustBeClosed { get { return ItemRules.IsOutlookMustBeClosed(ItemRules.FindFileCmd(Cmd, m_sFilename, m_bWithPrompt)); } }

        public ItemFilebox(OutlookCommandsVM parent, EOutlookCmd eCmd) : base(parent, eCmd)
        {
            BrowseCommand = new RelayCommand(Browse);
        }

        public override string ToCmdLine() { return ItemRules.FileCmdLine(Cmd, Version, m_sFilename, m_bWithPrompt); }
        public override void Clear()
        {
            Filename = string.Empty;
            WithPrompt = false;
            // Unchecking comes last so that the item ends unchecked whatever the resets above
            // raise.
            base.Clear();
        }

        private void Browse(object o)
        {
            string s = BrowseFile(ItemRules.FileFilter(Cmd, Version, Lang.FILE_FILTER_OUTLOOK, Lang.FILE_FILTER_ALL), m_sFilename);
            if (s != null)
                Filename = s;
        }
    }

    /// <summary>A switch with a text: help id, folder name, share URL, profile name.</summary>
    internal class ItemTextbox : Item
    {
        private string m_sText = string.Empty;

        public string Text
        {
            get { return m_sText; }
            set
            {
                value = value ?? string.Empty;
                if (m_sText != value)
                {
                    m_sText = value;
                    OnArgumentChanged("Text", ItemRules.NormalizeText(value).Length > 0);
                }
            }
        }

        public override bool IsTextbox { get { return true; } }
        public override EItemValidStatus ValidStatus { get { return ItemRules.ValidateText(Cmd, m_sText); } }

        public ItemTextbox(OutlookCommandsVM parent, EOutlookCmd eCmd) : base(parent, eCmd) { }

        public override string ToCmdLine() { return Cmd.ToCmdLineEx(Version, ItemRules.NormalizeText(m_sText)); }
        public override void Clear()
        {
            Text = string.Empty;
            base.Clear();
        }
    }

    /// <summary>Safe mode, at one of its levels: /safe, /safe:1 .. /safe:4.</summary>
    internal class ItemSafe : Item
    {
        internal class SafeLevel
        {
            public EOutlookCmdSafeFlag Flag { get; private set; }
            public string Title { get; private set; }
            public SafeLevel(EOutlookCmdSafeFlag eFlag, string sTitle) { Flag = eFlag; Title = sTitle; }
        }

        private EOutlookCmdSafeFlag m_eSafeFlag = EOutlookCmdSafeFlag.all;

        /// <summary>
        /// Valid only because this item is built from _safe_; the cast throws for any other
        /// command.
        /// </summary>
        private OutlookCmdSafe SafeCmd { get { return (OutlookCmdSafe)Cmd; } }
        /// <summary>The levels that the version supports.</summary>
        public List<SafeLevel> Levels
        {
            get
            {
                // Rebuilt on each read, so it follows changes of the version and of
                // ForceItemVisibility. Even "all" is left out when the version lacks it.
                List<SafeLevel> lst = new List<SafeLevel>();
                EOutlookVersion? ver = Version;
                foreach (EOutlookCmdSafeFlag eFlag in ItemRules.SafeLevels)
                {
                    OutlookCmd cmd = ItemRules.SafeLevelCmd(SafeCmd, eFlag);
                    if (ver == null || cmd.IsSupported(ver.Value))
                        lst.Add(new SafeLevel(eFlag, Lang.GetCmdTitle(cmd.ID)));
                }
                return lst;
            }
        }
        public EOutlookCmdSafeFlag SafeFlag
        {
            get { return m_eSafeFlag; }
            set
            {
                if (m_eSafeFlag != value)
                {
                    m_eSafeFlag = value;
                    // Picking a level checks the item.
                    OnArgumentChanged("SafeFlag", true);
                }
            }
        }

        public override bool IsSafe { get { return true; } }

        public ItemSafe(OutlookCommandsVM parent) : base(parent, EOutlookCmd._safe_) { }

        public override string ToCmdLine() { return SafeCmd.ToCmdLineEx(Version, m_eSafeFlag); }
        public override void Clear()
        {
            // Setting the flag checks the item, so base.Clear must run after it to leave the item
            // unchecked.
            SafeFlag = EOutlookCmdSafeFlag.all;
            base.Clear();
        }
    }

    /// <summary>A new item: its type (/c), an attachment (/a) and a recipient (/m), as far as the version has them.</summary>
    internal class ItemCreateMessage : Item
    {
        internal class MessageClassChoice
        {
            public EMessageClass Value { get; private set; }
            public string Title { get; private set; }
            public MessageClassChoice(EMessageClass eValue, string sTitle) { Value = eValue; Title = sTitle; }
        }

        private EMessageClass m_eMessageClass = EMessageClass.Mail;
        private string m_sAttach = string.Empty;
        private string m_sRecipient = string.Empty;

        /// <summary>
        /// Valid only because this item is built from _create_item_.
        /// </summary>
        private OutlookCmdCreateItem CreateItemCmd { get { return (OutlookCmdCreateItem)Cmd; } }

        public List<MessageClassChoice> MessageClasses
        {
            get
            {
                List<MessageClassChoice> lst = new List<MessageClassChoice>();
                // Every class is offered whatever the version; IsMessageClassSupported tells the
                // view whether /c exists.
                foreach (EMessageClass e in Enum.GetValues(typeof(EMessageClass)))
                    lst.Add(new MessageClassChoice(e, Lang.GetMessageClassTitle(e)));
                return lst;
            }
        }
        public EMessageClass MessageClass
        {
            get { return m_eMessageClass; }
            set
            {
                if (m_eMessageClass != value)
                {
                    m_eMessageClass = value;
                    // Choosing a class checks the item.
                    OnArgumentChanged("MessageClass", true);
                }
            }
        }
        public string Attach
        {
            get { return m_sAttach; }
            set
            {
                value = value ?? string.Empty;
                if (m_sAttach != value)
                {
                    m_sAttach = value;
                    OnArgumentChanged("Attach", ItemRules.NormalizeFilename(value).Length > 0);
                }
            }
        }
        public string Recipient
        {
            get { return m_sRecipient; }
            set
            {
                value = value ?? string.Empty;
                if (m_sRecipient != value)
                {
                    m_sRecipient = value;
                    OnArgumentChanged("Recipient", ItemRules.NormalizeText(value).Length > 0);
                }
            }
        }
        public RelayCommand AttachBrowseCommand { get; private set; }

        public string AttachTitle { get { return Lang.GetCmdTitle(EOutlookCmd.create_item__attach); } }
        public string MessageClassTitle { get { return Lang.GetCmdTitle(EOutlookCmd.create_item__message_class); } }
        public string RecipientTitle { get { return Lang.GetCmdTitle(EOutlookCmd.create_item__recipient); } }
        public bool IsMessageClassSupported { get { return IsPartSupported(CreateItemCmd.cmdMessageClass); } }
        public bool IsRecipientSupported { get { return IsPartSupported(CreateItemCmd.cmdRecipient); } }

        public override bool IsCreateMessage { get { return true; } }
        public override EItemValidStatus ValidStatus { get { return ItemRules.ValidateCreateItem(CreateItemCmd, m_sAttach, m_eMessageClass, Version); } }

        public ItemCreateMessage(OutlookCommandsVM parent) : base(parent, EOutlookCmd._create_item_)
        {
            AttachBrowseCommand = new RelayCommand(BrowseAttach);
        }

        public override string ToCmdLine() { return ItemRules.CreateItemCmdLine(CreateItemCmd, Version, m_sAttach, m_eMessageClass, m_sRecipient); }
        public override void Clear()
        {
            // MessageClass checks the item when it changes, so base.Clear must stay last.
            MessageClass = EMessageClass.Mail;
            Attach = string.Empty;
            Recipient = string.Empty;
            base.Clear();
        }

        private bool IsPartSupported(OutlookCmd cmd)
        {
            EOutlookVersion? ver = Version;
            // No version means that every part is shown.
            return ver == null || cmd.IsSupported(ver.Value);
        }

        private void BrowseAttach(object o)
        {
            string s = BrowseFile(ItemRules.FileFilter(CreateItemCmd.cmdAttach, Version, Lang.FILE_FILTER_OUTLOOK, Lang.FILE_FILTER_ALL), m_sAttach);
            if (s != null)
                Attach = s;
        }
    }
}
