using JaldaRel;
using JaldaRel.IO;

namespace LangEx
{
    /// <summary>
    /// The program's texts: the language file's globals through the indexer, and one typed section
    /// for each window, read from the language file's form section of the same name.
    /// </summary>
    internal class LangTexts : Lang
    {
        public LangTexts(Log log) : base(log)
        {
            Globals = new GlobalsSection(this);
            Layer1 = new Layer1Section(this);
            Layer2 = new Layer2Section(this);
            Layer3 = new Layer3Section(this);
            MainWnd = new MainWndSection(this);
            OutlookCommandsCtl = new OutlookCommandsCtlSection(this);
            RebuildIndexHelp = new RebuildIndexHelpSection(this);
            UnifiedInboxCtl = new UnifiedInboxCtlSection(this);
        }

        public GlobalsSection Globals { get; private set; }
        public Layer1Section Layer1 { get; private set; }
        public Layer2Section Layer2 { get; private set; }
        public Layer3Section Layer3 { get; private set; }
        public MainWndSection MainWnd { get; private set; }
        public OutlookCommandsCtlSection OutlookCommandsCtl { get; private set; }
        public RebuildIndexHelpSection RebuildIndexHelp { get; private set; }
        public UnifiedInboxCtlSection UnifiedInboxCtl { get; private set; }
    }

    /// <summary>One form section of the language file.</summary>
    internal abstract class LangSection
    {
        readonly Lang m_lang;
        readonly string m_sSection;

        protected LangSection(Lang lang, string sSection)
        {
            m_lang = lang;
            m_sSection = sSection;
        }

        protected string Text(string sLID, params object[] args)
        {
            return m_lang.GetFormText(m_sSection, sLID, args);
        }
    }

    internal class GlobalsSection : LangSection
    {
        public GlobalsSection(Lang lang) : base(lang, "Globals") { }

        public string APP_TITLE { get { return Text("APP_TITLE"); } }
        public string CONTACT_US_URL { get { return Text("CONTACT_US_URL"); } }
        public string DK { get { return Text("DK"); } }
        public string DK_DESC { get { return Text("DK_DESC"); } }
        public string DK_DESCFULL { get { return Text("DK_DESCFULL"); } }
        public string DK_FEATURES { get { return Text("DK_FEATURES"); } }
        public string DK_FREE_VER { get { return Text("DK_FREE_VER"); } }
        public string DK_HEADER { get { return Text("DK_HEADER"); } }
        public string DK_OL_REQUIR { get { return Text("DK_OL_REQUIR"); } }
        public string DK_OS_REQUIR { get { return Text("DK_OS_REQUIR"); } }
        public string DR { get { return Text("DR"); } }
        public string DR_DESC { get { return Text("DR_DESC"); } }
        public string DR_DESCFULL { get { return Text("DR_DESCFULL"); } }
        public string DR_FEATURES { get { return Text("DR_FEATURES"); } }
        public string DR_FREE_VER { get { return Text("DR_FREE_VER"); } }
        public string DR_HEADER { get { return Text("DR_HEADER"); } }
        public string DR_OL_REQUIR { get { return Text("DR_OL_REQUIR"); } }
        public string DR_OS_REQUIR { get { return Text("DR_OS_REQUIR"); } }
        public string MERGIX { get { return Text("MERGIX"); } }
        public string MERGIX_DESC { get { return Text("MERGIX_DESC"); } }
        public string MERGIX_DESCFULL { get { return Text("MERGIX_DESCFULL"); } }
        public string MERGIX_FEATURES { get { return Text("MERGIX_FEATURES"); } }
        public string MERGIX_FREE_VER { get { return Text("MERGIX_FREE_VER"); } }
        public string MERGIX_HEADER { get { return Text("MERGIX_HEADER"); } }
        public string MERGIX_OL_REQUIR { get { return Text("MERGIX_OL_REQUIR"); } }
        public string MERGIX_OS_REQUIR { get { return Text("MERGIX_OS_REQUIR"); } }
        public string OST2 { get { return Text("OST2"); } }
        public string OST2_DESC { get { return Text("OST2_DESC"); } }
        public string OST2_DESCFULL { get { return Text("OST2_DESCFULL"); } }
        public string OST2_FEATURES { get { return Text("OST2_FEATURES"); } }
        public string OST2_FREE_VER { get { return Text("OST2_FREE_VER"); } }
        public string OST2_HEADER { get { return Text("OST2_HEADER"); } }
        public string OST2_OL_REQUIR { get { return Text("OST2_OL_REQUIR"); } }
        public string OST2_OS_REQUIR { get { return Text("OST2_OS_REQUIR"); } }
        public string OSTPSTVIEWER { get { return Text("OSTPSTVIEWER"); } }
        public string OSTPSTVIEWER_DESC { get { return Text("OSTPSTVIEWER_DESC"); } }
        public string OSTPSTVIEWER_DESCFULL { get { return Text("OSTPSTVIEWER_DESCFULL"); } }
        public string OSTPSTVIEWER_FEATURES { get { return Text("OSTPSTVIEWER_FEATURES"); } }
        public string OSTPSTVIEWER_FREE_VER { get { return Text("OSTPSTVIEWER_FREE_VER"); } }
        public string OSTPSTVIEWER_HEADER { get { return Text("OSTPSTVIEWER_HEADER"); } }
        public string OSTPSTVIEWER_OL_REQUIR { get { return Text("OSTPSTVIEWER_OL_REQUIR"); } }
        public string OSTPSTVIEWER_OS_REQUIR { get { return Text("OSTPSTVIEWER_OS_REQUIR"); } }
        public string PSTMERGER { get { return Text("PSTMERGER"); } }
        public string PSTMERGER_DESC { get { return Text("PSTMERGER_DESC"); } }
        public string PSTMERGER_DESCFULL { get { return Text("PSTMERGER_DESCFULL"); } }
        public string PSTMERGER_FEATURES { get { return Text("PSTMERGER_FEATURES"); } }
        public string PSTMERGER_FREE_VER { get { return Text("PSTMERGER_FREE_VER"); } }
        public string PSTMERGER_HEADER { get { return Text("PSTMERGER_HEADER"); } }
        public string PSTMERGER_OL_REQUIR { get { return Text("PSTMERGER_OL_REQUIR"); } }
        public string PSTMERGER_OS_REQUIR { get { return Text("PSTMERGER_OS_REQUIR"); } }
        public string PSTMOVER { get { return Text("PSTMOVER"); } }
        public string PSTMOVER_DESC { get { return Text("PSTMOVER_DESC"); } }
        public string PSTMOVER_DESCFULL { get { return Text("PSTMOVER_DESCFULL"); } }
        public string PSTMOVER_FEATURES { get { return Text("PSTMOVER_FEATURES"); } }
        public string PSTMOVER_FREE_VER { get { return Text("PSTMOVER_FREE_VER"); } }
        public string PSTMOVER_HEADER { get { return Text("PSTMOVER_HEADER"); } }
        public string PSTMOVER_OL_REQUIR { get { return Text("PSTMOVER_OL_REQUIR"); } }
        public string PSTMOVER_OS_REQUIR { get { return Text("PSTMOVER_OS_REQUIR"); } }
        public string PSTSPLITTER { get { return Text("PSTSPLITTER"); } }
        public string PSTSPLITTER_DESC { get { return Text("PSTSPLITTER_DESC"); } }
        public string PSTSPLITTER_DESCFULL { get { return Text("PSTSPLITTER_DESCFULL"); } }
        public string PSTSPLITTER_FEATURES { get { return Text("PSTSPLITTER_FEATURES"); } }
        public string PSTSPLITTER_FREE_VER { get { return Text("PSTSPLITTER_FREE_VER"); } }
        public string PSTSPLITTER_HEADER { get { return Text("PSTSPLITTER_HEADER"); } }
        public string PSTSPLITTER_OL_REQUIR { get { return Text("PSTSPLITTER_OL_REQUIR"); } }
        public string PSTSPLITTER_OS_REQUIR { get { return Text("PSTSPLITTER_OS_REQUIR"); } }
        public string SAFEPSTBACKUP { get { return Text("SAFEPSTBACKUP"); } }
        public string SAFEPSTBACKUP_DESC { get { return Text("SAFEPSTBACKUP_DESC"); } }
        public string SAFEPSTBACKUP_DESCFULL { get { return Text("SAFEPSTBACKUP_DESCFULL"); } }
        public string SAFEPSTBACKUP_FEATURES { get { return Text("SAFEPSTBACKUP_FEATURES"); } }
        public string SAFEPSTBACKUP_FREE_VER { get { return Text("SAFEPSTBACKUP_FREE_VER"); } }
        public string SAFEPSTBACKUP_HEADER { get { return Text("SAFEPSTBACKUP_HEADER"); } }
        public string SAFEPSTBACKUP_OL_REQUIR { get { return Text("SAFEPSTBACKUP_OL_REQUIR"); } }
        public string SAFEPSTBACKUP_OS_REQUIR { get { return Text("SAFEPSTBACKUP_OS_REQUIR"); } }
        public string SENDLATER { get { return Text("SENDLATER"); } }
        public string SENDLATER_DESC { get { return Text("SENDLATER_DESC"); } }
        public string SENDLATER_DESCFULL { get { return Text("SENDLATER_DESCFULL"); } }
        public string SENDLATER_FEATURES { get { return Text("SENDLATER_FEATURES"); } }
        public string SENDLATER_FREE_VER { get { return Text("SENDLATER_FREE_VER"); } }
        public string SENDLATER_HEADER { get { return Text("SENDLATER_HEADER"); } }
        public string SENDLATER_OL_REQUIR { get { return Text("SENDLATER_OL_REQUIR"); } }
        public string SENDLATER_OS_REQUIR { get { return Text("SENDLATER_OS_REQUIR"); } }
        public string SYNC2 { get { return Text("SYNC2"); } }
        public string SYNC2CLOUD { get { return Text("SYNC2CLOUD"); } }
        public string SYNC2CLOUD_DESC { get { return Text("SYNC2CLOUD_DESC"); } }
        public string SYNC2CLOUD_DESCFULL { get { return Text("SYNC2CLOUD_DESCFULL"); } }
        public string SYNC2CLOUD_FEATURES { get { return Text("SYNC2CLOUD_FEATURES"); } }
        public string SYNC2CLOUD_FREE_VER { get { return Text("SYNC2CLOUD_FREE_VER"); } }
        public string SYNC2CLOUD_HEADER { get { return Text("SYNC2CLOUD_HEADER"); } }
        public string SYNC2CLOUD_OL_REQUIR { get { return Text("SYNC2CLOUD_OL_REQUIR"); } }
        public string SYNC2CLOUD_OS_REQUIR { get { return Text("SYNC2CLOUD_OS_REQUIR"); } }
        public string SYNC2_DESC { get { return Text("SYNC2_DESC"); } }
        public string SYNC2_DESCFULL { get { return Text("SYNC2_DESCFULL"); } }
        public string SYNC2_FEATURES { get { return Text("SYNC2_FEATURES"); } }
        public string SYNC2_FREE_VER { get { return Text("SYNC2_FREE_VER"); } }
        public string SYNC2_HEADER { get { return Text("SYNC2_HEADER"); } }
        public string SYNC2_OL_REQUIR { get { return Text("SYNC2_OL_REQUIR"); } }
        public string SYNC2_OS_REQUIR { get { return Text("SYNC2_OS_REQUIR"); } }
        public string SYNCGENE { get { return Text("SYNCGENE"); } }
        public string SYNCGENE_DESC { get { return Text("SYNCGENE_DESC"); } }
        public string SYNCGENE_DESCFULL { get { return Text("SYNCGENE_DESCFULL"); } }
        public string SYNCGENE_FEATURES { get { return Text("SYNCGENE_FEATURES"); } }
        public string SYNCGENE_FREE_VER { get { return Text("SYNCGENE_FREE_VER"); } }
        public string SYNCGENE_HEADER { get { return Text("SYNCGENE_HEADER"); } }
        public string SYNCGENE_OL_REQUIR { get { return Text("SYNCGENE_OL_REQUIR"); } }
        public string SYNCGENE_OS_REQUIR { get { return Text("SYNCGENE_OS_REQUIR"); } }
        public string VCARDWIZARD { get { return Text("VCARDWIZARD"); } }
        public string VCARDWIZARD_DESC { get { return Text("VCARDWIZARD_DESC"); } }
        public string VCARDWIZARD_DESCFULL { get { return Text("VCARDWIZARD_DESCFULL"); } }
        public string VCARDWIZARD_FEATURES { get { return Text("VCARDWIZARD_FEATURES"); } }
        public string VCARDWIZARD_FREE_VER { get { return Text("VCARDWIZARD_FREE_VER"); } }
        public string VCARDWIZARD_HEADER { get { return Text("VCARDWIZARD_HEADER"); } }
        public string VCARDWIZARD_OL_REQUIR { get { return Text("VCARDWIZARD_OL_REQUIR"); } }
        public string VCARDWIZARD_OS_REQUIR { get { return Text("VCARDWIZARD_OS_REQUIR"); } }
        public string _WEBSITE_ARGS { get { return Text("_WEBSITE_ARGS"); } }
    }

    internal class Layer1Section : LangSection
    {
        public Layer1Section(Lang lang) : base(lang, "Layer1") { }

        public string ABOUT_DESC { get { return Text("ABOUT_DESC"); } }
        public string ABOUT_HEADER { get { return Text("ABOUT_HEADER"); } }
        public string ACTIVATE_DESC { get { return Text("ACTIVATE_DESC"); } }
        public string ACTIVATE_HEADER { get { return Text("ACTIVATE_HEADER"); } }
        public string ADDIN_LOAD_BEHAVIOR_LABEL { get { return Text("ADDIN_LOAD_BEHAVIOR_LABEL"); } }
        public string ADDIN_LOAD_BEHAVIOR_LINK { get { return Text("ADDIN_LOAD_BEHAVIOR_LINK"); } }
        public string BACKUP_DESC { get { return Text("BACKUP_DESC"); } }
        public string BACKUP_HEADER { get { return Text("BACKUP_HEADER"); } }
        public string BUY_BUNDLE_LABEL1 { get { return Text("BUY_BUNDLE_LABEL1"); } }
        public string BUY_BUNDLE_LABEL2 { get { return Text("BUY_BUNDLE_LABEL2"); } }
        public string BUY_BUNDLE_LINK { get { return Text("BUY_BUNDLE_LINK"); } }
        public string COM_ADDINS_LABEL { get { return Text("COM_ADDINS_LABEL"); } }
        public string COM_ADDINS_LINK { get { return Text("COM_ADDINS_LINK"); } }
        public string CONTACT_US_LABEL { get { return Text("CONTACT_US_LABEL"); } }
        public string CONTACT_US_LINK { get { return Text("CONTACT_US_LINK"); } }
        public string DATA_FILE_MANAGER_LABEL { get { return Text("DATA_FILE_MANAGER_LABEL"); } }
        public string DATA_FILE_MANAGER_LINK { get { return Text("DATA_FILE_MANAGER_LINK"); } }
        public string DEMO_SUBTITLE { get { return Text("DEMO_SUBTITLE"); } }
        public string FEEDBACK_LABEL { get { return Text("FEEDBACK_LABEL"); } }
        public string FEEDBACK_LINK { get { return Text("FEEDBACK_LINK"); } }
        public string HELP_DESC { get { return Text("HELP_DESC"); } }
        public string HELP_HEADER { get { return Text("HELP_HEADER"); } }
        public string MANAGE_FILES_DESC { get { return Text("MANAGE_FILES_DESC"); } }
        public string MANAGE_FILES_HEADER { get { return Text("MANAGE_FILES_HEADER"); } }
        public string MOVE_MIGRATE_DESC { get { return Text("MOVE_MIGRATE_DESC"); } }
        public string MOVE_MIGRATE_HEADER { get { return Text("MOVE_MIGRATE_HEADER"); } }
        public string OFFICE_OUTLOOK_DESC { get { return Text("OFFICE_OUTLOOK_DESC"); } }
        public string OFFICE_OUTLOOK_HEADER { get { return Text("OFFICE_OUTLOOK_HEADER"); } }
        public string OUTLOOK_BUILD { get { return Text("OUTLOOK_BUILD"); } }
        public string OUTLOOK_FILES_DESC { get { return Text("OUTLOOK_FILES_DESC"); } }
        public string OUTLOOK_FILES_HEADER { get { return Text("OUTLOOK_FILES_HEADER"); } }
        public string OUTLOOK_FILE_LOCATION2_LINK { get { return Text("OUTLOOK_FILE_LOCATION2_LINK"); } }
        public string OUTLOOK_FILE_LOCATION_LABEL { get { return Text("OUTLOOK_FILE_LOCATION_LABEL"); } }
        public string OUTLOOK_FILE_LOCATION_LABEL2 { get { return Text("OUTLOOK_FILE_LOCATION_LABEL2"); } }
        public string OUTLOOK_FILE_LOCATION_LINK { get { return Text("OUTLOOK_FILE_LOCATION_LINK"); } }
        public string OUTLOOK_FILE_LOCATION_NONE_LABEL { get { return Text("OUTLOOK_FILE_LOCATION_NONE_LABEL"); } }
        public string OUTLOOK_MAIL_CPL_LABEL { get { return Text("OUTLOOK_MAIL_CPL_LABEL"); } }
        public string OUTLOOK_MAIL_CPL_LINK { get { return Text("OUTLOOK_MAIL_CPL_LINK"); } }
        public string OUTLOOK_SHORTCUTS_DESC { get { return Text("OUTLOOK_SHORTCUTS_DESC"); } }
        public string OUTLOOK_SHORTCUTS_HEADER { get { return Text("OUTLOOK_SHORTCUTS_HEADER"); } }
        public string OUTLOOK_VERSION { get { return Text("OUTLOOK_VERSION"); } }
        public string OUTLOOK_VERSION_NONE { get { return Text("OUTLOOK_VERSION_NONE"); } }
        public string OUTLOOK_VERSION__C2R { get { return Text("OUTLOOK_VERSION__C2R"); } }
        public string OUTLOOK_VERSION__X64 { get { return Text("OUTLOOK_VERSION__X64"); } }
        public string OUTLOOK_VERSION__X86 { get { return Text("OUTLOOK_VERSION__X86"); } }
        public string REMOVE_DUPLICATES_DESC { get { return Text("REMOVE_DUPLICATES_DESC"); } }
        public string REMOVE_DUPLICATES_HEADER { get { return Text("REMOVE_DUPLICATES_HEADER"); } }
        public string REPORT_ZIP_LABEL { get { return Text("REPORT_ZIP_LABEL"); } }
        public string REPORT_ZIP_LINK { get { return Text("REPORT_ZIP_LINK"); } }
        public string SEARCH_ALIASES_ADDIN_LOAD_BEHAVIOR { get { return Text("SEARCH_ALIASES_ADDIN_LOAD_BEHAVIOR"); } }
        public string SEARCH_ALIASES_BRAVEBEX_DK { get { return Text("SEARCH_ALIASES_BRAVEBEX_DK"); } }
        public string SEARCH_ALIASES_BRAVEBEX_DR { get { return Text("SEARCH_ALIASES_BRAVEBEX_DR"); } }
        public string SEARCH_ALIASES_BRAVEBEX_MERGIX { get { return Text("SEARCH_ALIASES_BRAVEBEX_MERGIX"); } }
        public string SEARCH_ALIASES_BRAVEBEX_OST2 { get { return Text("SEARCH_ALIASES_BRAVEBEX_OST2"); } }
        public string SEARCH_ALIASES_BRAVEBEX_OST_PST_VIEWER { get { return Text("SEARCH_ALIASES_BRAVEBEX_OST_PST_VIEWER"); } }
        public string SEARCH_ALIASES_BRAVEBEX_PREMIUM_SUPPORT { get { return Text("SEARCH_ALIASES_BRAVEBEX_PREMIUM_SUPPORT"); } }
        public string SEARCH_ALIASES_BRAVEBEX_PST_MERGER { get { return Text("SEARCH_ALIASES_BRAVEBEX_PST_MERGER"); } }
        public string SEARCH_ALIASES_BRAVEBEX_PST_MOVER { get { return Text("SEARCH_ALIASES_BRAVEBEX_PST_MOVER"); } }
        public string SEARCH_ALIASES_BRAVEBEX_PST_SPLITTER { get { return Text("SEARCH_ALIASES_BRAVEBEX_PST_SPLITTER"); } }
        public string SEARCH_ALIASES_BRAVEBEX_SAFE_PST_BACKUP { get { return Text("SEARCH_ALIASES_BRAVEBEX_SAFE_PST_BACKUP"); } }
        public string SEARCH_ALIASES_BRAVEBEX_SEND_LATER { get { return Text("SEARCH_ALIASES_BRAVEBEX_SEND_LATER"); } }
        public string SEARCH_ALIASES_BRAVEBEX_SYNC2 { get { return Text("SEARCH_ALIASES_BRAVEBEX_SYNC2"); } }
        public string SEARCH_ALIASES_BRAVEBEX_SYNC2CLOUD { get { return Text("SEARCH_ALIASES_BRAVEBEX_SYNC2CLOUD"); } }
        public string SEARCH_ALIASES_BRAVEBEX_SYNC_GENE { get { return Text("SEARCH_ALIASES_BRAVEBEX_SYNC_GENE"); } }
        public string SEARCH_ALIASES_BRAVEBEX_VCARD_WIZARD { get { return Text("SEARCH_ALIASES_BRAVEBEX_VCARD_WIZARD"); } }
        public string SEARCH_ALIASES_COM_ADDINS { get { return Text("SEARCH_ALIASES_COM_ADDINS"); } }
        public string SEARCH_ALIASES_DATA_FILE_MANAGER { get { return Text("SEARCH_ALIASES_DATA_FILE_MANAGER"); } }
        public string SEARCH_ALIASES_DEFAULT_FILE_LOCATION { get { return Text("SEARCH_ALIASES_DEFAULT_FILE_LOCATION"); } }
        public string SEARCH_ALIASES_DEFAULT_FILE_LOCATION_OST { get { return Text("SEARCH_ALIASES_DEFAULT_FILE_LOCATION_OST"); } }
        public string SEARCH_ALIASES_DEFAULT_FILE_LOCATION_PST { get { return Text("SEARCH_ALIASES_DEFAULT_FILE_LOCATION_PST"); } }
        public string SEARCH_ALIASES_OUTLOOK_VISUAL_STYLE { get { return Text("SEARCH_ALIASES_OUTLOOK_VISUAL_STYLE"); } }
        public string SEARCH_ALIASES_OUTOOK_MAIL_CPL { get { return Text("SEARCH_ALIASES_OUTOOK_MAIL_CPL"); } }
        public string SEARCH_ALIASES_REBUILD_INDEX { get { return Text("SEARCH_ALIASES_REBUILD_INDEX"); } }
        public string SEARCH_ALIASES_REPAIR_OFFICE { get { return Text("SEARCH_ALIASES_REPAIR_OFFICE"); } }
        public string SEARCH_ALIASES_REPAIR_PST { get { return Text("SEARCH_ALIASES_REPAIR_PST"); } }
        public string SEARCH_ALIASES_RUN_OUTLOOK { get { return Text("SEARCH_ALIASES_RUN_OUTLOOK"); } }
        public string SEARCH_ALIASES_UNIFIED_INBOX { get { return Text("SEARCH_ALIASES_UNIFIED_INBOX"); } }
        public string SEARCH_ALIASES_UPDATE_OFFICE365 { get { return Text("SEARCH_ALIASES_UPDATE_OFFICE365"); } }
        public string SEARCH_BOX_NOTFOUND_TEXT { get { return Text("SEARCH_BOX_NOTFOUND_TEXT"); } }
        public string SEARCH_BOX_WATERMARK { get { return Text("SEARCH_BOX_WATERMARK"); } }
        public string SEARCH_BOX_WATERMARK_SWITCHES { get { return Text("SEARCH_BOX_WATERMARK_SWITCHES"); } }
        public string SUPPORT_DESC { get { return Text("SUPPORT_DESC"); } }
        public string SUPPORT_HEADER { get { return Text("SUPPORT_HEADER"); } }
        public string SYNC_DESC { get { return Text("SYNC_DESC"); } }
        public string SYNC_HEADER { get { return Text("SYNC_HEADER"); } }
        public string TITLE { get { return Text("TITLE"); } }
        public string UNIFIED_INBOX_DESC { get { return Text("UNIFIED_INBOX_DESC"); } }
        public string UNIFIED_INBOX_HEADER { get { return Text("UNIFIED_INBOX_HEADER"); } }
        public string WINDOWS_BUILD { get { return Text("WINDOWS_BUILD"); } }
        public string WINDOWS_VERSION { get { return Text("WINDOWS_VERSION"); } }
    }

    internal class Layer2Section : LangSection
    {
        public Layer2Section(Lang lang) : base(lang, "Layer2") { }

        public string ADDIN_LOAD_BEHAVIOR_DESC { get { return Text("ADDIN_LOAD_BEHAVIOR_DESC"); } }
        public string ADDIN_LOAD_BEHAVIOR_HEADER { get { return Text("ADDIN_LOAD_BEHAVIOR_HEADER"); } }
        public string BACK { get { return Text("BACK"); } }
        public string COM_ADDINS_DESC { get { return Text("COM_ADDINS_DESC"); } }
        public string COM_ADDINS_HEADER { get { return Text("COM_ADDINS_HEADER"); } }
        public string DATA_FILE_MANAGER_DESC { get { return Text("DATA_FILE_MANAGER_DESC"); } }
        public string DATA_FILE_MANAGER_HEADER { get { return Text("DATA_FILE_MANAGER_HEADER"); } }
        public string OUTLOOK_FILE_LOCATION_DESC { get { return Text("OUTLOOK_FILE_LOCATION_DESC"); } }
        public string OUTLOOK_FILE_LOCATION_HEADER { get { return Text("OUTLOOK_FILE_LOCATION_HEADER"); } }
        public string OUTLOOK_FILE_LOCATION_OST_DESC { get { return Text("OUTLOOK_FILE_LOCATION_OST_DESC"); } }
        public string OUTLOOK_FILE_LOCATION_OST_HEADER { get { return Text("OUTLOOK_FILE_LOCATION_OST_HEADER"); } }
        public string OUTLOOK_FILE_LOCATION_PST_DESC { get { return Text("OUTLOOK_FILE_LOCATION_PST_DESC"); } }
        public string OUTLOOK_FILE_LOCATION_PST_HEADER { get { return Text("OUTLOOK_FILE_LOCATION_PST_HEADER"); } }
        public string OUTLOOK_MAIL_CPL_DESC { get { return Text("OUTLOOK_MAIL_CPL_DESC"); } }
        public string OUTLOOK_MAIL_CPL_HEADER { get { return Text("OUTLOOK_MAIL_CPL_HEADER"); } }
        public string OUTLOOK_VISUAL_STYLE_DESC { get { return Text("OUTLOOK_VISUAL_STYLE_DESC"); } }
        public string OUTLOOK_VISUAL_STYLE_DESC_OFF { get { return Text("OUTLOOK_VISUAL_STYLE_DESC_OFF"); } }
        public string OUTLOOK_VISUAL_STYLE_HEADER { get { return Text("OUTLOOK_VISUAL_STYLE_HEADER"); } }
        public string REBUILD_INDEX_DESC { get { return Text("REBUILD_INDEX_DESC"); } }
        public string REBUILD_INDEX_HEADER { get { return Text("REBUILD_INDEX_HEADER"); } }
        public string REPAIR_OFFICE_DESC { get { return Text("REPAIR_OFFICE_DESC"); } }
        public string REPAIR_OFFICE_HEADER { get { return Text("REPAIR_OFFICE_HEADER"); } }
        public string REPAIR_PST_DESC { get { return Text("REPAIR_PST_DESC"); } }
        public string REPAIR_PST_HEADER { get { return Text("REPAIR_PST_HEADER"); } }
        public string RUN_OUTLOOK_DESC { get { return Text("RUN_OUTLOOK_DESC"); } }
        public string RUN_OUTLOOK_HEADER { get { return Text("RUN_OUTLOOK_HEADER"); } }
        public string UNIFIED_INBOX_DESC { get { return Text("UNIFIED_INBOX_DESC"); } }
        public string UNIFIED_INBOX_HEADER { get { return Text("UNIFIED_INBOX_HEADER"); } }
        public string UPDATE_OFFICE_DESC { get { return Text("UPDATE_OFFICE_DESC"); } }
        public string UPDATE_OFFICE_HEADER { get { return Text("UPDATE_OFFICE_HEADER"); } }
    }

    internal class Layer3Section : LangSection
    {
        public Layer3Section(Lang lang) : base(lang, "Layer3") { }

        public string BACK { get { return Text("BACK"); } }
        public string MSG_CLOSE_OUTLOOK { get { return Text("MSG_CLOSE_OUTLOOK"); } }
        public string MSG_OUTLOOK_NOT_CLOSED { get { return Text("MSG_OUTLOOK_NOT_CLOSED"); } }
        public string MSG_OUTLOOK_NOT_FOUND { get { return Text("MSG_OUTLOOK_NOT_FOUND"); } }
        public string MSG_SAVE_CHANGES { get { return Text("MSG_SAVE_CHANGES"); } }
        public string RUN { get { return Text("RUN"); } }
        public string TITLE_OUTLOOK_COMMAND_LINE { get { return Text("TITLE_OUTLOOK_COMMAND_LINE"); } }
        public string TITLE_UNIFIED_INBOX { get { return Text("TITLE_UNIFIED_INBOX"); } }
    }

    internal class MainWndSection : LangSection
    {
        public MainWndSection(Lang lang) : base(lang, "MainWnd") { }

        public string TITLE { get { return Text("TITLE"); } }
        public string TITLE__ADMIN_MODE { get { return Text("TITLE__ADMIN_MODE"); } }
        public string TITLE__DEMO_MODE { get { return Text("TITLE__DEMO_MODE"); } }
    }

    internal class OutlookCommandsCtlSection : LangSection
    {
        public OutlookCommandsCtlSection(Lang lang) : base(lang, "OutlookCommandsCtl") { }

        public string GetCmdAliases(EOutlookCmd eCmd) { return Text("CMD_ALIASES_" + eCmd.ToString()); }
        public string GetCmdTitle(EOutlookCmd eCmd) { return Text("CMD_TITLE_" + eCmd.ToString()); }
        public string GetMessageClassTitle(EMessageClass eClass) { return Text("MESSAGE_CLASS_" + eClass.ToString()); }
        public string FILE_FILTER_ALL { get { return Text("FILE_FILTER_ALL"); } }
        public string FILE_FILTER_OUTLOOK { get { return Text("FILE_FILTER_OUTLOOK"); } }
        public string MSG_CREATE_ITEM__ATTACH2NOTE { get { return Text("MSG_CREATE_ITEM__ATTACH2NOTE"); } }
        public string MSG_CREATE_ITEM__ATTACH_EMPTY { get { return Text("MSG_CREATE_ITEM__ATTACH_EMPTY"); } }
        public string MSG_FILENAME_EMPTY { get { return Text("MSG_FILENAME_EMPTY"); } }
        public string MSG_INVALID_VALUE { get { return Text("MSG_INVALID_VALUE"); } }
        public string MSG_SHAREURL_EMPTY { get { return Text("MSG_SHAREURL_EMPTY"); } }
        public string MSG_SHAREURL_INVALID_PROTOCOL { get { return Text("MSG_SHAREURL_INVALID_PROTOCOL"); } }
        public string MSG_SHAREURL_NO_VALUE { get { return Text("MSG_SHAREURL_NO_VALUE"); } }
        public string MSG_TEXT_EMPTY { get { return Text("MSG_TEXT_EMPTY"); } }
        public string MSG_UNSUPPORTED_INPUT_FILE { get { return Text("MSG_UNSUPPORTED_INPUT_FILE"); } }
        public string MSG_UNSUPPORTED_INPUT_FILE_EXT(string sExt) { return Text("MSG_UNSUPPORTED_INPUT_FILE_EXT", sExt); }
    }

    internal class RebuildIndexHelpSection : LangSection
    {
        public RebuildIndexHelpSection(Lang lang) : base(lang, "RebuildIndexHelp") { }

        public string FINISH { get { return Text("FINISH"); } }
        public string NEXT { get { return Text("NEXT"); } }
        public string TITLE { get { return Text("TITLE"); } }
        public string BACK { get { return Text("BACK"); } }
        public string SKIP { get { return Text("SKIP"); } }
        public string INDEXING_OPTIONS { get { return Text("INDEXING_OPTIONS"); } }
        public string STEP1 { get { return Text("STEP1"); } }
        public string STEP2 { get { return Text("STEP2"); } }
        public string STEP3 { get { return Text("STEP3"); } }
        public string STEP4 { get { return Text("STEP4"); } }
    }

    internal class UnifiedInboxCtlSection : LangSection
    {
        public UnifiedInboxCtlSection(Lang lang) : base(lang, "UnifiedInboxCtl") { }

        public string AUTO_RUN { get { return Text("AUTO_RUN"); } }
        public string CUSTOM_FOLDERS { get { return Text("CUSTOM_FOLDERS"); } }
        public string INBOX_FOLDERS { get { return Text("INBOX_FOLDERS"); } }
        public string IS_READ_ANY { get { return Text("IS_READ_ANY"); } }
        public string IS_READ_FALSE { get { return Text("IS_READ_FALSE"); } }
        public string IS_READ_TRUE { get { return Text("IS_READ_TRUE"); } }
        public string MSG_FOLDERS_EMPTY { get { return Text("MSG_FOLDERS_EMPTY"); } }
        public string NO_PROFILE { get { return Text("NO_PROFILE"); } }
        public string PROFILE { get { return Text("PROFILE"); } }
        public string RECEIVED { get { return Text("RECEIVED"); } }
        public string RECEIVED_LAST_2_WEEKS { get { return Text("RECEIVED_LAST_2_WEEKS"); } }
        public string RECEIVED_LAST_3_MONTHS { get { return Text("RECEIVED_LAST_3_MONTHS"); } }
        public string RECEIVED_LAST_6_MONTHS { get { return Text("RECEIVED_LAST_6_MONTHS"); } }
        public string RECEIVED_LAST_MONTH { get { return Text("RECEIVED_LAST_MONTH"); } }
        public string RECEIVED_LAST_WEEK { get { return Text("RECEIVED_LAST_WEEK"); } }
        public string RECEIVED_LAST_YEAR { get { return Text("RECEIVED_LAST_YEAR"); } }
        public string SELECTION { get { return Text("SELECTION"); } }
        public string SELECTION_CUSTOM { get { return Text("SELECTION_CUSTOM"); } }
        public string SELECTION_INBOXES { get { return Text("SELECTION_INBOXES"); } }
    }
}
