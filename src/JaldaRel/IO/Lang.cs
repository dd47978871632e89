/*
 * Loads localized texts from an INI-style language file and applies them to strings and Windows
 * Forms. Init, or InitEx, which picks the file from Options and a directory, checks the [version]
 * section and reads the main section's directives. It then fills one global text map and one map
 * per form section, each built by ReadSection with RemoveComment and UnQuoteString, and merges a
 * sibling file whose extension ends in '_' over the result. Lookups through the indexer or
 * GetFormText lower-case the ID and expand escapes and placeholders at call time with sprintf2,
 * sprintf1 or String.Format. LocalizeForm walks a form's control tree and sets text and geometry
 * from the form's section, reloading the file first if its write time changed, and can dump the
 * form back out in the same format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

/*
 * Class Lang - loads application's language file.
 *
 * Filename format:
 *    if the extension ends with char '_' then file is not listed as a language,
 *    it is merged into the file of the same name without '_'
 *
 * Configuration file format:
 *[version] - signature of sect. and lang. files
 *signature = 4Team.LangIniFile
 *lang = Русский (Russian)
 *langid - lang identifier
 *[<MainSection>] - directives for using in code file
 *format = cpp|net
 *globals = <sections separated with comma - sections for loading>
 *forms = <sections separated with comma - sections for loading>
 *dumpforms = 1|2|3
 *[<MainSection>.<GlobalsSection>] - section contain const and use it
 *<ConstID> = "%s text \n %d" - quoted by ", may contains commments after text
 *
 * Comments could be starting after ' or ;
*/

namespace JaldaRel.IO
{
	// Класс управления языком приложения
	internal class Lang
	{
		private const String MODULENAME = "Lang";

		/// <summary>
		/// Either character starts a comment line, and it ends a value when it appears outside
		/// quotes (see RemoveComment).
		/// </summary>
		private const String STR_COMMENTS = ";'";
		/// <summary>
		/// Must equal the [version] signature entry exactly, case included; Init and
		/// GetAvailableLangs reject the file otherwise.
		/// </summary>
		private const String STR_SIGNATURE = "4Team.LangIniFile";

		/// <summary>
		/// Section names are compared ignoring case and entry names are lower-cased before storing,
		/// so these match in any case.
		/// </summary>
		private const String VERSION_SECTION = "version";
		private const String VERSION_SIGNATURE = "signature";
		private const String VERSION_LANG_ID = "langid";
		private const String VERSION_LANG_NAME = "lang";

		/// <summary>
		/// Entries of the main section; globals and forms hold comma-separated section suffixes,
		/// each prefixed with the main section name and a dot.
		/// </summary>
		private const String ENTRY_GLOBALS = "globals";
		private const String ENTRY_FORMS = "forms";
        private const String ENTRY_DUMP_FORMS = "dumpforms";

		private const String ENTRY_FORMAT = "format";

		/// <summary>
		/// Keys are lower-cased IDs; values have their outer quotes removed and doubled quotes
		/// collapsed, but escapes and placeholders stay raw until lookup.
		/// </summary>
		private Dictionary<String, String> m_mapGlobals = null;						// список всех глобальных текстов
		/// <summary>
		/// Keyed by the lower-cased form section suffix, e.g. 'mainform' for [App.MainForm]; each
		/// inner map is keyed like m_mapGlobals, with form-level keys starting with a dot such as
		/// '.text'.
		/// </summary>
		private Dictionary<String, Dictionary<String, String>> m_mapmapForms = null; // список текстов для окон
		private String m_filename = null;												// имя файла
		private String m_langID = null;												// идентификатор языка
		private String m_langName = null;												// имя языка
		private String m_MainSection = null;											// имя главной секции(передается пользователем)
		/// <summary>
		/// Write time recorded after a successful load; LocalizeForm reloads when the file's
		/// current write time differs.
		/// </summary>
		private DateTime m_dtLMT;												// дата последнего изменения файла
		/// <summary>
		/// Decides how lookups with arguments are formatted: cpp uses sprintf1 (%s, %d) and net
		/// uses String.Format ({0}) after escape expansion.
		/// </summary>
		private EFormat m_eFormat = EFormat.Default;							// тип формата строки

		/// <summary>
		/// The underlying values 1, 2 and 3 match the dumpforms entry, which Init casts directly;
		/// for example dumpforms = 2 selects dumpTexts.
		/// </summary>
		public enum EDumpForm { dumpNull, dumpAll, dumpTexts, dumpNotEmptyTexts };// режим дампа открываемых форм (в папку с логами)
		private EDumpForm m_eDumpForms = EDumpForm.dumpNull;
		private char[] m_arComments = STR_COMMENTS.ToCharArray();

		/// <summary>
		/// Default is an alias with the same value as cpp, not a third format.
		/// </summary>
		private enum EFormat { cpp, net, Default = cpp };

		/// <summary>
		/// GetAvailableLangs scans both patterns and sorts the results together.
		/// </summary>
		private static readonly string[] LANG_EXTS = { ".lng", ".ini" };

		/// <summary>
		/// Static, so one log is shared by every instance and by the static helpers; each
		/// constructor call replaces it.
		/// </summary>
		static Log m_log = null;
		static private Log Log
		{
			get
			{
				// Lazily creates a fallback log next to the executing assembly when no instance
				// has supplied one.
				if (m_log == null) {
					// Если в приложении забыли установить этот объект...
					m_log = new Log(System.Reflection.Assembly.GetExecutingAssembly().Location, "Vendor", "Unknown", null, JaldaRel.IO.Log.EMode.Debug, false, JaldaRel.IO.Log.ELogHeader.None);
				}
				return m_log;
			}
		}

		// конструктор
		public Lang(Log log) { m_log = log; }

		/// <summary>
		/// When set, each text taken from the file is wrapped in '!' marks; fallbacks that return
		/// the raw ID stay unwrapped.
		/// </summary>
		public bool DebugTexts { get; set; }
		#region Encapsulating the Text (ie ! Text!)
		public String this[String sLID, params object[] args]
		{
			get
			{
				// Before a successful Init there is no map, so the ID itself is returned as the
				// text.
				if (m_mapGlobals == null) return sLID;

				try {
					// A missing ID throws KeyNotFoundException, which the catch turns into
					// returning the ID.
					String sRet = m_mapGlobals[sLID.ToLower()];

					// True only for an empty argument array (upper bound -1, lower bound 0); then
					// only escapes are expanded, so a '%' or '{' stays literal.
					if(args.GetUpperBound(0) < args.GetLowerBound(0)) {
                        sRet = sprintf2(sRet);
					}
					else if(m_eFormat == EFormat.cpp) {
                        // Placeholders are %s and %d, with %% for a literal percent; mismatched
                        // arguments give back the unformatted text (see sprintf1).
                        sRet = sprintf1(sRet, args);
					}
					else {
						Log.Assert(m_eFormat == EFormat.net, MODULENAME, "106");
                        // Escapes are expanded first so String.Format sees the final braces; a bad
                        // index or brace pattern throws and the ID is returned.
                        sRet = String.Format(sprintf2(sRet), args);
					}

					if(DebugTexts) sRet = "!" + sRet + "!";
                    return sRet;
				}
				catch(Exception e) {
					Log.Error("Lang.[]", e, sLID);
					return sLID;
				}
			}
		} // endof public String this[String sLID, params object[] args]

		// получение строки формы
		public String GetFormText(String sSection, String sLID, params object[] args)
		{
			// Works like the indexer but looks the ID up in one form section's map; the section
			// name is lower-cased to match how Init stored it.
			Dictionary<String, String> map = null;

			if (String.IsNullOrEmpty(sSection)) {
				Log.Assert(false, "Lang.GetFormText", "sSection");
				return sLID;
			}

			if (m_mapmapForms == null) {
				Log.Assert(false, "Lang.GetFormText", "m_mapmapForms");
				return sLID;
			}

			// For an unknown section TryGetValue leaves map null, which is logged rather than
			// thrown.
			m_mapmapForms.TryGetValue( sSection.ToLower(), out map );
			if (map == null) {
                Log.ErrorFormat("Lang.GetFormText", 0, "No section({0}) in lang file", sSection);
				return sLID;
			}

			try {
				// Missing IDs throw and fall to the catch, which returns the ID.
				String sRet = map[sLID.ToLower()];

				if (args.GetUpperBound(0) < args.GetLowerBound(0)) {
                    sRet = sprintf2(sRet);
				}
				else if (m_eFormat == EFormat.cpp) {
                    sRet = sprintf1(sRet, args);
				}
				else {
					Log.Assert(m_eFormat == EFormat.net, MODULENAME, "106");
                    sRet = String.Format( sprintf2(sRet), args );
				}
                if (DebugTexts) sRet = "!" + sRet + "!";
                return sRet;
			}
			catch (Exception e) {
				Log.Error("Lang.[]", e, sLID);
				return sLID;
			}
		} // endof public String GetFormText(String sSection, String sLID, params object[] args)
		#endregion
		// имя текущего файла
		public String Filename => m_filename;

		// имя текущего языка
		public String LangID => m_langID;
		public String LangName => m_langName;

		private void Done()
		{
			// Clears the loaded maps and file metadata; the string format and DebugTexts keep
			// their values.
			m_mapGlobals = null;
			m_mapmapForms = null;
			m_filename = "";
			m_langID = "";
			m_langName = "";
			m_MainSection = "";
			// MinValue doubles as the 'no time known' marker used by GetLMT and LocalizeForm.
			m_dtLMT = DateTime.MinValue;
            m_eDumpForms = EDumpForm.dumpNull;
            m_arComments = STR_COMMENTS.ToCharArray();
		}

		// Функция инициализации
		public Boolean Init(String sFilename, String sMainSection)
		{
			// New maps are built in locals and published to the fields only after every listed
			// section has been read, so an early return leaves the fields as Done cleared them.
			Boolean bRet = false;
			Dictionary<String, String> mapGlobals = null;
			Dictionary<String, Dictionary<String, String>> mapmapForms = null;

			try {
			// Clears previous state first; after any early return below the object is unloaded and
			// the indexer returns IDs.
			Done();

			// Each ReadSection call reopens and rescans the file from the start, so Init makes one
			// pass per section it needs.
			var Section = ReadSection(sFilename, VERSION_SECTION);
			if (Section == null) {
				Log.Error("Lang.Init", 0, "file \"" + sFilename + "\" has no version section");
				return false;
			}

			// ПРОВЕРКА -> есть ли такие секции в файле
			// ПРОВЕРКА -> типы форматов строк
			// ПРОВЕРКА -> существует ли запись GLOBALS=
			// ПРОВЕРКА -> все ли секции указаны
			String sSignature = Section.ContainsKey( VERSION_SIGNATURE ) ? Section[ VERSION_SIGNATURE ] : "";
			String sLangID = Section.ContainsKey( VERSION_LANG_ID ) ? Section[ VERSION_LANG_ID ] : "";
			String sLangName = Section.ContainsKey( VERSION_LANG_NAME ) ? Section[ VERSION_LANG_NAME ] : "";

			// The signature compare is case-sensitive; an empty langid or lang also rejects the
			// file.
			if( String.Compare( sSignature, STR_SIGNATURE ) != 0 || sLangID.Length == 0 || sLangName.Length == 0 ) {
				Log.Error("Lang.Init", 0, sprintf1("file \"%s\" has no(or wrong) signature or lang or langid in [version] section", sFilename));
				return false;
			}

			Section = ReadSection(sFilename, sMainSection);
			if (Section == null) {
				Log.Error("Lang.Init", 0, sprintf1("file \"%s\" has no [%s] section", sFilename, sMainSection));
				return false;
			}

			// A missing or unrecognized format is logged but not fatal and falls back to cpp;
			// 'cpp' and 'net' are matched ignoring case.
			String sFormat = (Section.ContainsKey( ENTRY_FORMAT )) ? Section[ ENTRY_FORMAT ] : "";
			if (String.IsNullOrEmpty( sFormat )) {
				Log.Error("Lang.Init", 0, sprintf1("file \"%s\" has no [%s].%s", sFilename, sMainSection, ENTRY_FORMAT));
				m_eFormat = EFormat.cpp;
			}
			else if (String.Compare(sFormat, "cpp", true) == 0)
			{
				m_eFormat = EFormat.cpp;
			}
			else if (String.Compare(sFormat, "net", true) == 0)
			{
				m_eFormat = EFormat.net;
			}
			else
			{
				Log.Error("Lang.Init", 0, sprintf1("file \"%s\" has invalid [%s].%s = %s", sFilename, sMainSection, ENTRY_FORMAT, sFormat));
				m_eFormat = EFormat.cpp;
			}

			String sGlobalsSections = ( Section.ContainsKey( ENTRY_GLOBALS ) ) ? Section[ ENTRY_GLOBALS ] : "";
			// Having no global sections is only logged; loading continues with an empty globals
			// map.
			if( sGlobalsSections.Length == 0 ) {
				Log.Error("Lang.Init", 0, "file \"" + sFilename + "\" has no (or empty) [" + sMainSection + "].texts");
			}

			String sFormsSections = ( Section.ContainsKey( ENTRY_FORMS ) ) ? Section[ ENTRY_FORMS ] : "";

			// получить режим дампа форм
            m_eDumpForms = EDumpForm.dumpNull;
			// Only 1, 2 or 3 are accepted; any other number, or text that does not parse, leaves
			// dumping off.
			string sDumpForms = ( Section.ContainsKey( ENTRY_DUMP_FORMS ) ) ? Section[ ENTRY_DUMP_FORMS ] : "";
			if( sDumpForms.Length > 0 ) {
				int nDumpForms;
				if( Int32.TryParse( sDumpForms, out nDumpForms ) && ( nDumpForms == 1 || nDumpForms == 2 || nDumpForms == 3 ) ) {
					m_eDumpForms = (EDumpForm)nDumpForms;
					Log.Warning("Lang.Init", "The forms will be dumped when they will appear" );
				}
			}

            // разобрать секции GLOBALS
            mapGlobals = new Dictionary<String, String>();
			if (sGlobalsSections.Length > 0) {
				// Example: main section App with globals = Common, Errors reads [App.Common] and
				// then [App.Errors] into the same map; ReadSection skips keys already present, so
				// the earlier section wins on a duplicate ID.
				var arrItems = sGlobalsSections.Split(",".ToCharArray());
				for( int i = arrItems.GetLowerBound(0); i <= arrItems.GetUpperBound(0); i++ ) {
					String sSectionName = arrItems[i].Trim();
					// An empty item, as produced by 'a,,b' or a trailing comma, fails the whole
					// load.
					if (sSectionName.Length == 0) {
						Log.Error("Lang.Init", 0, "file \"" + sFilename + "\" has error in [" + sMainSection + "].texts");
						return false;
					}

					// A listed section missing from the file fails the load.
					if( !ReadSection( sFilename, sMainSection + "." + sSectionName, mapGlobals ) ) {
						Log.Error("Lang.Init", 0, "Error readig section [" + sMainSection + "." + sSectionName + "] in file \"" + sFilename + "\"");
						return false;
					}
				}
			}

			// разобрать секции FORMS
			mapmapForms = new Dictionary<String, Dictionary<String, String>>();
			if (sFormsSections.Length > 0) {
				var arrItems = sFormsSections.Split(",".ToCharArray());
				for( int i = arrItems.GetLowerBound(0); i <= arrItems.GetUpperBound(0); i++ ) {
					String sSectionName = arrItems[i].Trim();
					if (sSectionName.Length == 0) {
						Log.Error("Lang.Init", 0, "file \"" + sFilename + "\" has error in [" + sMainSection + "].forms");
						return false;
					}

					// Each form gets its own map, so the same control key in different forms does
					// not collide.
					Dictionary<String, String> map = ReadSection(sFilename, sMainSection + "." + sSectionName);
					if (map == null) {
						Log.Error("Lang.Init", 0, "Error readig section [" + sMainSection + "." + sSectionName + "] in file //" + sFilename + "//");
						return false;
					}

					// Stored under the lower-cased suffix only; a form name listed twice makes Add
					// throw, and the catch turns that into a cleared, failed load.
					mapmapForms.Add(sSectionName.ToLower(), map);
				}
			}

			// Reached only after every listed section parsed successfully.
			m_mapGlobals = mapGlobals;
			m_mapmapForms = mapmapForms;
			m_filename = sFilename;
			m_langID = sLangID;
			m_langName = sLangName;
			m_MainSection = sMainSection;

			// Taken after reading so LocalizeForm can detect later edits to the file.
			m_dtLMT = GetLMT(m_filename);

			// Success is settled before the merge; a missing or unusable '_' file only means there
			// is no overlay.
			bRet = true;

			#region Try to make sText and sText_ - if both exist - merging, sText_ priority
			Lang oLangPlus = null;
			// Example: dir\ru.lng looks for dir\ru.lng_; a file whose own extension ends in '_'
			// skips this step, so an overlay never looks for an overlay of its own.
			String sExt = Path.GetExtension(sFilename);
			if( !String.IsNullOrEmpty(sExt) && sExt[sExt.Length-1] != '_' ) {
				sExt = Path.GetDirectoryName(sFilename) + "\\" + Path.GetFileNameWithoutExtension(sFilename) + sExt + '_';
				if( File.Exists(sExt) ) {
					// The overlay is loaded by a full Init, so it needs its own valid [version]
					// section and its own main section with the sections it lists.
					oLangPlus = new Lang(Log);
					if( !oLangPlus.Init( sExt, sMainSection ) )
						oLangPlus = null;

					// A different langid (case-sensitive compare) discards the overlay.
					if(oLangPlus != null && String.Compare(this.LangID, oLangPlus.LangID) != 0) {
						Log.Error("Lang.Init", 0, "LangPlus.LangID(" + oLangPlus.LangID + ") != LangID(" + this.LangID + ")");
						oLangPlus = null;
					}
				}
			}
			if( oLangPlus != null ) {
				// Overlay globals replace same-named base entries, and new ones are added.
				foreach( var kvp in oLangPlus.m_mapGlobals ) { // обход этого словаря
					if( m_mapGlobals.ContainsKey( kvp.Key ) )
						m_mapGlobals.Remove( kvp.Key );
					m_mapGlobals.Add( kvp.Key, kvp.Value );
				}

				// A form section found only in the overlay is added whole; for a form in both
				// files, overlay keys replace or extend the base form's keys one by one.
				foreach( var kvp in oLangPlus.m_mapmapForms ) { // обход этого словаря
					if( !m_mapmapForms.ContainsKey( kvp.Key ) )
						m_mapmapForms.Add( kvp.Key, kvp.Value );
					else {
						var oDict = m_mapmapForms[kvp.Key];
						foreach( var kvp2 in kvp.Value ) { // обход этого словаря
							if(oDict.ContainsKey( kvp2.Key ))
								oDict.Remove( kvp2.Key );
							oDict.Add( kvp2.Key, kvp2.Value );
						}
					}
				}
			}
			#endregion
			} catch (Exception e) {
				Log.Error("Lang.Init", e);
				Done();
			}

			return bRet;
		} // endof public Boolean Init(String sFilename, String sMainSection)

		// Инициализация на основе параметров из Options
		public Boolean InitEx( String sDir, String sMainSection, Options oOptions ) {
			// Holds the file name rejected on the previous pass so the directory search skips it.
			String sIgnoreNameExt = null; // исключить из загрузки, если файл не подошел
			String sLangID = null;
			String sLangFilename = null;

			try {
				Boolean bAgain = false;

				// An empty language ID defaults to EN, and that default is written back to the
				// options.
				sLangID = oOptions.LangID;
				if( String.IsNullOrEmpty( sLangID ) ) {
					sLangID = "EN";
					oOptions.LangID = sLangID;
					sLangFilename = "";
				}
				sLangFilename = oOptions.LangFilename;

				// Ищем какой нам нужен файл
				do {
					// At most two passes run: a retry always takes the search branch, and that
					// branch never sets bAgain.
					bAgain = false;

					// Without a configured file, the search takes the first file in path order
					// whose langid equals the wanted ID; this match is case-sensitive, unlike the
					// check on a configured file below.
					if( String.IsNullOrEmpty( sLangFilename ) ) {
						// GetAvailableLangs returns null when no file qualifies; the foreach then
						// throws, and the catch ends InitEx with false.
						var alangs = GetAvailableLangs( sDir, sIgnoreNameExt );
						foreach( var lang in alangs ) {
							if( lang.sLangID == sLangID ) {
								sLangFilename = lang.sNameExt;
								break;
							}
						}
						if( String.IsNullOrEmpty( sLangFilename ) ) {
							Log.Error("Lang.InitEx", 0, "Cant find lang file by langID = " + sLangID);
							return false;
						}
						if( !Init( sDir + "\\" + sLangFilename, sMainSection ) ) {
							sLangFilename = "";
							return false;
						}
						oOptions.LangFilename = sLangFilename;

					} else if( !Init( sDir + "\\" + sLangFilename, sMainSection ) ) {
						sIgnoreNameExt = sLangFilename;
						sLangFilename = "";
						bAgain = true;      // пользователь что-то напутал в названии файла языка
					} else if( String.Compare( LangID, sLangID, true ) != 0 ) {
						sIgnoreNameExt = sLangFilename;
						sLangFilename = "";
						Done();
						bAgain = true;      // Файл другого языка
					}
				} while( bAgain );

			} catch(Exception e) {
				Log.Error("Lang.InitEx", e);
				return false;
			}

			return true;
		} // endof public Boolean InitEx( String sDir, String sMainSection, Options oOptions )

		/// <summary>
		/// One valid language file as listed by GetAvailableLangs; sNameExt is the file name
		/// without directory, which InitEx joins back to the directory.
		/// </summary>
		public class TLang
		{
			public String sLangID;
			public String sLangName;
			public String sNameExt;

			public TLang(String sLangID_, String sLangName_, String sNameExt_) {
				sLangID = sLangID_;
				sLangName = sLangName_;
				sNameExt = sNameExt_;
			}
		}

		// Получить список всех доступных .lng файлов
		static public List<TLang> GetAvailableLangs(String sDir) {
			return GetAvailableLangs(sDir, null);
		}

		// Получить список всех доступных .lng файлов
		static public List<TLang> GetAvailableLangs(String sDir, String sIgnoreNameExt) {
			// Collects full paths for both extensions before validating any of them.
			var arrString = new List<String>();

			var alangs = new List<TLang>();

			try {
				for (int z = 0; z < LANG_EXTS.GetLength(0); z++) {
					// With a three-character extension such as '*.lng', Windows pattern matching
					// also returns names like 'ru.lng_', which the '_' check below filters out.
					var arrFileList = Directory.GetFiles(sDir, "*" + Lang.LANG_EXTS[z]);
					if ((arrFileList != null) && arrFileList.GetLength(0) != 0) {
						arrString.AddRange(arrFileList);
					}
				}

				if (arrString.Count == 0) {
					// Returns null, not an empty list, when no files exist.
					return null;
				}
				// Sorting full paths fixes the result order, so InitEx picks the alphabetically
				// first file when several share a langid.
				arrString.Sort();

				foreach (String Filename in arrString) {
					String sExt = Path.GetExtension(Filename);
					String sNameExt = Path.GetFileName(Filename);
					Dictionary<String, String> myMap = null;
					String sSignature = null;
					String sLangID = null;
					String sLangName = null;
					if ((sExt.Length > 0) && (sExt[sExt.Length-1] == '_')) {
						continue;   // Не грузим служебные файлы
					}
					if(!String.IsNullOrEmpty(sIgnoreNameExt) && String.Compare(sIgnoreNameExt, sNameExt, true) == 0)
						continue;   // Не грузим исключенный файл
					// Only the [version] section is read, so listing does not check the rest of
					// the file.
					myMap = ReadSection(Filename, Lang.VERSION_SECTION);
					if (myMap == null) {
						Log.Error("Lang.GetAvailableLangs", 0, $"file \"{Filename}\" has no version section");
						continue;
					}

					if(myMap.ContainsKey( VERSION_SIGNATURE )) sSignature = myMap[ VERSION_SIGNATURE ];
					if(myMap.ContainsKey( VERSION_LANG_ID )) sLangID = myMap[ VERSION_LANG_ID ];
					if(myMap.ContainsKey( VERSION_LANG_NAME )) sLangName = myMap[ VERSION_LANG_NAME ];

					// Same acceptance rule as Init: the exact signature plus a non-empty langid
					// and lang.
					if( String.IsNullOrEmpty(sSignature) || String.Compare( sSignature, STR_SIGNATURE ) != 0 ||
						String.IsNullOrEmpty(sLangID) || String.IsNullOrEmpty(sLangName) ) {
						Log.Error("Lang.GetAvailableLangs", 0, $"file \"{Filename}\" has no(or wrong) signature or lang or langid in [version] section");
						continue;
					}
					alangs.Add(new TLang(sLangID, sLangName, sNameExt));
					continue;
				}
			} catch (Exception ex) {
				// An exception stops the scan, but languages found so far are still returned.
				Log.Error("Lang.GetAvailableLangs", ex);
			}

			// Null again when nothing qualified.
			return (alangs.Count == 0) ? null : alangs;
		} // endof static public List<TLang> GetAvailableLangs(String sDir, String sIgnoreNameExt)

		// Прочитать Section из файла и разобрать на переменные
		static private Dictionary<String, String> ReadSection(String sFilename, String sFindSection)
		{
			// Returns null when the section is absent or the file cannot be read, and an empty map
			// for a section that is present but empty.
			Dictionary<String, String> map = new Dictionary<String, String>();
			if (!ReadSection(sFilename, sFindSection, map)) {
				return null;
			}

			return map;
		} // endof static private Dictionary<String, String> ReadSection(String sFilename, String sSection)

		static private Boolean ReadSection(String sFilename, String sFindSection, Dictionary<String, String> map)
		{
			// Becomes true only if a header matching sFindSection, ignoring case, was seen;
			// entries go into the caller's map, which may already hold keys.
			Boolean bRet = false;

			StreamReader sr = null;
			try {
				Boolean bSectionFound = false;
				Int32 line = 0;
				// Read as UTF-8, but StreamReader still honours a byte order mark, so a UTF-16
				// file with a BOM also loads.
				sr = new StreamReader(sFilename, Encoding.UTF8);
				while (!sr.EndOfStream) {
					String sLine = sr.ReadLine();
					// Lines are trimmed first, so indentation is ignored and comment markers are
					// recognized after leading spaces.
					sLine = sLine.Trim();
					line++;

					if ((sLine.Length == 0) || (Lang.STR_COMMENTS.IndexOf(sLine[0]) != -1)) {
						continue;// Пустая строка или комментарий - пропускаем
					}
					// [Section name] оставшийся комментарий - МОЖНО
					if (sLine[0] == '[') {
						// A header must close on the same line, and anything after ']' may only be
						// a comment; either error aborts the read.
						int nPos = sLine.IndexOf(']');
						if (nPos == -1) {
							Log.Error("Lang.ReadSection", 0, String.Format("symbol \"]\" is absent, line = {0}, file = \"{1}\"", line, sFilename));
							return false;
						}
						String sSectionName = sLine.Substring(1, nPos-1).Trim();
						if( sSectionName.Length == 0 ) {
							Log.Error("Lang.ReadSection", 0, String.Format("empty section name, line - {0}, file = \"{1}\"", line, sFilename));
							return false;
						}
						sLine = sLine.Substring(nPos + 1).Trim();
						if (sLine.Length != 0 && (Lang.STR_COMMENTS.IndexOf(sLine[0]) == -1)) {
							Log.Error("Lang.ReadSection", 0, String.Format("\"{0}\" is not the comment, line - {1}, file = \"{2}\"", sLine, line, sFilename));
							return false;
						}
						// The first header after the wanted section ends reading, so if the name
						// appears twice only the first block is read.
						if (bSectionFound) {
							break;  // Секцию разобрали - выходим
						}
						if (String.Compare( sSectionName, sFindSection, true) == 0) {
							bSectionFound = true;
						}
						continue;
					}
					if (!bSectionFound) {
						continue;
					}

					// The name ends at the first '=', so values may contain '='; a line without
					// one is logged and skipped, not fatal.
					Int32 nPosEnd = sLine.IndexOf('=');
					if (nPosEnd == -1) {
						Log.Error("Lang.ReadSection", 0, sprintf1("symbol \"=\" is absent, line = %d, file = \"%s\"", line, sFilename));
						continue;
					}

					String sName = sLine.Substring(0, nPosEnd).Trim();

					String sValue = sLine.Substring(nPosEnd + 1).Trim();
					if( sName.Length == 0 ) {
						Log.Error("Lang.ReadSection", 0, sprintf1("Const's name does not exist, line - %d, file = \"%s\"", line, sFilename));
						continue;
					}
					// Trailing comments are stripped before unquoting; e.g. 'ok = "Yes" ; button'
					// yields "Yes", and unquoting then gives Yes.
					sValue = RemoveComment(sValue).Trim();
					if( sValue.Length == 0 ) {
						Log.Error("Lang.ReadSection", 0, sprintf1("Const's value does not exist, line - %d, file = \"%s\"", line, sFilename));
						continue;
					}
					String sErr;
					// Escapes such as \n are not expanded here; they stay raw until lookup.
					if (!UnQuoteString(ref sValue, out sErr)) {
						Log.Error("Lang.ReadSection", 0, sprintf1("Syntactic error - \"%s\", line - %d, file = \"%s\"", sErr, line, sFilename));
						continue;
					}

					sName = sName.ToLower();
					// A duplicate keeps the first value; this also holds across the several global
					// sections that share one map.
					if (map.ContainsKey(sName)) {
						Log.Error("Lang.ReadSection", 0, sprintf1("declaration of constant \"%s\" repeats in a line %d of \"%s\" file", sName, line, sFilename));
                        continue;
					}
					map.Add(sName, sValue);

					continue;
				}
				if (bSectionFound) {
					bRet = true;
				}
			} catch(Exception e) {
				Log.Error("Lang.ReadSection", e, sFilename);
			} finally {
				if( sr != null )
					sr.Close();
			}

			return bRet;
		} // endof static private Boolean ReadSection(String sFilename, String sFindSection, Dictionary<String, String> map)

        // Dump Form ------------------------------------
        // режим дампа форм
        public EDumpForm DumpFormMode {
            get { return m_eDumpForms; }
            set { m_eDumpForms = value; }
        }

        // сбросить в файл описание свойств формы
        private void DumpForm( System.Windows.Forms.Form frm, EDumpForm nDump ) {
			if( nDump == EDumpForm.dumpNull )
                return;

            StreamWriter swOut = null;

			try {
                // The dump is named after the form, takes the language file's extension, goes to
                // the log directory and overwrites any earlier dump; e.g. form MainForm with
                // ru.lng gives MainForm.lng.
                var strExt = Path.GetExtension(m_filename);
				var strOut = Path.Combine(Log.Directory, frm.Name + strExt);
                // UTF-16 for .ini or .ini_ language files, UTF-8 otherwise.
                var tenc = ((strExt != null) && (String.Compare(strExt, ".ini", true) == 0 || String.Compare(strExt, ".ini_", true) == 0)) ? Encoding.Unicode : Encoding.UTF8;
				swOut = new StreamWriter( strOut, false, tenc );
                var lines = new List<String>();

                // The header uses the same main-section-dot-form naming that Init expects for a
                // form section.
                swOut.WriteLine( "[" + m_MainSection + "." + frm.Name + "]" );
                var strText = EncodeText( frm.Text );
                // dumpNotEmptyTexts omits empty texts; the other modes keep them.
                if( strText.Length > 0 || nDump != EDumpForm.dumpNotEmptyTexts )
                    lines.Add( ".Text =\"" + strText + "\"" );
                // Only dumpAll adds geometry.
                if( nDump == EDumpForm.dumpAll )
                    lines.Add( ".ClientSize =\"Width=" + frm.ClientSize.Width.ToString() + ",Height=" + frm.ClientSize.Height.ToString() + "\"" );

                // dump controls
                var olControls = DumpForm_SortControls(frm.Controls);
                // Top-level controls are dumped in position order with an empty prefix, giving
                // keys like 'button1'.
                foreach(var kvp in olControls) {
                    DumpForm_DumpControl(lines, "", kvp.Value, nDump);
                }

                // The header was written directly; the collected lines go through column
                // alignment.
                DumpForm_WriteLines(swOut, lines);
            } catch(Exception e) {
				Log.Error("Lang.DumpForm", e);
			} finally {
				if (swOut != null) {
					swOut.Close();
				}
			}
		} // endof void DumpForm ------------------------

        // отсортировать контролы по положению
        private SortedList<String, Control> DumpForm_SortControls( System.Windows.Forms.Control.ControlCollection colControls ) {
            // Keyed by a sortable string so controls come out top to bottom, then left to right.
            var olSorted = new SortedList<String, Control>() ;

            int nCt = 0;
            // Key example: the third control at Top 8, Left 120 gets '00008.00120.  2'; zero
            // padding keeps string order numeric for non-negative positions below 100000, and the
            // space-padded counter makes every key unique.
            foreach( System.Windows.Forms.Control ctl in colControls ) {
                // ключ: Top.Left.Порядковый
                String strKey = ctl.Top.ToString().PadLeft(5, '0') + "." + ctl.Left.ToString().PadLeft(5, '0') + "." + nCt.ToString().PadLeft(3);

                // LangControl - в конец списка
                if( ctl is LangControl ) {
                    // 'Z' sorts after digits, so LangControls go last, in collection order.
                    strKey = "Z" + nCt.ToString().PadLeft(3);
                }
                olSorted.Add( strKey, ctl );

                nCt++;
            }

            return olSorted;
        }

        // сбросить в файл описание свойств
        private void DumpForm_DumpControl( List<String> lines, String sPrefix, System.Windows.Forms.Control ctl, EDumpForm nDump ) {
            // Builds the dotted path of control names, e.g. 'panel1.button1', the same nesting
            // LocalizeFormControl uses for lookups.
            if (!String.IsNullOrEmpty(sPrefix)) sPrefix += ".";
            sPrefix += ctl.Name;
            if( nDump == EDumpForm.dumpAll ) {
                // In dumpAll mode a blank comment line and the control's type name separate each
                // control.
                lines.Add( ";" );
                lines.Add( ";" + ctl.GetType().ToString() );
            }

            // проверяем, может это наш контрол в котором все по другому
            LangControl lctl = ctl as LangControl;
            if( lctl != null ) {
                { // записать все его строки
                    // A LangControl is dumped only through its own dictionary, one line per entry
                    // keyed by path plus entry key; its Text, geometry and children are not
                    // written.
                    Dictionary<string, string> map = lctl.GetDictionary();
                    foreach( string key in map.Keys ) {
                        lines.Add( sPrefix + "." + key + "=\"" + EncodeText( map[key] ) + "\"" );
                    }
                }
            } else {
                // записать текст
                var strText = EncodeText( ctl.Text ) ;
                if( strText.Length > 0 || nDump != EDumpForm.dumpNotEmptyTexts ) {
                    lines.Add(sPrefix + "=\"" + strText + "\"");
                }

                // записать координаты и размер
                if (nDump == EDumpForm.dumpAll ) {
                    // Written in the Bounds syntax that LocalizeFormControl parses.
                    lines.Add(sPrefix + ".Bounds=\"Left=" + ctl.Left.ToString() + ",Top=" + ctl.Top.ToString() + ",Width=" + ctl.Width.ToString() + ",Height=" + ctl.Height.ToString() + "\"");
                    if( ctl.AutoSize ) {
                        lines.Add(sPrefix + ".AutoSize=" + (ctl.AutoSize ? "1" : "0"));
                    }
                }
            }

            // проверьте контролы, в котрых можно перечислить др. контролы
            if( !(lctl is LangControl) ) {
                // Recurses into child controls, again sorted by position.
                SortedList<String, Control> olSorted = DumpForm_SortControls(ctl.Controls);
                foreach(var kvp in olSorted) {
                    DumpForm_DumpControl(lines, sPrefix, kvp.Value, nDump);
                }
            }
        }

        // сбросить строки в файл в ступбик
        private void DumpForm_WriteLines( StreamWriter sw, List<String> lines ) {
            if( lines.Count == 0 )
                return;

            // цифра наибольшего кол-ва символов до =
            int[] anEqPos = new int[lines.Count];
            int nMaxPos = 0;
            for( int i = 0; i < lines.Count; i ++ ) {
                // Lines without '=' yield -1 and never raise the column.
                anEqPos[i] = lines[ i ].IndexOf( '=' );
                if( nMaxPos < anEqPos[i] ) nMaxPos = anEqPos[i];
            }
            nMaxPos ++;

            // дампим со сдвигом
            for( int i = 0; i < lines.Count; i ++ ) {
                var strLine = lines[ i ];
                // Lines with no '=' or with '=' first are written unchanged.
                if( anEqPos[i] > 0 && anEqPos[i] < nMaxPos ) strLine = strLine.Substring( 0, anEqPos[i] ).PadRight( nMaxPos ) + strLine.Substring( anEqPos[i] );
                sw.WriteLine(strLine);
            }
        }

        // прекодирование текста (обратное ПОФИГ на кавычку - ее может быть столько, сколько надо)
        private String EncodeText( String sText )
		{
            // Reverses the read path (UnQuoteString, then sprintf2); backslashes are doubled first
            // so the escapes added next are not doubled, and CRLF is replaced before a lone LF so
            // it becomes a single \n. Example: say "hi", CRLF, ok becomes say ""hi""\nok.
            sText = sText.Replace( "\\", "\\\\" );
            sText = sText.Replace("\r\n", "\\n");   // предпочтительная запись для нового формата
            sText = sText.Replace( "\n", "\\n" );
            sText = sText.Replace( "\t", "\\t" );
            sText = sText.Replace( "\"", "\"\"" );

            return sText;
        } // endof private String EncodeText( String sText )

        // Функция локализации
        #region lang element
        public void LocalizeForm(System.Windows.Forms.Form oFrm)
		{
			// Declared outside the try so the catch can log which section and key were being
			// applied.
			var sSectionName = "";
			var sKey = "";

			// Вдруг файл lng подменили, пока работало приложение
            DateTime dtNewLMT = GetLMT(m_filename);
            if (dtNewLMT != m_dtLMT && dtNewLMT != DateTime.MinValue) {
                Log.Warning("Lang.LocalizeForm", sprintf1("last modification time of file '%s' was changed, reloading file...", m_filename));
                // The result is not checked; a failed reload leaves the maps null, and the lookup
                // below then throws into the catch.
                Init(m_filename, m_MainSection);
            }
			// может быть Исключение
			try {
				sSectionName = oFrm.Name;
				// Indexing rather than TryGetValue: for a form with no section this throws, the
				// catch only logs it, and the form stays unlocalized.
				var map = m_mapmapForms[sSectionName.ToLower()];

				// Form-level keys start with a dot; control keys never do, because they start with
				// the control's own name.
				sKey = ".text";
				String sText = "";
				if( map.TryGetValue( sKey, out sText) ) {
					// Form texts only get escape expansion, never placeholder formatting.
					sText = sprintf2(sText);
					if(DebugTexts) sText = "!" + sText + "!";
					oFrm.Text = sText;
				}
				sKey = ".clientsize";
				if( map.TryGetValue(sKey, out sText) ) {
					Boolean bErr = false;
					// Example: 'Width=400, dHeight=-20' sets the client width to 400 and shrinks
					// the height by 20; items apply in order, and the first bad one stops the rest
					// while keeping those already applied.
					var arrSpecs = sText.Split( new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
					if( arrSpecs.GetLength(0) == 0 ) {
						bErr = true;
					}
					for( int i = 0; i <= arrSpecs.GetUpperBound(0); i ++ ) {
						var arrSpecs2 = arrSpecs[ i ].Split( new Char[] { '=' } );
						if( arrSpecs2.GetLength(0) != 2 ) {
							bErr = true;
							break;
						}
						var sSpec = arrSpecs2[0].Trim().ToLower();
						var sValue = arrSpecs2[1].Trim();
						var nValue = 0;
						if( !Int32.TryParse( sValue, out nValue ) ) {
							bErr = true;
							break;
						}
						switch( sSpec ) {
							case "width":
								oFrm.ClientSize = new System.Drawing.Size(nValue, oFrm.ClientSize.Height);
								break;
							case "height":
								oFrm.ClientSize = new System.Drawing.Size(oFrm.ClientSize.Width, nValue);
								break;
							case "dwidth":
								oFrm.ClientSize = new System.Drawing.Size(oFrm.ClientSize.Width + nValue, oFrm.ClientSize.Height);
								break;
							case "dheight":
								oFrm.ClientSize = new System.Drawing.Size(oFrm.ClientSize.Width, oFrm.ClientSize.Height + nValue);
								break;
							default:
								bErr = true;
								break;
						}
						if( bErr )
							break;
					}
					if( bErr ) {
						Log.Error("Lang.LocalizeForm", "Invalid value in [" + sSectionName + "] -> " + sKey);
                    }
				}

				// Each top-level control starts with an empty key prefix; sKey is passed by ref so
				// the catch can report the key last tried.
				foreach( System.Windows.Forms.Control ctl in oFrm.Controls) {
					sKey = "";
					LocalizeFormControl(ctl, map, sSectionName, ref sKey);
				}

                // дампим форму!
                if( m_eDumpForms != EDumpForm.dumpNull ) {
                    // Dumping runs after localization, so the dump shows the values now applied.
                    DumpForm( oFrm, m_eDumpForms );
                }
            } catch (Exception e) {
				Log.Error("Lang.LocalizeForm", e, "[" + sSectionName + "] -> " + sKey);
			}
		}

        // Локализовать контрол формы
        public void LocalizeFormControl(System.Windows.Forms.Control ctl, Dictionary<String, String> map, String sSectionName, ref String sKey)
		{
			// формируем префикс для ключевых значений
			String sKeyPref= (sKey.Length == 0 ? "" : sKey + ".") + ctl.Name.ToLower();
			// sKeyPref, built above, is the lower-cased dotted name path, e.g. 'panel1.button1'
			// for button1 inside panel1; every key below adds a suffix to it.
			String s;

			// обработка класса LangControl и производных
			var lctl = ctl as LangControl;
			// A LangControl takes its texts through its own dictionary instead of Text and
			// geometry, and its children are not visited.
			if( lctl != null ) {
				var map2 = lctl.GetDictionary();
				if (map2.Count > 0) {
					// Keys are copied to an array first so the dictionary is written only after
					// its enumeration has finished.
					var arrKeys = new string[map2.Count];
					int n=0;
					foreach (string key in map2.Keys) {
						arrKeys[n] = key;
						n++;
					}
					foreach(var key in arrKeys) {
						// Example: entry 'Caption' of langctl1 is looked up as 'langctl1.caption'.
						sKey = sKeyPref + "." + key.ToLower();
						if (map.TryGetValue(sKey, out s)) {
							s = sprintf2(s);
							if(DebugTexts) s = "!" + s + "!";
							map2[key] = s;
						}
					}
				}
				return;
			}

			//
			// Устанавливаем свойства
			//
			Int32 nParsed;
			// проверяем строку текста формы
			sKey = sKeyPref;
			// A bare key such as 'button1' wins; 'button1.text' is tried only when the bare key is
			// absent.
			if( map.TryGetValue( sKey, out s ) ) {
				s = sprintf2(s);
				if(DebugTexts) s = "!" + s + "!";
				ctl.Text = s;
			} else {
				sKey = sKeyPref + ".text";
				if( map.TryGetValue( sKey, out s ) ) {
					s = sprintf2(s);
                    if (DebugTexts) s = "!" + s + "!";
                    ctl.Text = s;
                }
            }

			// проверяем контрольные точки формы
			sKey = sKeyPref + ".left";
			// Absolute values are applied before their deltas, so left = 10 with dleft = 5 ends at
			// 15; a non-integer value is logged and skipped.
			if( map.TryGetValue(sKey, out s)) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Left = nParsed;
				}
			}
			sKey = sKeyPref + ".dleft";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Left += nParsed;
				}
			}

			sKey = sKeyPref + ".top";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Top = nParsed;
				}
			}
			sKey = sKeyPref + ".dtop";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Top += nParsed;
				}
			}

			sKey = sKeyPref + ".width";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Width = nParsed;
				}
			}
			sKey = sKeyPref + ".dwidth";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Width += nParsed;
				}
			}

			sKey = sKeyPref + ".height";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Height = nParsed;
				}
			}
			sKey = sKeyPref + ".dheight";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					ctl.Height += nParsed;
				}
			}

			// Bounds is applied after the single keys and so overrides them; its items use the
			// same names, run in order and stop at the first bad one.
			sKey = sKeyPref + ".bounds";
			if( map.TryGetValue( sKey, out s ) ) {
				var arrSpecs = s.Split( new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
				Boolean bErr = arrSpecs.GetLength(0) == 0;
				for( int i = 0; i <= arrSpecs.GetUpperBound(0); i ++ ) {
					var arrSpecs2 = arrSpecs[ i ].Split( new Char[] { '=' } );
					if( arrSpecs2.GetLength(0) != 2 ) {
						bErr = true;
						break;
					}
					var sSpec = arrSpecs2[0].Trim().ToLower();
					var sValue = arrSpecs2[1].Trim();
					var nValue = 0;
					if( !Int32.TryParse( sValue, out nValue ) ) {
						bErr = true;
						break;
					}
					switch( sSpec ) {
						case "left":
							ctl.Left = nValue;
							break;
						case "dleft":
							ctl.Left += nValue;
							break;
						case "top":
							ctl.Top = nValue;
							break;
						case "dtop":
							ctl.Top += nValue;
							break;
						case "width":
							ctl.Width = nValue;
							break;
						case "dwidth":
							ctl.Width += nValue;
							break;
						case "height":
							ctl.Height = nValue;
							break;
						case "dheight":
							ctl.Height += nValue;
							break;
						default:
							bErr = true;
							break;
					}
					if( bErr )
						break;
				}
				if( bErr ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                }
			}

			sKey = sKeyPref + ".autosize";
			if( map.TryGetValue(sKey, out s ) ) {
				if( !Int32.TryParse(s, out nParsed) ) {
					Log.Error("Lang.LocalizeFormControl", "Invalid value in [" + sSectionName + "] -> " + sKey);
                } else {
					// Any non-zero number turns AutoSize on, and 0 turns it off.
					ctl.AutoSize = (nParsed != 0);
				}
			}

			// обход дополнительных контролов (рекурсия)
			foreach( System.Windows.Forms.Control child in ctl.Controls ) {
				// sKey is reset to this control's path before each child, because the recursive
				// call appends to it and leaves the last key tried in it.
				sKey = sKeyPref;
				LocalizeFormControl(child, map, sSectionName, ref sKey);
			}
		} // endof public void LocalizeFormControl(System.Windows.Forms.Control ctl, Dictionary<String, String> map, String sSectionName, ref String sKey)
        #endregion


		// Вспомогательные функции
		static private String RemoveComment(String sString)
		{
			// Cuts a value at the first ';' or ''' outside double quotes, tracking quote parity by
			// stepping alternately to the next quote and the next comment character.
			char[] arrComments = Lang.STR_COMMENTS.ToCharArray();
			Int32 nCharPos, nQuoteFounded;
			Boolean bFullLine = false;
			// Example: in '"a;b" ; note' the ';' at 2 lies between the quotes at 0 and 4 and is
			// skipped, and the cut at the ';' at 6 leaves '"a;b" ', which the caller trims.
			nCharPos = sString.IndexOfAny( arrComments, 0 );
			nQuoteFounded = sString.IndexOf('"');
			while (true) {
				// No quote left: cut at the comment character if one remains.
				if (nQuoteFounded == -1) {
					// если кавычки не найдены и символы комментариев не найдены, возвращаем строку
					if (nCharPos == -1) {
                        return sString;
                    }
					// если кавычки не найдены, то возвращаем урезанную строку до комментариев, т.к. они в самом конце
					return sString.Substring(0, nCharPos);
				}

				while (true) {
					if (nCharPos == -1) {
						// не найдены комментарии - просто выходим
						return sString;
					}
					// A quote lies before the current comment character: flip the inside-quotes
					// flag and move on to the next quote.
					if (nQuoteFounded < nCharPos) {
						// кавычки найдены раньше комментариев и они открывающие - пропускаем весь кусок до кавычки
						bFullLine = !bFullLine;
						break;
					}
					// Comment character outside quotes: cut here.
					if (!bFullLine) {
						// найден комментарий и строка не комментарий - режим!
						return sString.Substring(0, nCharPos);
					}
					// символы комментариев найдены в цитируемой части строки - пропускаемсимвол и ищем опять
					nCharPos = sString.IndexOfAny(arrComments, nCharPos+1);
				}
				// Doubled quotes inside a value flip the flag twice and so leave the parity
				// unchanged.
				nQuoteFounded = sString.IndexOf('"', nQuoteFounded+1);
			}
		} // endof static private String RemoveComment(String sString)

		static private Boolean UnQuoteString(ref String s, out String sErr)
		{
			sErr = "";
			// The value must start and end with a quote; a lone '"' is rejected by the minimum
			// length of 2.
			if (s.Length < 2 || (s[0] != '"') || (s[s.Length-1] != '"')) {
				sErr = "The string should be in quotes";
				return false;
			}

			s = s.Substring(1, s.Length-2);
			Int32 n = s.IndexOf('"', 0);
			if (n != -1) {
				// внутри строки кавычки должны быть удвоены
				do {
					// Every inner quote must be followed immediately by another, and the scan
					// skips each pair; e.g. '"say ""hi"""' becomes 'say "hi"', while '"a"b"' fails
					// at the quote before b.
					if (((n + 1) >= s.Length) || (s[n+1] != '"')) {
						sErr = "quoted string has unary quotes";
						return false;
					}
					n = s.IndexOf('"', n + 2);
				} while (n != -1);
				s = s.Replace("\"\"", "\"");
			}

			return true;
		} // endof static private Boolean UnQuoteString(ref String s, out String sErr)

        // Форматирование строк в стиле C++
        static private String sprintf1( String strFormat, params object[] args )
        {
            // Holds the raw format, so any failure below, such as a missing or mistyped argument,
            // returns the text with neither escapes nor placeholders expanded.
            var sRet = strFormat;
            // Arguments are consumed left to right, one per %s or %d.
            var nArg = args.GetLowerBound(0);

            // сначала разбираем escape-последовательности
            strFormat = sprintf2(strFormat);

			try {
                String sOut = "";
                int nPos = 0;
			    do {
				    var nKeyPos = strFormat.IndexOf('%', nPos);
				    // A '%' as the last character is copied literally.
				    if (nKeyPos == -1 || nKeyPos == strFormat.Length-1) {
					    sOut += strFormat.Substring(nPos);
					    break;
				    }

				    sOut += strFormat.Substring(nPos, nKeyPos-nPos);
				    var chKey = strFormat[ nKeyPos + 1 ];
				    // Specifiers are case-insensitive, so %S and %D work too; %s needs a string
				    // argument and %d a boxed Int32, and any other type throws
				    // InvalidCastException.
				    switch (Char.ToLower(chKey))
				    {
					    case '%':
						    sOut += '%';
						    break;
					    case 's':
						    sOut += ((String)args[nArg]);
						    nArg++;
						    break;
					    case 'd':
						    sOut += ((Int32)args[nArg]).ToString();
						    nArg++;
						    break;    
					    default:
							// An unknown specifier is logged, both characters are dropped from the
							// output, and no argument is consumed.
							Log.Error("Lang.sprintf1", 0, "Invalid format specificator(" + chKey + ")", sRet);
						    break;
				    }
				    // Skips the '%' and its specifier; e.g. 'Saved %d of %s' with (3, "10") gives
				    // 'Saved 3 of 10'.
				    nPos = nKeyPos + 2;
			    } while (nPos < strFormat.Length);
                sRet = sOut;
			} catch (Exception e) {
				Log.Error("Lang.sprintf1", e, strFormat + "\r\n" + nArg.ToString());
            }

            return sRet;
        } // endof static private String sprintf1( String strFormat, params object[] args )

		static private String sprintf2(String strFormat)
		{
			var sln = strFormat;
			try {
				// Expands the escapes \\, \n (to CRLF), \t and \", ignoring case; the search
				// resumes after the inserted text, so output is never rescanned: 'a\\nb' becomes
				// 'a\nb' with a literal backslash.
				Int32 idxNextKeyPos = sln.IndexOf('\\');
				// A backslash as the last character is left as it is.
				while (idxNextKeyPos != -1 && (idxNextKeyPos+1) < sln.Length) {
					var cKey = sln[idxNextKeyPos+1];
					String sKey;
					switch (Char.ToLower(cKey))
					{
                        case '\\':
                            sKey = @"\";
							break;
						case 'n':
							sKey = "\r\n";
							break;
						case 't':
							sKey = "\t";
							break;
						case '"':
							sKey = "\"";
							break;
						default:
							// An unknown escape is logged and kept as both characters.
							Log.Error("Lang.sprintf2", 0, $"Invalid format specificator '\\{cKey}'", strFormat);
							sKey = "\\" + cKey;
							break;
					}
					sln = sln.Substring(0, idxNextKeyPos) + sKey + sln.Substring(idxNextKeyPos+2);
					idxNextKeyPos = sln.IndexOf('\\', idxNextKeyPos + sKey.Length);
				}
			} catch (Exception e) {
				Log.Error("Lang.sprintf2", e, strFormat);
			}
			return sln;
		} // endof static private String sprintf2(String strFormat)

		static private DateTime GetLMT(String sFilename)
		{
            // Returns MinValue for a missing file or any error, such as an empty or invalid path;
            // LocalizeForm treats that as 'do not reload'.
            try {
                FileInfo file = new FileInfo(sFilename);
                return file.Exists ? file.LastWriteTime : DateTime.MinValue;
            } catch {
                return DateTime.MinValue;
            }
		} // endof static private DateTime GetLMT(String sFilename)
	}
}
