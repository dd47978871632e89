using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using JaldaRel;
using Microsoft.Win32;

namespace JaldaRel
{
    /// <summary>
    /// Values are explicit, so reordering members keeps each number unchanged.
    /// </summary>
    public enum EMessageClass
    {
        Mail = 0,
        Appointment = 1,
        Contact = 2,
        Task = 3,
        Journal = 4,
        Note = 5,
        PostItem = 6,
        DistList = 7,
    }

    /// <summary>
    /// Members are numbered implicitly in declaration order, so inserting one shifts every later
    /// value. Names wrapped in underscores head the group of members that follows them.
    /// </summary>
    public enum EOutlookCmd
    {
        _null_,            // -null-

        _open_file_,       // -open_file_
        open_msg,          // /a          : AttachmentIStorage
        open_hol,          // /c          : MessageFile
        open_ics,          // /cal        : file
        open_oft,          // /f          : file
        open_vcf,          // /vcf        : file
        open_vcs,          // /venvelope  : file
        open_xnk,          // /xmlrules   : file
        open_otm,          // /template   : template file

        open_prf,          // /profile         : profile name
        open_prf_with_prompt,   // /profile <name> /nopf
        open_eml,          // N/A         : file, because /eml does not work on Outlook 2003

        _create_item_,     // /cm          : message class
        create_item__attach,        // /a       : attachment
        create_item__message_class, // /c       : IPM.*
        create_item__recipient,     // /m       : mailto: url

        manage_profiles,    // /profiles
        create_profile,     // /CreateProfile   : new profile name
        profiles,           // /profiles
        profile,            // /profile     : profile name
        restore,            // /restore
        _safe_,             //
        safe,               // /safe        : 1..4
        safe1_no_preview,       // /safe 1  : disable preview pane (no customized extension configurations)
        safe2_no_poll_mail,     // /safe 2  : disable send and receive (no customized extension configurations)
        safe3_no_extensions,    // /safe 3  : disable extensions
        safe4_no_customize,     // /safe 4  : disable personalized configurations

        clean_autocomplete_cache,  // /cleanautocompletecache
        clean_categories,          // /cleancategories
        clean_client_rules,        // /cleanclientrules
        clean_conv_on_going_actions,// /cleanconvongoingactions
        clean_dmrecords,           // /cleandmrecords
        clean_finders,             // /cleanfinders
        clean_freebusy,            // /cleanfreebusy
        clean_from_addresses,      // /cleanfromaddresses
        clean_ips,                 // /cleanips
        clean_mailtip_cache,       // /cleanmailtipcache
        clean_profile,             // /cleanprofile
        clean_reminders,           // /cleanreminders
        clean_roamed_prefs,        // /cleanroamedprefs
        clean_rules,               // /cleanrules
        clean_server_rules,        // /cleanserverrules
        clean_sharing,             // /cleansharing
        clean_sniff,               // /cleansniff
        clean_subscriptions,       // /cleansubscriptions
        clean_weather,             // /cleanweather (v15.0)
        clean_views,               // /cleanviews (v15.0.4675.1000)
        remigrate_categories,      // /remigratecategories (v15.0)
        reset_folder_names,        // /resetfoldernames
        reset_folders,             // /resetfolders
        reset_form_regions,        // /resetformregions
        reset_navpane,             // /resetnavpane
        reset_quick_steps,         // /resetquicksteps (v15.0)
        reset_search_criteria,     // /resetsearchcriteria
        reset_shared_folders,      // /resetsharedfolders (v15.0)
        reset_todobar,             // /resettodobar

        check_mail_client,  // /checkclient
        explorer,           // /explorer
        finder,             // /finder
        first_run,          // /firstrun
        folder,             // /folder      : folder
        import_nk2,         // /importNK2
        show_help,          // /help [|keywords]
        print_msg,          // /print       : msg file
        recycle,            // /recycle     : [friendly name]
        rpc_diag,           // /rpcdiag
        run_unit_tests,     // /RunUnitTests
        select_folder,      // /select      : folder
        share,              // /s           : SHARE: URL || webcal:// URL || stssync:// URL
        sniff,              // /sniff       : SNIFF: USER [<option list>]
    }

    /// <summary>
    /// Values are explicit, so declaration order carries no meaning. Boolean is 9 even though it is
    /// listed before ProfileName = 4.
    /// </summary>
    public enum EOutlookCmdArg
    {
        None = 0,

        /// <summary>
        /// File is 256 and every specific file kind lies above it, while non-file kinds stay below
        /// 256. A test of value &gt;= 256 therefore picks out any file argument, e.g. FileEml 268.
        /// </summary>
        File = 256,
        FileHol = 258,      // .hol            : open_hol
        FileIcs = 259,      // .ics            : open_ics
        FileMsg = 260,      // .msg            : open_msg
        FileOft = 261,      // .oft            : open_oft
        FileOtm = 263,      // .otm            : open_otm
        FilePrf = 264,      // .prf            : open_prf
        FileVcf = 265,      // .vcf            : open_vcf
        FileVcs = 266,      // .vcs            : open_vcs
        FileXnk = 267,      // .xnk            : open_xnk
        FileEml = 268,      // .eml            : open_eml

        FolderName = 1,     // folder name: Personal Folder, Inbox, Contacts, ...
        HelpId = 2,
        MessageClass = 3,   // /cm  : IPM.*
        Boolean = 9,
        ProfileName = 4,    //
        ProfileNameNew = 5, // CreateProfile
        Recipient = 6,      // /c   : SMTP, Skype, GTalk, MSN, Yahoo
        ShareUrl = 7,       // /s   : SHARE: URL || webcal:// URL || stssync:// URL
        SafeFlag = 8,
    }

    public enum EOutlookCmdFlags
    {
        None = 0,
        OutlookMustBeClosed = 1,
    }

    /// <summary>
    /// Each named value is a distinct bit, so options combine. For example, no_preview |
    /// no_extensions = 5.
    /// </summary>
    [Flags]
    internal enum EOutlookCmdSafeFlag
    {
        /// <summary>
        /// -1 has every bit set, so all contains each flag, including any added later. For example,
        /// (all &amp; no_customize) == no_customize.
        /// </summary>
        all = -1,
        none = 0,
        no_preview = 1,
        no_poll_mail = 2,
        no_extensions = 4,
        no_customize = 8,
    }

    /// <summary>
    /// Values jump from 12 to 14. Ordering comparisons still hold, but adding 1 does not always
    /// give the next member.
    /// </summary>
    public enum EOutlookVersion
    {
        n2000 = 9,
        n2002 = 10,

        n2003 = 11,
        n2007 = 12,
        n2010 = 14,
        n2013 = 15,
        n2016 = 16,
    }

    /// <summary>
    /// Only feed is explicit; stssync is 1 and web is 2 by position.
    /// </summary>
    public enum EShareProtocol
    {
        feed=0,
        stssync,        // caladdress value MUST be considered as a Sharing and Discovery Services calendar
        web,
    }
}
