/*
 * Exercises OutlookInfo and WinapiTools against registry values and a temp folder that each test
 * writes itself. Set records the first missing key of each path and refuses a path the machine
 * already fully has, so Dispose deletes only keys the test created: in reverse order, then the
 * folder. Install fakes an Outlook 16 on disk and in the registry, found either through App Paths
 * or the Office InstallRoot. xUnit builds a new instance per test, so each test gets its own id,
 * folder and key list. The first test expects a machine with no Outlook registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JaldaRel;
using Microsoft.Win32;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class OutlookInfoTests : IDisposable
    {
        /// <summary>
        /// Only Office 16.0 keys are written, which is why every test expects Version 16.
        /// </summary>
        const string OFFICE16 = @"SOFTWARE\Microsoft\Office\16.0\Outlook";
        const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
        const string C2R = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";
        const string ADDINS = @"Software\Microsoft\Office\Outlook\Addins\";
        static readonly RegistryKey CR = Registry.ClassesRoot, LM = Registry.LocalMachine, CU = Registry.CurrentUser;

        /// <summary>
        /// The id also prefixes the add-in ProgIDs, so the add-in test can filter out any real
        /// add-ins.
        /// </summary>
        readonly string m_sId = "outlookinfotests" + Guid.NewGuid().ToString("N");    // lower case, as Mono's registry gives key names
        readonly string m_sDir;
        /// <summary>
        /// Root and subkey of each key Set created, in creation order.
        /// </summary>
        readonly List<KeyValuePair<RegistryKey, string>> m_created = new List<KeyValuePair<RegistryKey, string>>();

        public OutlookInfoTests() { m_sDir = Path.Combine(Path.GetTempPath(), m_sId); }

        public void Dispose()
        {
            // The false argument makes an already missing key no error.
            for (int i = m_created.Count - 1; i >= 0; i--)
                m_created[i].Key.DeleteSubKeyTree(m_created[i].Value, false);
            if (Directory.Exists(m_sDir))
                Directory.Delete(m_sDir, true);
        }

        // Sets a value. Dispose removes the first key of the path that the machine lacked; a key the machine had is never written.
        void Set(RegistryKey root, string sPath, string sName, object value)
        {
            // A key recorded earlier already covers this path, so nothing new needs recording. A
            // backslash is appended to both sides so that Addins\x does not count as covering
            // Addins\xy; case is ignored as in registry names.
            if (!m_created.Any(c => c.Key == root && (sPath + @"\").StartsWith(c.Value + @"\", StringComparison.OrdinalIgnoreCase)))
            {
                // Walks the path one segment at a time and stops at the first segment that does
                // not open. For example, with Outlook.Application\CurVer on a machine without
                // Outlook.Application, sTop stays Outlook.Application and that key is recorded.
                string sTop = null;
                foreach (string s in sPath.Split('\\'))
                    using (var rk = root.OpenSubKey(sTop = (sTop == null ? s : sTop + @"\" + s)))
                        if (rk == null)
                            break;
                // If the loop never broke, sTop is the whole path and it exists, so the value
                // would land in a real key; the test throws instead.
                using (var rk = root.OpenSubKey(sTop))
                    if (rk != null)
                        throw new InvalidOperationException("The machine has " + root.Name + @"\" + sPath);
                m_created.Add(new KeyValuePair<RegistryKey, string>(root, sTop));
            }
            // CreateSubKey creates every missing level; a null name is turned into "", the default
            // value.
            using (var rk = root.CreateSubKey(sPath))
                rk.SetValue(sName ?? "", value);
        }

        // Registers Outlook 16; OUTLOOK.EXE is a copy of an assembly, for a real file version
        string Install(string sBitness, bool bAppPaths)
        {
            // File.Copy throws if OUTLOOK.EXE already exists, so Install can run only once per
            // test.
            Directory.CreateDirectory(m_sDir);
            string sExe = Path.Combine(m_sDir, "OUTLOOK.EXE");
            File.Copy(typeof(Assert).Assembly.Location, sExe);
            File.WriteAllText(Path.Combine(m_sDir, "MLCFG32.CPL"), "");

            // CurVer names the version. App Paths or InstallRoot\Path is the route by which the
            // exe is found.
            Set(CR, @"Outlook.Application\CurVer", null, "Outlook.Application.16");
            if (bAppPaths)
                Set(LM, APP_PATHS, null, sExe);
            else
                Set(LM, OFFICE16 + @"\InstallRoot", "Path", m_sDir);
            // A null bitness writes no Bitness value; the ClickToRun test relies on this so
            // Bitness comes from Platform.
            if (sBitness != null)
                Set(LM, OFFICE16, "Bitness", sBitness);
            return sExe;
        }

        [Fact]
        public void NotInstalled_WithoutOutlookExe()
        {
            Assert.False(OutlookInfo.IsInstalled);
            Assert.Equal(0, OutlookInfo.Version);
            Assert.Null(OutlookInfo.MailCplPath);
            Assert.False(OutlookInfo.IsOutlookClick2Run());
            Assert.Equal("", OutlookInfo.GetInfo());

            Set(CR, @"Outlook.Application\CurVer", null, "Outlook.Application.16");
            Set(LM, APP_PATHS, null, Path.Combine(m_sDir, "OUTLOOK.EXE"));
            Assert.Equal(16, OutlookInfo.Version);
            Assert.False(OutlookInfo.IsInstalled);
        }

        [Theory]
        [InlineData("x64", true, 64)]
        [InlineData("x86", false, 32)]
        public void Installed_FoundByAppPathsOrInstallRoot(string sBitness, bool bAppPaths, int nBitness)
        {
            // Bitness "x64" maps to 64 and "x86" to 32. The minor, build and private parts come
            // from the copied assembly's file version. GetInfo prints one line per entry: the name
            // padded to 20 columns, then "= ", with CurVer and LocalServer32 quoted but not CLSID.
            string sExe = Install(sBitness, bAppPaths);
            string sCLSID = Guid.NewGuid().ToString("B");
            Set(CR, @"Outlook.Application\CLSID", null, sCLSID);
            Set(CR, @"CLSID\" + sCLSID + @"\LocalServer32", null, sExe);
            var fvi = FileVersionInfo.GetVersionInfo(sExe);

            Assert.True(OutlookInfo.IsInstalled);
            Assert.Equal(16, OutlookInfo.Version);
            Assert.Equal(2016, OutlookInfo.VersionYear);
            Assert.Equal(nBitness, OutlookInfo.Bitness);
            Assert.Equal(new[] { fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart }, new[] { OutlookInfo.MinorVersion, OutlookInfo.BuildVersion, OutlookInfo.PrivateVersion });
            Assert.Equal(Path.Combine(m_sDir, "MLCFG32.CPL"), OutlookInfo.MailCplPath);
            Assert.False(OutlookInfo.IsOutlookClick2Run());
            Assert.Equal("CurVer              = \"Outlook.Application.16\"\r\nCLSID               = " + sCLSID + "\r\nLocalServer32       = \"" + sExe + "\"", OutlookInfo.GetInfo());
        }

        [Theory]
        [InlineData("O365ProPlusRetail", "", true, 2016)]
        [InlineData("ProPlus2021Volume,VisioPro2024Volume", "", true, 2021)]
        [InlineData("O365ProPlusRetail", "-other", false, 2016)]
        public void ClickToRun_WhenOutlookLiesInTheC2ROffice(string sIDs, string sElsewhere, bool bC2R, int nYear)
        {
            // Outlook counts as Click-to-Run only when the C2R InstallationPath is its folder; the
            // "-other" suffix breaks that match. The year comes from ProductReleaseIDs (O365 gives
            // 2016, ProPlus2021Volume gives 2021), and VersionIsO365 needs both C2R and an O365
            // ID.
            Install(null, true);
            Set(LM, C2R, "Platform", "x64");
            Set(LM, C2R, "VersionToReport", "16.0.17328.20162");
            Set(LM, C2R, "InstallationPath", m_sDir + sElsewhere);
            Set(LM, C2R, "ProductReleaseIDs", sIDs);     // as OfficeInfo spells it: value names are case-sensitive on Mono

            Assert.Equal(bC2R, OutlookInfo.IsOutlookClick2Run(0));
            // Asking about version 15 is false even when 16 is Click-to-Run.
            Assert.False(OutlookInfo.IsOutlookClick2Run(15));
            Assert.Equal(bC2R && sIDs.StartsWith("O365"), OutlookInfo.VersionIsO365);
            Assert.Equal(nYear, OutlookInfo.VersionYear);
            // Without C2R and without a Bitness value, Bitness is 0 on a 64-bit OS and 32
            // otherwise.
            Assert.Equal(bC2R ? 64 : Environment.Is64BitOperatingSystem ? 0 : 32, OutlookInfo.Bitness);   // from Platform
        }

        [Fact]
        public void Addins_OfHkcuAndHklmComePairedByProgIdWithTheirDll()
        {
            // A is registered under both HKCU and HKLM with different LoadBehavior values; B only
            // under HKLM with a Description and no FriendlyName.
            string sA = m_sId + ".a", sB = m_sId + ".b", sCLSID = Guid.NewGuid().ToString("B");
            Set(CU, ADDINS + sA, "LoadBehavior", 3);
            Set(LM, ADDINS + sA, "FriendlyName", "A");
            Set(LM, ADDINS + sA, "LoadBehavior", 2);
            Set(LM, ADDINS + sB, "Description", "B");
            Set(CR, sA + @"\CLSID", null, sCLSID);
            Set(CR, @"CLSID\" + sCLSID + @"\InprocServer32", null, @"C:\A\A.dll");

            // Filtering on the id keeps out add-ins the machine really has.
            var ar = OutlookInfo.GetAddinsSettings(null, true).Where(o => o.RegKey.StartsWith(m_sId)).ToList();

            // HKCU entries come first, then HKLM, one entry per root. Missing values read as
            // empty, so B shows two spaces before its Description.
            Assert.Equal(new[] { "HKCU " + sA + " 3 ", "HKLM " + sA + " 2 A", "HKLM " + sB + "  B" }, ar.Select(o => o.RegRoot + " " + o.RegKey + " " + o.LoadBehavior + " " + o.FriendlyName + o.Description));
            // The DLL is found through ProgID to CLSID to InprocServer32; B has no CLSID key, so
            // it gets null.
            Assert.Equal(@"C:\A\A.dll", ar[0].GetInprocServer32(true));
            Assert.Equal(@"C:\A\A.dll", ar[1].GetInprocServer32(false));
            Assert.Null(ar[2].GetInprocServer32(true));
            // Looking up sA with false returns only the HKCU entry.
            Assert.Equal(OutlookInfo.ERegRoot.HKCU, OutlookInfo.GetAddinsSettings(sA, false).Single().RegRoot);
        }

        [Fact]
        public void WindowsDisplayVersion_PrefersDisplayVersionOverReleaseId()
        {
            // Set throws if the machine already has this key, so this test can only pass where
            // Windows NT\CurrentVersion is absent.
            const string NT = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            Set(LM, NT, "ProductName", "Windows 10 Pro");
            Set(LM, NT, "CurrentBuildNumber", "22631");
            Set(LM, NT, "ReleaseId", "2009");
            Set(LM, NT, "DisplayVersion", "23H2");
            Set(LM, NT, "UBR", 3007);

            string sName, sBuild, sRelease, sUbr;
            // DisplayVersion is returned in place of ReleaseId, and UBR, written as a number,
            // comes back as text.
            Assert.True(WinapiTools.GetWindowsDisplayVersion(out sName, out sBuild, out sRelease, out sUbr));
            Assert.Equal(new[] { "Windows 10 Pro", "22631", "23H2", "3007" }, new[] { sName, sBuild, sRelease, sUbr });
        }
    }
}
