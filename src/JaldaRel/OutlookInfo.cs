namespace JaldaRel
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// <para>Describes the installed Outlook, as the registry and OUTLOOK.EXE tell it</para>
    ///
    /// <para>* The major version comes from the Outlook.Application COM registration (HKCR\Outlook.Application\CurVer = "Outlook.Application.16")</para>
    /// <para>* OUTLOOK.EXE is found by its App Paths entry, or else by the InstallRoot of that version; the minor, build and private versions are its file version</para>
    /// <para>* Click-to-Run (C2R) Office is described by its Configuration key; see also <see cref="OfficeInfo"/></para>
    ///
    /// <para>Nothing is cached: every property reads the registry again.</para>
    /// </summary>
    internal static class OutlookInfo
    {
        /// <summary>
        /// These paths are relative to HKCR.
        /// </summary>
        private const string REG_PATH_CURVER = @"Outlook.Application\CurVer";
        private const string REG_PATH_CLSID = @"Outlook.Application\CLSID";
        private const string REG_PATH_APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
        /// <summary>
        /// {0} is the major version, e.g. 16 gives Office\16.0\Outlook.
        /// </summary>
        private const string REG_PATH_OUTLOOK = @"SOFTWARE\Microsoft\Office\{0}.0\Outlook";                 // Value "Bitness"
        private const string REG_PATH_INSTALLROOT = @"SOFTWARE\Microsoft\Office\{0}.0\Outlook\InstallRoot";  // Value "Path"
        private const string REG_PATH_C2R = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";
        /// <summary>
        /// Office 2013 Click-to-Run keeps its Configuration under the versioned key. Later versions
        /// share REG_PATH_C2R.
        /// </summary>
        private const string REG_PATH_C2R_15 = @"SOFTWARE\Microsoft\Office\15.0\ClickToRun\Configuration";  // Office 2013 C2R
        private const string REG_PATH_ADDINS = @"Software\Microsoft\Office\Outlook\Addins";

        private const string OUTLOOK_PROGID = "Outlook.Application.";
        private const string OUTLOOK_EXE = "OUTLOOK.EXE";
        private const string MAIL_CPL = "MLCFG32.CPL";

        /// <summary>
        /// The sort in GetAddinsSettings compares these values, so this order puts HKCU before
        /// HKLM.
        /// </summary>
        public enum ERegRoot
        {
            HKCU,
            HKLM,
        }

        /// <summary>
        /// An Outlook add-in's entry (Software\Microsoft\Office\Outlook\Addins\&lt;ProgId&gt;) in HKCU or HKLM
        /// </summary>
        public class AddinSettings
        {
            public ERegRoot RegRoot { get; private set; }
            public string RegKey { get; private set; }          // The name of the entry: the add-in's ProgId
            public string FriendlyName { get; private set; }
            public string Description { get; private set; }
            /// <summary>
            /// Only a REG_DWORD comes back as int. A LoadBehavior stored as a string also gives
            /// null.
            /// </summary>
            public int? LoadBehavior { get; private set; }      // null == no DWORD value

            private AddinSettings() { }

            /// <summary>
            /// The path of the add-in's DLL (HKCR\CLSID\{clsid of the ProgId}\InprocServer32), as the 64-bit or the 32-bit Outlook sees it; null if unregistered
            /// </summary>
            public string GetInprocServer32(bool b64)
            {
                // A 32-bit Outlook sees the 32-bit registration view, so the DLL path can differ
                // between the two views.
                RegistryView eView = b64 ? RegistryView.Registry64 : RegistryView.Registry32;

                string sCLSID = ReadValue(RegistryHive.ClassesRoot, eView, RegKey + @"\CLSID", null) as string;
                if (string.IsNullOrEmpty(sCLSID))
                    return null;

                // Trim() drops blanks around the stored CLSID so that the key path stays valid.
                string sPath = ReadValue(RegistryHive.ClassesRoot, eView, @"CLSID\" + sCLSID.Trim() + @"\InprocServer32", null) as string;
                return string.IsNullOrEmpty(sPath) ? null : sPath;
            }

            /// <summary>
            /// Returns null when the key is missing or cannot be read, so the caller just skips
            /// that ProgId.
            /// </summary>
            internal static AddinSettings Read(RegistryKey rkAddins, ERegRoot eRegRoot, string sProgId)
            {
                RegistryKey RK = null;

                try
                {
                    RK = rkAddins.OpenSubKey(sProgId);
                    if (RK == null)
                        return null;

                    object oLoadBehavior = RK.GetValue("LoadBehavior");
                    return new AddinSettings()
                    {
                        RegRoot = eRegRoot,
                        RegKey = sProgId,
                        FriendlyName = RK.GetValue("FriendlyName") as string,
                        Description = RK.GetValue("Description") as string,
                        LoadBehavior = (oLoadBehavior is int) ? (int)oLoadBehavior : (int?)null,
                    };
                }
                catch (Exception)
                {
                    return null;
                }

                finally
                {
                    if (RK != null)
                        RK.Close();
                }
            }
        }

        /// <summary>
        /// The major version of the registered Outlook (eg. 16; see EOutlookVersion), or 0
        /// </summary>
        public static int Version
        {
            get
            {
                // CurVer "Outlook.Application.16" gives 16. A missing prefix, a non-number or a
                // value of 0 or less gives 0.
                string s = ReadValue(RegistryHive.ClassesRoot, RegistryView.Default, REG_PATH_CURVER, null) as string;
                int n;
                if (string.IsNullOrEmpty(s) || !s.StartsWith(OUTLOOK_PROGID, StringComparison.OrdinalIgnoreCase) ||
                    !int.TryParse(s.Substring(OUTLOOK_PROGID.Length), out n) || (n <= 0))
                    return 0;
                return n;
            }
        }

        /// <summary>
        /// Outlook is registered and its OUTLOOK.EXE exists
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                string sPath = OutlookPath;
                return (sPath != null) && File.Exists(sPath);
            }
        }

        /// <summary>
        /// 32 or 64; 0 if unknown (or not installed)
        /// </summary>
        public static int Bitness
        {
            get
            {
                int nVersion = Version;
                if (nVersion <= 0)
                    return 0;

                // The Bitness value may be absent in a Click-to-Run install; its Configuration
                // "Platform" ("x86"/"x64") is used instead.
                string s = ReadHKLM(string.Format(REG_PATH_OUTLOOK, nVersion), "Bitness") as string;
                if (string.IsNullOrEmpty(s) && IsOutlookClick2Run(nVersion))
                    s = ReadHKLM(C2RConfigPath(nVersion), "Platform") as string;

                // The comparison ignores case. A null or unknown s matches neither and falls
                // through to the rule below.
                if (String.Compare(s, "x64", true) == 0) return 64;
                if (String.Compare(s, "x86", true) == 0) return 32;

                // Outlook before 2010 is 32-bit only, and so is any Outlook on a 32-bit Windows
                return ((nVersion < (int)EOutlookVersion.n2010) || !Environment.Is64BitOperatingSystem) ? 32 : 0;
            }
        }

        /// <summary>
        /// Each of these reads the registry and the file again. Each gives 0 when OUTLOOK.EXE is
        /// missing or unreadable.
        /// </summary>
        public static int MinorVersion { get { FileVersionInfo fvi = OutlookFileVersion; return (fvi == null) ? 0 : fvi.FileMinorPart; } }
        public static int BuildVersion { get { FileVersionInfo fvi = OutlookFileVersion; return (fvi == null) ? 0 : fvi.FileBuildPart; } }
        public static int PrivateVersion { get { FileVersionInfo fvi = OutlookFileVersion; return (fvi == null) ? 0 : fvi.FilePrivatePart; } }

        /// <summary>
        /// The year in the product's name (2007, 2010, ...), or 0 if unknown.
        /// For 16 it is 2016 unless a Click-to-Run Office names 2019, 2021 or 2024 in its ProductReleaseIds (Microsoft 365 stays 2016; see VersionIsO365)
        /// </summary>
        public static int VersionYear
        {
            get
            {
                switch (Version)
                {
                    case 9: return 2000;
                    case 10: return 2002;
                    case 11: return 2003;
                    case 12: return 2007;
                    case 14: return 2010;
                    case 15: return 2013;
                    // Only 16 has several product years, so only 16 asks the Click-to-Run product
                    // ids.
                    case 16: return IsOutlookClick2Run(16) ? C2RYear16() : 2016;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Outlook comes from a Click-to-Run Microsoft 365 (Office 365) product
        /// </summary>
        public static bool VersionIsO365
        {
            get { return IsOutlookClick2Run() && (OfficeInfo.C2ROffice16Version == OfficeInfo.EOffice16Version.Office365); }
        }

        /// <summary>
        /// The Mail control panel applet (MLCFG32.CPL) next to OUTLOOK.EXE, or null
        /// </summary>
        public static string MailCplPath
        {
            get
            {
                try
                {
                    string sPath = OutlookPath;
                    if (sPath == null)
                        return null;
                    // Path.GetDirectoryName throws on a registered path with invalid characters;
                    // the catch turns that into null.
                    sPath = Path.Combine(Path.GetDirectoryName(sPath), MAIL_CPL);
                    return File.Exists(sPath) ? sPath : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Is Outlook of this major version (0 == the registered one) a Click-to-Run install:
        /// a C2R Office of that version is there and, when known, OUTLOOK.EXE lies in its InstallationPath
        /// </summary>
        public static bool IsOutlookClick2Run(int nVersion = 0)
        {
            // The registered version is kept because OutlookPath only describes that version.
            int nInstalled = Version;
            if (nVersion == 0)
                nVersion = nInstalled;
            // There is no Click-to-Run check below 2013, so older versions and 0 (not registered)
            // give false.
            if (nVersion < (int)EOutlookVersion.n2013)
                return false;

            string sKey = C2RConfigPath(nVersion);
            // Without "Platform" there is no Click-to-Run Configuration for this version.
            if (string.IsNullOrEmpty(ReadHKLM(sKey, "Platform") as string))
                return false;

            // C2R 2016 and later share one key: its version must be ours
            string sVersionToReport = ReadHKLM(sKey, "VersionToReport") as string;
            // For 16, "16.0.xxxxx.yyyyy" passes. The trailing dot keeps "16" from matching a
            // "160." prefix. A missing VersionToReport skips this test.
            if (!string.IsNullOrEmpty(sVersionToReport) &&
                !sVersionToReport.StartsWith(nVersion.ToString() + ".", StringComparison.Ordinal))
                return false;

            // An MSI Outlook next to a C2R Office (eg. Visio) is not C2R
            string sInstallationPath = ReadHKLM(sKey, "InstallationPath") as string;
            // A version other than the registered one has no known OUTLOOK.EXE, so the path test
            // below is skipped.
            string sPath = (nVersion == nInstalled) ? OutlookPath : null;
            if (!string.IsNullOrEmpty(sInstallationPath) && (sPath != null))
            {
                // Trailing separators are cut so that the character right after the root can be
                // checked. With root "C:\Office\root", "C:\Office\root\Office16\OUTLOOK.EXE"
                // passes but "C:\Office\rootX\OUTLOOK.EXE" does not.
                string sRoot = sInstallationPath.Trim().TrimEnd('\\', '/');
                if ((sPath.Length <= sRoot.Length) || !sPath.StartsWith(sRoot, StringComparison.OrdinalIgnoreCase) ||
                    ((sPath[sRoot.Length] != '\\') && (sPath[sRoot.Length] != '/')))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The COM registration of Outlook.Application (CurVer, CLSID, LocalServer32), one "name = value" a line; empty if not registered
        /// </summary>
        public static string GetInfo()
        {
            List<string> arLines = new List<string>();

            string sCurVer = ReadValue(RegistryHive.ClassesRoot, RegistryView.Default, REG_PATH_CURVER, null) as string;
            if (!string.IsNullOrEmpty(sCurVer))
                arLines.Add(string.Format("CurVer              = \"{0}\"", sCurVer));

            string sCLSID = ReadValue(RegistryHive.ClassesRoot, RegistryView.Default, REG_PATH_CLSID, null) as string;
            // This falls back to the versioned ProgId, e.g. Outlook.Application.16\CLSID.
            if (string.IsNullOrEmpty(sCLSID) && !string.IsNullOrEmpty(sCurVer))
                sCLSID = ReadValue(RegistryHive.ClassesRoot, RegistryView.Default, sCurVer + @"\CLSID", null) as string;

            if (!string.IsNullOrEmpty(sCLSID))
            {
                arLines.Add(string.Format("CLSID               = {0}", sCLSID));

                string sKey = @"CLSID\" + sCLSID.Trim() + @"\LocalServer32";
                // Only a 64-bit Windows has a 64-bit view. On 32-bit Windows sServer64 stays null.
                string sServer64 = Environment.Is64BitOperatingSystem ? ReadValue(RegistryHive.ClassesRoot, RegistryView.Registry64, sKey, null) as string : null;
                string sServer32 = ReadValue(RegistryHive.ClassesRoot, RegistryView.Registry32, sKey, null) as string;

                if (!string.IsNullOrEmpty(sServer64))
                    arLines.Add(string.Format("LocalServer32       = \"{0}\"", sServer64));
                // The x86 line is written only when it differs, ignoring case, from the 64-bit
                // one. With sServer64 null it is always written.
                if (!string.IsNullOrEmpty(sServer32) && (String.Compare(sServer32, sServer64, true) != 0))
                    arLines.Add(string.Format("LocalServer32 (x86) = \"{0}\"", sServer32));
            }

            // Lines are joined with CRLF. With nothing registered the result is the empty string.
            return string.Join("\r\n", arLines.ToArray());
        }

        /// <summary>
        /// The add-in entries of Outlook in HKCU (and in HKLM, if bBoth), of one ProgId (or of all, if sProgId == null).
        /// Sorted by ProgId, HKCU before HKLM, so that both entries of an add-in come one after the other.
        /// HKLM is read in the view of Outlook's bitness.
        /// </summary>
        public static List<AddinSettings> GetAddinsSettings(string sProgId, bool bBoth)
        {
            List<AddinSettings> arResult = new List<AddinSettings>();

            ReadAddins(arResult, ERegRoot.HKCU, RegistryHive.CurrentUser, RegistryView.Default, sProgId);
            if (bBoth)
                ReadAddins(arResult, ERegRoot.HKLM, RegistryHive.LocalMachine, (Bitness == 32) ? RegistryView.Registry32 : RegistryView.Registry64, sProgId);

            // The comparer orders by ProgId, then by root. One root cannot hold the same ProgId
            // twice, so the result does not depend on the sort's instability.
            arResult.Sort((x, y) =>
            {
                int n = String.Compare(x.RegKey, y.RegKey, StringComparison.OrdinalIgnoreCase);
                return (n != 0) ? n : x.RegRoot.CompareTo(y.RegRoot);
            });
            return arResult;
        }

        #region Helpers

        /// <summary>
        /// Full path of OUTLOOK.EXE as registered (App Paths, or else InstallRoot of the registered version), or null; the file may not exist
        /// </summary>
        internal static string OutlookPath
        {
            get
            {
                int nVersion = Version;
                if (nVersion <= 0)
                    return null;

                // The null name reads the key's default value, which holds the full exe path.
                string sPath = ReadHKLM(REG_PATH_APP_PATHS, null) as string;
                if (string.IsNullOrEmpty(sPath))
                {
                    string sRoot = ReadHKLM(string.Format(REG_PATH_INSTALLROOT, nVersion), "Path") as string;
                    if (!string.IsNullOrEmpty(sRoot))
                        sPath = Path.Combine(sRoot.Trim(), OUTLOOK_EXE);
                }

                // App Paths may hold the path in quotes; these are stripped so that File.Exists
                // and Path calls accept it.
                sPath = (sPath == null) ? null : sPath.Trim().Trim('"');
                return string.IsNullOrEmpty(sPath) ? null : sPath;
            }
        }

        /// <summary>
        /// Null when OUTLOOK.EXE is missing or its version info cannot be read.
        /// </summary>
        private static FileVersionInfo OutlookFileVersion
        {
            get
            {
                try
                {
                    string sPath = OutlookPath;
                    return ((sPath != null) && File.Exists(sPath)) ? FileVersionInfo.GetVersionInfo(sPath) : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private static string C2RConfigPath(int nVersion)
        {
            // Only 15 has its own key. Every other version reads the shared one.
            return (nVersion == 15) ? REG_PATH_C2R_15 : REG_PATH_C2R;
        }

        private static int C2RYear16()
        {
            // The year of the newest product named in the ProductReleaseIds ("ProPlus2021Volume", "Outlook2024Retail", ...);
            // Visio, Project and Skype do not tell which Office they came with
            int nYear = 2016;
            List<string> arIDs = OfficeInfo.C2RProductReleaseIDs;
            // A null list counts as empty, leaving 2016.
            for (int i = 0, n = (arIDs == null) ? 0 : arIDs.Count; i < n; i++)
            {
                string s = arIDs[i].Trim();
                if (s.StartsWith("Visio", StringComparison.OrdinalIgnoreCase) ||
                    s.StartsWith("Project", StringComparison.OrdinalIgnoreCase) ||
                    s.StartsWith("SkypeforBusiness", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (int nCandidate in new int[] { 2019, 2021, 2024 })
                    if ((nCandidate > nYear) && (s.IndexOf(nCandidate.ToString(), StringComparison.Ordinal) > 0))
                        nYear = nCandidate;
            }
            return nYear;
        }

        private static void ReadAddins(List<AddinSettings> arResult, ERegRoot eRegRoot, RegistryHive eHive, RegistryView eView, string sProgId)
        {
            RegistryKey RK = null, RK2 = null;

            try
            {
                // Any failure is swallowed. Entries added before the failure stay in arResult.
                RK = RegistryKey.OpenBaseKey(eHive, eView);
                RK2 = RK.OpenSubKey(REG_PATH_ADDINS);
                if (RK2 == null)
                    return;

                // A given ProgId is looked up alone, even if it is not present. Otherwise every
                // subkey is read.
                string[] arProgIds = (sProgId != null) ? new string[] { sProgId } : RK2.GetSubKeyNames();
                for (int i = 0, n = (arProgIds == null) ? 0 : arProgIds.Length; i < n; i++)
                {
                    AddinSettings o = AddinSettings.Read(RK2, eRegRoot, arProgIds[i]);
                    if (o != null)
                        arResult.Add(o);
                }
            }
            catch (Exception)
            {
            }

            finally
            {
                if (RK2 != null)
                    RK2.Close();
                if (RK != null)
                    RK.Close();
            }
        }

        /// <summary>
        /// A value of HKLM, from the 64-bit view first (on a 64-bit Windows), then from the 32-bit one
        /// </summary>
        private static object ReadHKLM(string sPath, string sName)
        {
            // A value found in the 64-bit view wins. The 32-bit view is only tried when it is
            // absent, and is the only view on 32-bit Windows.
            object o = Environment.Is64BitOperatingSystem ? ReadValue(RegistryHive.LocalMachine, RegistryView.Registry64, sPath, sName) : null;
            return o ?? ReadValue(RegistryHive.LocalMachine, RegistryView.Registry32, sPath, sName);
        }

        private static object ReadValue(RegistryHive eHive, RegistryView eView, string sPath, string sName)
        {
            RegistryKey RK = null, RK2 = null;

            try
            {
                RK = RegistryKey.OpenBaseKey(eHive, eView);
                RK2 = RK.OpenSubKey(sPath);
                // A null sName reads the key's default value. A missing key or value gives null.
                return (RK2 == null) ? null : RK2.GetValue(sName);
            }
            catch (Exception)
            {
                return null;
            }

            finally
            {
                if (RK2 != null)
                    RK2.Close();
                if (RK != null)
                    RK.Close();
            }
        }

        #endregion
    }
}
