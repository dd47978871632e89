/*
 * Builds a static catalog of Outlook command-line switches and turns them into command-line text.
 * List_get fills one flat table, in a fixed order, of every command with its version range,
 * argument kind, flags and conflicting commands. Map, ListV and MapV are built from that table on
 * first access and then cached in static fields. ListV merges the file-open, item-create and
 * safe-mode commands into one container entry each, and MapV points each merged command at its
 * container. ToCmdLineEx checks a version against a command's range, then appends the switch and
 * one optional argument, quoting the argument when needed.
 */
using System;
using System.Collections.Generic;

namespace JaldaRel
{
	/// <summary>
	/// One catalog entry; subclasses can override IsContainer, IsSupported and ToCmdLineEx, and
	/// ToCmdLine goes through the virtual ToCmdLineEx.
	/// </summary>
	internal class OutlookCmd
	{
		/// <summary>
		/// Cache for Map: ID to entry from the flat list, filled by Map_get.
		/// </summary>
		static Dictionary<EOutlookCmd, OutlookCmd> g_map;
		/// <summary>
		/// Cache for MapV: ID to entry from the grouped list, where a merged command's ID maps to
		/// its container rather than to itself.
		/// </summary>
		static Dictionary<EOutlookCmd, OutlookCmd> g_mapV;
		/// <summary>
		/// Cache for ListV: the flat list with grouped commands replaced by one container per
		/// group.
		/// </summary>
		static List<OutlookCmd> g_lstV;
		/// <summary>
		/// Cache for List: the flat table built once by List_get; both other collections are
		/// derived from it.
		/// </summary>
		static List<OutlookCmd> g_lst;

		public static IReadOnlyList<OutlookCmd> List { get { return List_get(); } }
		public static IReadOnlyList<OutlookCmd> ListV { get { return ListV_get(); } }

		public static IReadOnlyDictionary<EOutlookCmd, OutlookCmd> Map { get { return Map_get(); } }
		public static IReadOnlyDictionary<EOutlookCmd, OutlookCmd> MapV { get { return MapV_get(); } }

		/// <summary>
		/// Key used in Map and MapV and the input to EOutlookCmdToString for the switch text.
		/// </summary>
		public EOutlookCmd ID { get; private set; }
		public EOutlookCmdFlags Flags { get; private set; }
		public EOutlookVersion MinVersion { get; private set; }
		/// <summary>
		/// Null means no upper version bound.
		/// </summary>
		public EOutlookVersion? MaxVersion { get; private set; }

		/// <summary>
		/// MapV_get casts to OutlookCmdContainer whenever this returns true, so only container
		/// subclasses may return true.
		/// </summary>
		public virtual bool IsContainer { get { return false; } }

		/// <summary>
		/// Both bounds are inclusive and are compared in the enum's numeric order; with MinVersion
		/// n2003 and MaxVersion n2007, both n2003 and n2007 pass, and a null MaxVersion removes the
		/// upper check.
		/// </summary>
		public virtual bool IsSupported(EOutlookVersion ver)
		{
		  return (ver >= this.MinVersion) && ((!this.MaxVersion.HasValue) || (ver <= this.MaxVersion.Value));
		}

		/// <summary>
		/// Decides whether ToCmdLineEx appends an argument and which extension ArgTypeAsFileExt
		/// reports.
		/// </summary>
		public EOutlookCmdArg ArgType { get; private set; }
		/// <summary>
		/// Stays null when the constructor got no other command to record, so callers must check
		/// for null; every value stored is true and only the keys matter.
		/// </summary>
		public Dictionary<EOutlookCmd, bool> IncompatibleCmds { get; private set; }

		/// <summary>
		/// Indexes the flat list by ID; because it assigns through the indexer, a repeated ID would
		/// keep the later entry instead of throwing.
		/// </summary>
		static Dictionary<EOutlookCmd, OutlookCmd> Map_get() {
			if (g_map == null) {
				g_map = new Dictionary<EOutlookCmd, OutlookCmd>();
				foreach (var i in List_get()) g_map[i.ID] = i;
			}
			return g_map;
		}
		/// <summary>
		/// Walks the grouped list: plain entries map their ID to themselves, and each container
		/// maps its own ID and every inner command's ID to the container, so looking up open_msg
		/// yields the open-file container.
		/// </summary>
		static Dictionary<EOutlookCmd, OutlookCmd> MapV_get() {
			if (g_mapV == null) {
				g_mapV = new Dictionary<EOutlookCmd, OutlookCmd>();
				foreach (var i in ListV_get()) {
					g_mapV[i.ID] = i;
					if (i.IsContainer) {
						var c = (OutlookCmdContainer)i;
						foreach (var j in c.cmds) g_mapV[j.ID] = i;
					}
				}
			}
			return g_mapV;
		}

		/// <summary>
		/// Keeps the flat list's order but emits each group once, at the position of its first
		/// member; commands outside all groups are added one by one.
		/// </summary>
		static List<OutlookCmd> ListV_get() {
			if (g_lstV == null) {
				// categories and visited are parallel lists indexed by j, and visited[j] records
				// whether group j has already been emitted.
				var categories = new List<OutlookCmdContainer>();
				var visited    = new List<bool>();

				g_lstV = new List<OutlookCmd>();

				categories.Add(new OutlookCmdOpenFile());      visited.Add(false);
				categories.Add(new OutlookCmdCreateItem());    visited.Add(false);
				categories.Add(new OutlookCmdSafe());          visited.Add(false);

				// Example: open_msg is found in the open-file group, which is added and marked;
				// open_hol is found in the same group, and the break skips it; restore is in no
				// group and is added itself.
				foreach (var i in List_get()) {
					bool found = false;
					for (int j = 0; j < categories.Count; j++) {
						// Find returning non-null counts as membership; a command is tested
						// against groups in the order they were added and stops at the first
						// match.
						if (categories[j].Find(i.ID) == null) continue;
						found = true;
						if (visited[j]) break;
						g_lstV.Add(categories[j]);
						visited[j] = true;
						break;
					}
					if (!found) g_lstV.Add(i);
				}
			}
			return g_lstV;
		}

		/// <summary>
		/// Builds the master table once; its order is the order of List and the order in which
		/// ListV places groups and plain commands.
		/// </summary>
		static List<OutlookCmd> List_get() {
			if (g_lst != null) return g_lst;
			g_lst = new List<OutlookCmd>();
			// Arguments are ID, lowest version, highest version (null for none), argument kind,
			// flags and commands that may not be combined with this one.
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_msg,                   EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.FileMsg));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_hol,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileHol));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_ics,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileIcs));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_oft,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileOft));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_vcf,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileVcf));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_vcs,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileVcs));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_xnk,                   EOutlookVersion.n2003, EOutlookVersion.n2007,     EOutlookCmdArg.FileXnk));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_otm,                   EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.FileOtm, EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_prf,                   EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.FilePrf, EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_prf_with_prompt,       EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.FilePrf, EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.open_eml,                   EOutlookVersion.n2007, default(EOutlookVersion?), EOutlookCmdArg.FileEml));
			g_lst.Add(new OutlookCmd(EOutlookCmd.create_item__attach,        EOutlookVersion.n2000, default(EOutlookVersion?), EOutlookCmdArg.File));
			g_lst.Add(new OutlookCmd(EOutlookCmd.create_item__message_class, EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.MessageClass));
			// The recipient command conflicts with every file-open command and with print_msg, and
			// the constructor stores these as its IncompatibleCmds keys.
			g_lst.Add(new OutlookCmd(EOutlookCmd.create_item__recipient,     EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.Recipient, default(EOutlookCmdFlags), new[] {
				EOutlookCmd.open_msg,
				EOutlookCmd.open_hol,
				EOutlookCmd.open_ics,
				EOutlookCmd.open_oft,
				EOutlookCmd.open_vcf,
				EOutlookCmd.open_vcs,
				EOutlookCmd.open_xnk,
				EOutlookCmd.open_otm,
				EOutlookCmd.open_prf,
				EOutlookCmd.open_prf_with_prompt,
				EOutlookCmd.open_eml,
				EOutlookCmd.print_msg
			}));
			// Shared by the four profile commands below; each includes its own ID in this array,
			// and the constructor drops that ID so no command conflicts with itself, leaving five
			// keys for each.
			var arrIncompatibleManageProfilesCmds = new[] {
				EOutlookCmd.manage_profiles,
				EOutlookCmd.open_prf,
				EOutlookCmd.open_prf_with_prompt,
				EOutlookCmd.create_profile,
				EOutlookCmd.profiles,
				EOutlookCmd.profile
			};
			g_lst.Add(new OutlookCmd(EOutlookCmd.manage_profiles,            EOutlookVersion.n2016, default(EOutlookVersion?), default(EOutlookCmdArg),    EOutlookCmdFlags.OutlookMustBeClosed, arrIncompatibleManageProfilesCmds));
			g_lst.Add(new OutlookCmd(EOutlookCmd.create_profile,             EOutlookVersion.n2016, default(EOutlookVersion?), EOutlookCmdArg.ProfileNameNew, EOutlookCmdFlags.OutlookMustBeClosed, arrIncompatibleManageProfilesCmds));
			g_lst.Add(new OutlookCmd(EOutlookCmd.profiles,                   EOutlookVersion.n2002, default(EOutlookVersion?), default(EOutlookCmdArg),    EOutlookCmdFlags.OutlookMustBeClosed, arrIncompatibleManageProfilesCmds));
			g_lst.Add(new OutlookCmd(EOutlookCmd.profile,                    EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.ProfileName, EOutlookCmdFlags.OutlookMustBeClosed, arrIncompatibleManageProfilesCmds));
			g_lst.Add(new OutlookCmd(EOutlookCmd.restore,                    EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg),    EOutlookCmdFlags.OutlookMustBeClosed));
			// Plain safe mode conflicts with the four numbered safe modes, and each numbered mode
			// below lists plain safe mode in turn.
			g_lst.Add(new OutlookCmd(EOutlookCmd.safe,                       EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed, new[] {
				EOutlookCmd.safe1_no_preview,
				EOutlookCmd.safe2_no_poll_mail,
				EOutlookCmd.safe3_no_extensions,
				EOutlookCmd.safe4_no_customize
			}));
			g_lst.Add(new OutlookCmd(EOutlookCmd.safe1_no_preview,           EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed, new[] { EOutlookCmd.safe }));
			// Min and max are both n2003, so IsSupported and ToCmdLineEx accept only that one
			// version.
			g_lst.Add(new OutlookCmd(EOutlookCmd.safe2_no_poll_mail,         EOutlookVersion.n2003, EOutlookVersion.n2003,     default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed, new[] { EOutlookCmd.safe }));
			g_lst.Add(new OutlookCmd(EOutlookCmd.safe3_no_extensions,        EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed, new[] { EOutlookCmd.safe }));
			g_lst.Add(new OutlookCmd(EOutlookCmd.safe4_no_customize,         EOutlookVersion.n2003, EOutlookVersion.n2007,     default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed, new[] { EOutlookCmd.safe }));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_autocomplete_cache,   EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_categories,           EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_client_rules,         EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_conv_on_going_actions,EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_dmrecords,            EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_finders,              EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_freebusy,             EOutlookVersion.n2000, EOutlookVersion.n2010,     default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_from_addresses,       EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_ips,                  EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_mailtip_cache,        EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_profile,              EOutlookVersion.n2003, EOutlookVersion.n2007,     default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_reminders,            EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_roamed_prefs,         EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_rules,                EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_server_rules,         EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_sharing,              EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_sniff,                EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_subscriptions,        EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_weather,              EOutlookVersion.n2013, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.clean_views,                EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.remigrate_categories,       EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_folder_names,         EOutlookVersion.n2002, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_folders,              EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_form_regions,         EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_navpane,              EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_quick_steps,          EOutlookVersion.n2010, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_search_criteria,      EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_shared_folders,       EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.reset_todobar,              EOutlookVersion.n2007, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.check_mail_client,          EOutlookVersion.n2000, default(EOutlookVersion?), default(EOutlookCmdArg), EOutlookCmdFlags.OutlookMustBeClosed));
			// No argument kind or flags are given, so the defaults None and None apply.
			g_lst.Add(new OutlookCmd(EOutlookCmd.explorer,                   EOutlookVersion.n2000, EOutlookVersion.n2007));
			g_lst.Add(new OutlookCmd(EOutlookCmd.finder,                     EOutlookVersion.n2007, default(EOutlookVersion?)));
			g_lst.Add(new OutlookCmd(EOutlookCmd.first_run,                  EOutlookVersion.n2003, EOutlookVersion.n2007, default(EOutlookCmdArg),     EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.folder,                     EOutlookVersion.n2000, EOutlookVersion.n2007));
			g_lst.Add(new OutlookCmd(EOutlookCmd.import_nk2,                 EOutlookVersion.n2010, default(EOutlookVersion?)));
			g_lst.Add(new OutlookCmd(EOutlookCmd.show_help,                  EOutlookVersion.n2003, default(EOutlookVersion?), EOutlookCmdArg.HelpId));
			g_lst.Add(new OutlookCmd(EOutlookCmd.print_msg,                  EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.FileMsg));
			g_lst.Add(new OutlookCmd(EOutlookCmd.recycle,                    EOutlookVersion.n2000, default(EOutlookVersion?)));
			g_lst.Add(new OutlookCmd(EOutlookCmd.rpc_diag,                   EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg),  EOutlookCmdFlags.OutlookMustBeClosed));
			g_lst.Add(new OutlookCmd(EOutlookCmd.run_unit_tests,             EOutlookVersion.n2013, default(EOutlookVersion?)));
			g_lst.Add(new OutlookCmd(EOutlookCmd.select_folder,              EOutlookVersion.n2002, default(EOutlookVersion?), EOutlookCmdArg.FolderName));
			g_lst.Add(new OutlookCmd(EOutlookCmd.share,                      EOutlookVersion.n2007, default(EOutlookVersion?), EOutlookCmdArg.ShareUrl));
			g_lst.Add(new OutlookCmd(EOutlookCmd.sniff,                      EOutlookVersion.n2003, default(EOutlookVersion?), default(EOutlookCmdArg),  EOutlookCmdFlags.OutlookMustBeClosed));
			return g_lst;
		}

		/// <summary>
		/// Gives the literal switch for each ID; the group IDs _open_file_ and _create_item_ return
		/// their members' switches joined into one string, and any other ID falls back to the enum
		/// member's name.
		/// </summary>
		public static string EOutlookCmdToString(EOutlookCmd e) {
			switch (e) {
				case EOutlookCmd._open_file_:                  return "/f/hol/ical/t/v/vcal/x/altvba/importprf/promptimportprf";
				case EOutlookCmd.open_msg:                     return "/f";
				case EOutlookCmd.open_hol:                     return "/hol";
				case EOutlookCmd.open_ics:                     return "/ical";
				case EOutlookCmd.open_oft:                     return "/t";
				case EOutlookCmd.open_vcf:                     return "/v";
				case EOutlookCmd.open_vcs:                     return "/vcal";
				case EOutlookCmd.open_xnk:                     return "/x";
				case EOutlookCmd.open_otm:                     return "/altvba";
				case EOutlookCmd.open_prf:                     return "/importprf";
				case EOutlookCmd.open_prf_with_prompt:         return "/promptimportprf";
				case EOutlookCmd.open_eml:                     return "/eml";
				case EOutlookCmd._create_item_:                return "/a/c/m";
				case EOutlookCmd.create_item__attach:          return "/a";
				case EOutlookCmd.create_item__message_class:   return "/c";
				case EOutlookCmd.create_item__recipient:       return "/m";
				case EOutlookCmd.manage_profiles:              return "/manageprofiles";
				case EOutlookCmd.create_profile:               return "/pim";
				case EOutlookCmd.profiles:                     return "/profiles";
				case EOutlookCmd.profile:                      return "/profile";
				case EOutlookCmd.restore:                      return "/restore";
				case EOutlookCmd.safe:                         return "/safe";
				case EOutlookCmd.safe1_no_preview:             return "/safe:1";
				case EOutlookCmd.safe2_no_poll_mail:           return "/safe:2";
				case EOutlookCmd.safe3_no_extensions:          return "/safe:3";
				case EOutlookCmd.safe4_no_customize:           return "/safe:4";
				case EOutlookCmd.clean_autocomplete_cache:     return "/cleanautocompletecache";
				case EOutlookCmd.clean_categories:             return "/cleancategories";
				case EOutlookCmd.clean_client_rules:           return "/cleanclientrules";
				case EOutlookCmd.clean_conv_on_going_actions:  return "/cleanconvongoingactions";
				case EOutlookCmd.clean_dmrecords:              return "/cleandmrecords";
				case EOutlookCmd.clean_finders:                return "/cleanfinders";
				case EOutlookCmd.clean_freebusy:               return "/cleanfreebusy";
				case EOutlookCmd.clean_from_addresses:         return "/cleanfromaddresses";
				case EOutlookCmd.clean_ips:                    return "/cleanips";
				case EOutlookCmd.clean_mailtip_cache:          return "/cleanmailtipcache";
				case EOutlookCmd.clean_profile:                return "/cleanprofile";
				case EOutlookCmd.clean_reminders:              return "/cleanreminders";
				case EOutlookCmd.clean_roamed_prefs:           return "/cleanroamedprefs";
				case EOutlookCmd.clean_rules:                  return "/cleanrules";
				case EOutlookCmd.clean_server_rules:           return "/cleanserverrules";
				case EOutlookCmd.clean_sharing:                return "/cleansharing";
				case EOutlookCmd.clean_sniff:                  return "/cleansniff";
				case EOutlookCmd.clean_subscriptions:          return "/cleansubscriptions";
				case EOutlookCmd.clean_weather:                return "/cleanweather";
				case EOutlookCmd.clean_views:                  return "/cleanviews";
				case EOutlookCmd.remigrate_categories:         return "/remigratecategories";
				case EOutlookCmd.reset_folder_names:           return "/resetfoldernames";
				case EOutlookCmd.reset_folders:                return "/resetfolders";
				case EOutlookCmd.reset_form_regions:           return "/resetformregions";
				case EOutlookCmd.reset_navpane:                return "/resetnavpane";
				case EOutlookCmd.reset_quick_steps:            return "/resetquicksteps";
				case EOutlookCmd.reset_search_criteria:        return "/resetsearchcriteria";
				case EOutlookCmd.reset_shared_folders:         return "/resetsharedfolders";
				case EOutlookCmd.reset_todobar:                return "/resettodobar";
				case EOutlookCmd.check_mail_client:            return "/checkclient";
				case EOutlookCmd.explorer:                     return "/explorer";
				case EOutlookCmd.finder:                       return "/finder";
				case EOutlookCmd.first_run:                    return "/firstrun";
				case EOutlookCmd.folder:                       return "/folder";
				case EOutlookCmd.import_nk2:                   return "/importNK2";
				case EOutlookCmd.show_help:                    return "/launchtraininghelp";
				case EOutlookCmd.print_msg:                    return "/p";
				case EOutlookCmd.recycle:                      return "/recycle";
				case EOutlookCmd.rpc_diag:                     return "/rpcdiag";
				case EOutlookCmd.run_unit_tests:               return "/rununittests";
				case EOutlookCmd.select_folder:                return "/select";
				case EOutlookCmd.share:                        return "/share";
				case EOutlookCmd.sniff:                        return "/sniff";
			}
			return e.ToString();
		}

		/// <summary>
		/// Maps an item kind to its message class string, for example Contact to IPM.Contact; any
		/// other value returns null.
		/// </summary>
		public static string EMessageClass2String(EMessageClass e) {
			switch (e) {
				case EMessageClass.Mail:       return "IPM.Note";
				case EMessageClass.Appointment:return "IPM.Appointment";
				case EMessageClass.Contact:    return "IPM.Contact";
				case EMessageClass.Task:       return "IPM.Task";
				case EMessageClass.Journal:    return "IPM.Activity";
				case EMessageClass.Note:       return "IPM.Stickynote";
				case EMessageClass.PostItem:   return "IPM.Post";
				case EMessageClass.DistList:   return "IPM.DistList";
			}
			return null;
		}

		public static string ShareProtocol2String(EShareProtocol e) {
			return e + "://";
		}

		/// <summary>
		/// Throws for any value outside the three listed protocols.
		/// </summary>
		public static string ShareProtocol2DisplayString(EShareProtocol e) {
			switch (e) {
				case EShareProtocol.feed:    return "RSS";
				case EShareProtocol.stssync: return "SharePoint";
				case EShareProtocol.web:     return "Web";
			}
			throw new Exception("Invalid EShareProtocol");
		}

		public static EShareProtocol? ParseShareProtocol(string url) {
			// Null becomes empty before Trim, and url is replaced by the trimmed text, so leading
			// spaces do not defeat the prefix checks.
			if (string.IsNullOrEmpty(url = (url ?? string.Empty).Trim())) return null;
			EShareProtocol i;
			// Tested in the order feed, stssync, web, and the first match wins.
			i = EShareProtocol.feed;    if (url.StartsWith(ShareProtocol2String(i), System.StringComparison.OrdinalIgnoreCase)) return i;
			i = EShareProtocol.stssync; if (url.StartsWith(ShareProtocol2String(i), System.StringComparison.OrdinalIgnoreCase)) return i;
			i = EShareProtocol.web;     if (url.StartsWith(ShareProtocol2String(i), System.StringComparison.OrdinalIgnoreCase)) return i;
			return null;
		}

		/// <summary>
		/// Protected, so entries come from List_get or from subclasses; the argument kind and flags
		/// default to None.
		/// </summary>
		protected OutlookCmd(EOutlookCmd id, EOutlookVersion min, EOutlookVersion? max, EOutlookCmdArg eArg = EOutlookCmdArg.None, EOutlookCmdFlags flags = EOutlookCmdFlags.None, EOutlookCmd[] arIncompatible = null) {
			this.ID         = id;
			this.Flags      = flags;
			this.MinVersion = min;
			this.MaxVersion = max;
			this.ArgType    = eArg;
			// A null array gives a count of zero, so no dictionary is created.
			for (int i = 0, cnt = (arIncompatible?.Length).GetValueOrDefault(); i < cnt; i++)
				if (id != arIncompatible[i]) {
					if (this.IncompatibleCmds == null) this.IncompatibleCmds = new Dictionary<EOutlookCmd, bool>();
					this.IncompatibleCmds[arIncompatible[i]] = true;
				}
		}

		/// <summary>
		/// Gives "restore (/restore)" for a command without an argument and "open_msg (/f
		/// &lt;FileMsg&gt;)" for one with an argument.
		/// </summary>
		public override string ToString() {
			return (this.ArgType == EOutlookCmdArg.None)
				? string.Format("{0} ({1})", this.ID.ToString(), EOutlookCmdToString(this.ID))
				: string.Format("{0} ({1} <{2}>)", this.ID.ToString(), EOutlookCmdToString(this.ID), this.ArgType.ToString());
		}

		/// <summary>
		/// Passes no version, so the range check is skipped and the switch is always produced.
		/// </summary>
		public string ToCmdLine(object arg = null) {
			return ToCmdLineEx(default(EOutlookVersion?), arg);
		}

		/// <summary>
		/// Returns null when ver is given and falls outside MinVersion..MaxVersion; a null ver
		/// skips the check, and a null MaxVersion skips only the upper bound.
		/// </summary>
		public virtual string ToCmdLineEx(EOutlookVersion? ver, params object[] args) {
			string res = null;

			if (
				((!ver.HasValue) || (ver.Value >= this.MinVersion))
				&&
				((!(ver.HasValue && this.MaxVersion.HasValue)) || (ver.Value <= this.MaxVersion.Value))
			) {
				res = EOutlookCmdToString(this.ID);

				// For commands whose argument kind is None, any args passed are ignored.
				if (this.ArgType != EOutlookCmdArg.None) {
					// Only the first element of args is used, and it is cast to string, so a
					// non-string value throws InvalidCastException; missing or null args give an
					// empty argument.
					string arg = (((args?.Length).GetValueOrDefault() == 0) ? null : (string)args[0]);
					string argStr = arg ?? string.Empty;
					// Folder names gain the "outlook:" prefix unless they already start with it in
					// any case, so "Inbox" becomes "outlook:Inbox"; an empty name stays empty.
					if (
						(this.ArgType == EOutlookCmdArg.FolderName)
						&&
						(!string.IsNullOrEmpty(arg))
						&&
						(!arg.StartsWith("outlook:", System.StringComparison.OrdinalIgnoreCase))
					) {
						arg = "outlook:" + arg;
						argStr = arg;
					}
					// Double quotes are removed instead of escaped, so the argument cannot close
					// the quotes added below.
					argStr = argStr.Replace("\"", string.Empty);
					// Empty text and text with a space, tab, CR, LF or slash is wrapped in quotes:
					// select_folder with "My Folder" gives /select "outlook:My Folder", "Inbox"
					// gives /select outlook:Inbox, and open_msg with no argument gives /f "".
					if ((argStr.Length == 0) || (argStr.IndexOfAny(" \t\r\n/".ToCharArray()) >= 0))
						res += string.Format(" \"{0}\"", argStr);
					else
						res += string.Format(" {0}", argStr);
				}
			}

			return res;
		}
		/// <summary>
		/// Gives the expected file extension for the file-specific argument kinds; other kinds,
		/// including the generic File used by create_item__attach, give null.
		/// </summary>
		public string ArgTypeAsFileExt {
			get {
				switch (this.ArgType) {
					case EOutlookCmdArg.FileHol: return ".hol";
					case EOutlookCmdArg.FileIcs: return ".ics";
					case EOutlookCmdArg.FileMsg: return ".msg";
					case EOutlookCmdArg.FileOft: return ".oft";
					case EOutlookCmdArg.FileOtm: return ".otm";
					case EOutlookCmdArg.FilePrf: return ".prf";
					case EOutlookCmdArg.FileVcf: return ".vcf";
					case EOutlookCmdArg.FileVcs: return ".vcs";
					case EOutlookCmdArg.FileXnk: return ".xnk";
					case EOutlookCmdArg.FileEml: return ".eml";
				}
				return null;
			}
		}
	};
}
