/*
 * Holds an application's identity and settings. Names and version come from constructor arguments
 * or, on first read, from the file version info of the assembly path it was given. Options are
 * read from and written to the registry under RegPath. Public properties such as IsDebug, LangID
 * and LangFilename rest on a family of protected helpers: the CU and LM forms pick a hive, and the
 * CULM forms try the current user hive before the local machine hive. Each form funnels into one
 * private routine that opens the key, reads or writes one value, logs failures through Log and
 * disposes the key. Reads fall back to a default and writes return false instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Security.Principal;

namespace JaldaRel.IO
{
    class Options
    {
        const string MODULENAME = "Options";

        /// <summary>
        /// Path handed to FileVersionInfo.GetVersionInfo the first time VersionInfo is read.
        /// </summary>
        private string m_sAssemblyLocation;
        /// <summary>
        /// Cached version info; null until VersionInfo is first read.
        /// </summary>
        private FileVersionInfo m_fvi;

        private string m_sCompanyShortName;
        /// <summary>
        /// The long names may stay null at construction; CompanyLongName and ProductLongName then
        /// fill them once from the version info and keep that value.
        /// </summary>
        private string m_sCompanyLongName;
        private string m_sProductShortName;
        private string m_sProductLongName;

        private Log m_log;
        /// <summary>
        /// Registry subkey relative to a hive root; when null or empty, RegPath replaces it with a
        /// default built from the short names.
        /// </summary>
        private string m_sRegPath;

        private Icon m_icoMain;

        /// <summary>
        /// Cached debug flag; null means not yet read, and IsDebug_SetEx(null) puts it back into
        /// that state.
        /// </summary>
        private bool? m_pbDebug = null;
        /// <summary>
        /// Static, so the administrator check runs once per process and its result is shared by
        /// every Options instance.
        /// </summary>
        static bool? m_pbRunningAsAdmin = null;

        /// <summary>
        /// Only stores the arguments; nothing touches the registry or the file system until a
        /// property is read.
        /// </summary>
        public Options(
              string sAssemblyLocation
            , string sCompanyShortName
            , string sProductShortName
            , Log log = null
            , Icon icoMain = null
            , string sRegPath = null
            , string sCompanyLongName = null
            , string sProductLongName = null
            )
        {
            m_sAssemblyLocation = sAssemblyLocation;

            m_fvi = null;

            m_sCompanyShortName = sCompanyShortName;
            m_sProductShortName = sProductShortName;

            m_log = log;
            m_icoMain = icoMain;
            m_sRegPath = sRegPath;

            m_sCompanyLongName = sCompanyLongName;
            m_sProductLongName = sProductLongName;
        }

        /// <summary>
        /// Lazily creates a fallback logger in debug mode from the executing assembly's location
        /// when none was passed in, so the registry helpers always have somewhere to report
        /// failures.
        /// </summary>
        private Log Log
        {
            get
            {
                if (m_log == null)
                    m_log = new Log(Assembly.GetExecutingAssembly().Location, "braveBex", "Unknown", null, Log.EMode.Debug, false, Log.ELogHeader.None);
                return m_log;
            }
        }

        public FileVersionInfo VersionInfo
        {
            get
            {
                // Loaded once; later reads reuse the cached object.
                if (m_fvi == null)
                    m_fvi = FileVersionInfo.GetVersionInfo(m_sAssemblyLocation);
                return m_fvi;
            }
        }

        public string ProductMajorMinor
        {
            get
            {
                // Fallback used when no version info is available.
                if (VersionInfo == null)
                    return "1.0";
                // The minor part is padded to two digits, so product version 2.5 yields "2.05" and
                // 12.10 yields "12.10".
                return string.Format("{0}.{1}", VersionInfo.ProductMajorPart, VersionInfo.ProductMinorPart.ToString("D2"));
            }
        }

        public int ProductMajorMinorAsInt
        {
            get
            {
                if (VersionInfo == null)
                    return 100;
                // Same figure as ProductMajorMinor without the dot: version 2.5 gives 2 * 100 + 5
                // = 205.
                return VersionInfo.ProductMajorPart * 100 + VersionInfo.ProductMinorPart;
            }
        }

        public bool IsDebug
        {
            get
            {
                // Looked up once, HKCU first and then HKLM; any nonzero DWORD means true, and an
                // absent value gives false.
                if (m_pbDebug == null)
                    m_pbDebug = (ReadDWORDOptionCULM("Debug", 0) != 0);
                return m_pbDebug.Value;
            }
            set
            {
                // Setting through the property always saves to HKCU as well.
                IsDebug_SetEx(value);
            }
        }

        /// <summary>
        /// Null clears the cache so the next IsDebug read goes back to the registry. With
        /// bSave2Registry false only the in-memory flag changes. Writes go to HKCU only, while
        /// reads also consult HKLM, so a machine-wide value is seen only while HKCU has none.
        /// </summary>
        public void IsDebug_SetEx(bool? pbValue, bool bSave2Registry = true)
        {
            if(pbValue == null)
            {
                m_pbDebug = null;
                return;
            }

            m_pbDebug = pbValue.Value;
            if (bSave2Registry)
                WriteDWORDOptionCU("Debug", m_pbDebug.Value ? 1 : 0);
        }

        public bool IsRunningAsAdmin
        {
            get
            {
                // Queries the current Windows identity's membership in the built-in Administrators
                // role.
                if (m_pbRunningAsAdmin == null)
                {
                    bool bIsAdmin = false;
                    try
                    {
                        WindowsIdentity identity = WindowsIdentity.GetCurrent();
                        WindowsPrincipal principal = new WindowsPrincipal(identity);
                        bIsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    }
                    catch (Exception exc)
                    {
                        // A failed check is logged and cached as false, so it is not retried
                        // during the process.
                        Log.Error("Options.IsRunningAsAdmin.get", exc);
                    }
                    m_pbRunningAsAdmin = bIsAdmin;
                }
                return m_pbRunningAsAdmin.Value;
            }
        }

        public string BuyOnlineUrl
        {
            get
            {
                // Built on every read; LangID goes to the registry each time, so a language change
                // shows up at once.
                return "http://www.bravebex.example/purchase_" + this.ProductShortName + ".asp?lang=" + this.LangID;
            }
        }

        public string ProductShortName
        {
            get
            {
                return m_sProductShortName;
            }
        }

        public string ProductLongName
        {
            get
            {
                // Resolved once: the file's product name when version info exists, otherwise the
                // short name.
                if (m_sProductLongName == null)
                {
                    if (VersionInfo == null)
                        m_sProductLongName = ProductShortName;
                    else
                        m_sProductLongName = VersionInfo.ProductName;
                }
                return m_sProductLongName;
            }
        }

        public string CompanyShortName
        {
            get
            {
                return m_sCompanyShortName;
            }
        }

        public string CompanyLongName
        {
            get
            {
                // Same once-only resolution as ProductLongName, using the file's company name.
                if (m_sCompanyLongName == null)
                {
                    if (VersionInfo == null)
                        m_sCompanyLongName = CompanyShortName;
                    else
                        m_sCompanyLongName = VersionInfo.CompanyName;
                }
                return m_sCompanyLongName;
            }
        }

        public string RegPath
        {
            get
            {
                // Default when none was given: company X and product Y give Software\X\Y, relative
                // to whichever hive the helper opens. The result is cached in the field.
                if (string.IsNullOrEmpty(m_sRegPath))
                    m_sRegPath = @"Software\" + this.CompanyShortName + @"\" + this.ProductShortName;
                return m_sRegPath;
            }
        }


        public string LangID
        {
            get
            {
                // HKCU, then HKLM, then "EN"; an empty string in HKCU counts as unset.
                return this.ReadStringOptionCULM("LANG", "EN");
            }
            set
            {
                this.WriteStringOptionCU("LANG", value);
            }
        }

        public string LangFilename
        {
            get
            {
                // Read from HKCU only; an empty string when unset.
                return this.ReadStringOptionCU("LANG_", "");
            }
            set
            {
                this.WriteStringOptionCU("LANG_", value);
            }
        }

        public string UserGUID
        {
            get
            {
                // Only read here; nothing in this class writes the GUID value.
                return this.ReadStringOptionCU("GUID", "");
            }
        }

        public Icon MainIcon
        {
            get { return m_icoMain; }
            set { m_icoMain = value; }
        }

        public Icon MainIcon16x16
        {
            get { return GetMainIcon(16, 16); }
        }

        public Icon MainIcon32x32
        {
            get { return GetMainIcon(32, 32); }
        }

        /// <summary>
        /// Returns the stored icon itself when it already has the requested size, otherwise a new
        /// Icon object at that size on each call.
        /// </summary>
        private Icon GetMainIcon(int width, int height)
        {
            if (m_icoMain.Width == width && m_icoMain.Height == height)
                return m_icoMain;
            return new Icon(m_icoMain, width, height);
        }

        /// <summary>
        /// Reads the default value of the CurVer key under HKEY_CLASSES_ROOT and returns the number
        /// after its last dot, so a value ending in ".16" gives 16. Returns 0 when the key, the
        /// value or the dot is missing, or the tail is not an integer. It also returns 0 when
        /// anything throws, since every exception is swallowed.
        /// </summary>
        public int ReadOutlookVersion()
        {
            int nOutlookVersion = 0;
            try
            {
                RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer");
                if (rk != null)
                {
                    string s = (string)rk.GetValue("");
                    int pos = s.LastIndexOf('.');
                    if (pos != -1)
                    {
                        s = s.Substring(pos + 1);
                        int.TryParse(s, out nOutlookVersion);
                    }
                }
            }
            catch
            {
            }
            return nOutlookVersion;
        }

        protected int ReadDWORDOptionCU(string strName, int dwDefault, string regPath = null) { return this.ReadDWORDOption_(Registry.CurrentUser, strName, dwDefault, regPath); }
        protected int ReadDWORDOptionLM(string strName, int dwDefault, string regPath = null) { return this.ReadDWORDOption_(Registry.LocalMachine, strName, dwDefault, regPath); }
        /// <summary>
        /// Unlike the string form, a stored 0 in HKCU counts as found and hides any HKLM value.
        /// </summary>
        protected int ReadDWORDOptionCULM(string strName, int dwDefault, string regPath = null)
        {
            // сначала проверим в HKCU
            int? nValue;
            nValue = this.ReadDWORDOption__(Registry.CurrentUser, strName, regPath);

            // если не нашли, то проверим в HKLM
            if (!nValue.HasValue)
                nValue = this.ReadDWORDOption__(Registry.LocalMachine, strName, regPath);

            // если не нашли нигде вернем значение по умолчанию
            if (!nValue.HasValue)
                return dwDefault;

            return nValue.Value;
        }

        /// <summary>
        /// Single-hive read that turns an absent result into dwDefault.
        /// </summary>
        private int ReadDWORDOption_(RegistryKey rkRoot, string regName, int dwDefault, string regPath)
        {
            int? nValue = this.ReadDWORDOption__(rkRoot, regName, regPath);
            if (!nValue.HasValue)
                return dwDefault;

            return nValue.Value;
        }

        /// <summary>
        /// Returns null rather than a default so callers can tell an absent value from a stored
        /// one. The key is opened read-only. The cast to int throws for a value of another kind,
        /// such as a string; that is logged and reported as absent, the same as a missing key or
        /// value.
        /// </summary>
        private int? ReadDWORDOption__(RegistryKey rkRoot, string regName, string regPath)
        {
            int? nValue = null;

            RegistryKey rk = null;

            try
            {
                // A null or empty path means the class's own RegPath; every helper below follows
                // the same rule.
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.OpenSubKey(regPath);
                if (rk == null)
                    return null;

                object oValue = rk.GetValue(regName);
                if (oValue == null)
                    return null;

                nValue = (int)oValue;
            }
            catch (Exception exc)
            {
                Log.Error("Options._ReadDWORDOption", exc, (regPath ?? "") + @"\" + (regName ?? ""));
                nValue = null;
            }
            finally
            {
                // Disposed on every path, including the early returns inside try.
                if (rk != null)
                    rk.Dispose();
            }

            return nValue;

        }

        protected bool WriteDWORDOptionCU(string strName, int dwValue, string regPath = null) { return this.WriteDWORDOption_(Registry.CurrentUser, strName, dwValue, regPath); }
        protected bool WriteDWORDOptionLM(string strName, int dwValue, string regPath = null) { return this.WriteDWORDOption_(Registry.LocalMachine, strName, dwValue, regPath); }

        /// <summary>
        /// CreateSubKey opens the key for writing and creates any missing part of the path, so the
        /// first write builds the key. Failures, such as lacking rights on HKLM, are logged and
        /// give false.
        /// </summary>
        private bool WriteDWORDOption_(RegistryKey rkRoot, string regName, int dwValue, string regPath)
        {
            RegistryKey rk = null;
            try
            {
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.CreateSubKey(regPath);
                rk.SetValue(regName, dwValue, RegistryValueKind.DWord);
            }
            catch (Exception exc)
            {
                Log.Error("Options.WriteDWORDOption_", exc, (regPath ?? "") + @"\" + (regName ?? ""));
                return false;
            }
            finally
            {
                if (rk != null)
                    rk.Dispose();
            }

            return true;
        }

        protected string ReadStringOptionCU(string sName, string sDefault = null, string regPath = null) { return this.ReadStringOption_(Registry.CurrentUser, sName, sDefault, regPath); }
        protected string ReadStringOptionLM(string sName, string sDefault = null, string regPath = null) { return this.ReadStringOption_(Registry.LocalMachine, sName, sDefault, regPath); }
        /// <summary>
        /// An empty HKCU string is treated like a missing one, so it cannot override HKLM or the
        /// default.
        /// </summary>
        protected string ReadStringOptionCULM(string sName, string sDefault, string regPath = null)
        {
            // сначала проверим в HKCU
            string sValue = this.ReadStringOptionCU(sName, "", regPath);
            // если не нашли, то проверим в HKLM
            if (string.IsNullOrEmpty(sValue))
                sValue = this.ReadStringOptionLM(sName, "", regPath);
            // если не нашли нигде вернем значение по умолчанию
            if (string.IsNullOrEmpty(sValue))
                return sDefault;
            return sValue;
        }

        /// <summary>
        /// A missing key leaves sDefault in place, and GetValue with sDefault covers a missing
        /// value. A value of a non-string kind makes the cast throw; that is logged and also yields
        /// sDefault.
        /// </summary>
        private string ReadStringOption_(RegistryKey rkRoot, string regName, string sDefault, string regPath)
        {
            string sValue = sDefault;
            RegistryKey rk = null;
            try
            {
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.OpenSubKey(regPath);
                if (rk != null)
                    sValue = (string)rk.GetValue(regName, sDefault);
            }
            catch (Exception exc)
            {
                Log.Error("Options.ReadStringOption_", exc, (regPath ?? "") + @"\" + (regName ?? ""));
                sValue = sDefault;
            }
            finally
            {
                if (rk != null)
                    rk.Dispose();
            }
            return sValue;
        }

        protected bool WriteStringOptionCU(string strName, string sValue, string regPath = null)
        {
            return this.WriteStringOption_(Registry.CurrentUser, strName, sValue, regPath);
        }

        protected bool WriteStringOptionLM(string strName, string sValue, string regPath = null)
        {
            return this.WriteStringOption_(Registry.LocalMachine, strName, sValue, regPath);
        }

        private bool WriteStringOption_(RegistryKey rkRoot, string regName, string sValue, string regPath)
        {
            RegistryKey rk = null;
            try
            {
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.CreateSubKey(regPath);
                // Stored as REG_SZ; the key is created when missing, as in the DWORD writer.
                rk.SetValue(regName, sValue, RegistryValueKind.String);
            }
            catch (Exception exc)
            {
                Log.Error("Options.WriteStringOption_", exc, (regPath ?? "") + @"\" + (regName ?? ""));
                return false;
            }
            finally
            {
                if (rk != null)
                    rk.Dispose();
            }

            return true;
        }

        protected string[] ReadMultiStringOptionCU(string name, string regPath = null) { return this.ReadMultiStringOption_(Registry.CurrentUser, name, regPath); }
        protected string[] ReadMultiStringOptionLM(string name, string regPath = null) { return this.ReadMultiStringOption_(Registry.LocalMachine, name, regPath); }
        /// <summary>
        /// Falls back to HKLM only on null; an empty array stored in HKCU is returned as is.
        /// </summary>
        protected string[] ReadMultiStringOptionCULM(string name, string regPath = null)
        {
            // сначала проверим в HKCU
            string[] values = this.ReadMultiStringOptionCU(name, regPath);
            // если не нашли, то проверим в HKLM
            if (values == null)
                values = this.ReadMultiStringOptionLM(name, regPath);
            return values;
        }

        /// <summary>
        /// Null when the key or value is missing; a value that is not a multi-string fails the
        /// cast, is logged and also gives null.
        /// </summary>
        private string[] ReadMultiStringOption_(RegistryKey rkRoot, string regName, string regPath)
        {
            string[] aValue = null;
            RegistryKey rk = null;
            try
            {
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.OpenSubKey(regPath);
                if (rk != null)
                    aValue = (string[])rk.GetValue(regName);
            }
            catch (Exception exc)
            {
                Log.Error("Options.ReadMultiStringOption_", exc, (regPath ?? "") + @"\" + (regName ?? ""));
                aValue = null;
            }
            finally
            {
                if (rk != null)
                    rk.Dispose();
            }
            return aValue;
        }

        protected bool WriteMultiStringOptionCU(string name, string[] value, string regPath = null)
        {
            return this.WriteMultiStringOption_(Registry.CurrentUser, name, value, regPath);
        }

        protected bool WriteMultiStringOptionLM(string name, string[] value, string regPath = null)
        {
            return this.WriteMultiStringOption_(Registry.LocalMachine, name, value, regPath);
        }

        /// <summary>
        /// Writes value as REG_MULTI_SZ, creating the key if needed; returns false after logging
        /// when anything throws.
        /// </summary>
        private bool WriteMultiStringOption_(RegistryKey rkRoot, string name, string[] value, string regPath)
        {
            RegistryKey rk = null;
            try
            {
                if (string.IsNullOrEmpty(regPath))
                    regPath = RegPath;
                rk = rkRoot.CreateSubKey(regPath);
                rk.SetValue(name, value, RegistryValueKind.MultiString);
            }
            catch (Exception exc)
            {
                Log.Error("Options.WriteMultiStringOption_", exc, (regPath ?? "") + @"\" + (name ?? ""));
                return false;
            }
            finally
            {
                if (rk != null)
                    rk.Dispose();
            }

            return true;
        }

    }
}
