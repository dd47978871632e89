/*
 * Checks how OfficeInfo parses Office product GUIDs and how it reads Office entries from the HKLM
 * Uninstall key. Each test's keys get a random suffix so they stay apart from real entries; they
 * are recorded in m_written and deleted in Dispose. Entries writes one key with the values an
 * Office installer leaves. It returns only the matching entries that the repair filter lets
 * through, compared without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using static JaldaRel.OfficeInfo;

namespace OutlookToolbox.Tests
{
    public class OfficeInfoTests : IDisposable
    {
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const string SETUP = @"C:\Program Files\Common Files\Microsoft Shared\OFFICE16\Office Setup Controller\setup.exe";
        const string C2R = @"C:\Program Files\Common Files\Microsoft Shared\ClickToRun\OfficeClickToRun.exe";
        readonly string m_sTest = " (test " + Guid.NewGuid().ToString("N") + ")";
        readonly List<string> m_written = new List<string>();

        public void Dispose()
        {
            foreach (string sKey in m_written)
                Registry.LocalMachine.DeleteSubKeyTree(UNINSTALL + sKey, false);
        }

        // Lays out HKLM Uninstall\<sKey> and returns the Office entries found for it (Mono has one registry view, so the x86 and x64 passes both see it, and it lower-cases key names).
        List<COfficeUninstallEntry> Entries(string sKey, string sModifyPath, string[] aProductCodes = null)
        {
            // The same suffix also goes into DisplayName, so each entry belongs to this test
            // instance only.
            sKey += m_sTest;
            m_written.Add(sKey);
            using (var rk = Registry.LocalMachine.CreateSubKey(UNINSTALL + sKey))
            {
                rk.SetValue("DisplayName", "Microsoft Office" + m_sTest);
                rk.SetValue("Publisher", "Microsoft Corporation");
                rk.SetValue("UninstallString", "\"" + SETUP + "\" /uninstall");
                rk.SetValue("ModifyPath", sModifyPath);
                if (aProductCodes != null)
                    rk.SetValue("ProductCodes", aProductCodes, RegistryValueKind.MultiString);
            }
            // Only entries that pass the Default4Repair filter come back, so the list can be empty
            // even though the key exists.
            return GetOfficeUninstallEntries(EUninstallEntryFilter.Default4Repair).Where(e => string.Equals(e.KeyName, sKey, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        [Fact]
        public void ParseOfficeGUID_ReadsVersionProductLanguageAndBitness()
        {
            Assert.True(ParseOfficeGUID("{90160000-001A-0409-1000-0000000FF1CE}", out var eRelease, out var eType, out int nMajor, out int nMinor, out var eProduct, out int nLCID, out int nBitness, out bool bDebug));
            // Comparing two object arrays checks all eight out values in one assertion. Each value
            // is boxed, so 0x409 and 64 must match as ints.
            Assert.Equal(new object[] { EOfficeReleaseVersion.RTM, EOfficeReleaseType.VL, 16, 0, EOfficeProductID.Outlook, 0x409, 64, false },
                new object[] { eRelease, eType, nMajor, nMinor, eProduct, nLCID, nBitness, bDebug });

            // The optional second argument ties the check to one version: this GUID is accepted
            // for 15 and refused for 16.
            Assert.True(IsOfficeGUID("{90150000-0011-0000-0000-0000000FF1CE}", 15));
            Assert.False(IsOfficeGUID("{90150000-0011-0000-0000-0000000FF1CE}", 16));
            Assert.False(IsOfficeGUID("{90160000-0011-0000-1000-000000000000}"));
            Assert.False(IsOfficeGUID("no guid"));
        }

        [Fact]
        public void StandardOffice_RepairsWithSetupRepairInsteadOfModify()
        {
            var e = Entries("Office16.PROPLUS", "\"" + SETUP + "\" /modify PROPLUS /dll OSETUP.DLL",
                new[] { "{90160000-0011-0000-0000-0000000FF1CE}", "{90160000-001A-0000-0000-0000000FF1CE}" }).First();

            Assert.False(e.IsC2ROffice);
            Assert.True(e.HasOutlook);
            Assert.Equal("PROPLUS", e.StandardOffice_ProductID);
            // The repair command is the modify command with /modify turned into /repair; the
            // product id and the /dll part stay as they were.
            Assert.Equal("\"" + SETUP + "\" /repair PROPLUS /dll OSETUP.DLL", e.RepairOfficePath);
        }

        [Fact]
        public void ClickToRunOffice_RepairsWithQuickRepair()
        {
            var e = Entries("O365ProPlusRetail - en-us", "\"" + C2R + "\" scenario=Repair platform=x64 culture=en-us RepairType=FullRepair").First();

            Assert.True(e.IsC2ROffice);
            // HasOutlook stays null for this entry, which has no ProductCodes value.
            Assert.Null(e.HasOutlook);
            Assert.Equal("\"" + C2R + "\" scenario=Repair platform=x64 culture=en-us RepairType=QuickRepair", e.RepairOfficePath);
            Assert.Equal(e.RepairOfficePath, e.C2ROffice_QuickRepairPath);
            Assert.Equal("\"" + C2R + "\" scenario=Repair platform=x64 culture=en-us RepairType=FullRepair", e.C2ROffice_FullRepairPath);
            // The bitness is x64, which matches platform=x64 in the command line.
            Assert.Equal(EUninstallEntryBitness.x64, e.eBitnessReal);
        }

        [Fact]
        public void EntriesWithoutAnOfficeRepair_AreSkipped()
        {
            // Neither a click-to-run command with scenario=install nor a /modify command on
            // another setup.exe path gives a repair entry.
            Assert.Empty(Entries("O365 no repair", "\"" + C2R + "\" scenario=install"));
            Assert.Empty(Entries("Office16.OTHER", "\"C:\\Setup\\setup.exe\" /modify OTHER", new[] { "{90160000-0011-0000-0000-0000000FF1CE}" }));

            // The Default filter still lists both skipped keys. Key names are lower-cased on both
            // sides before they are compared.
            var keys = GetOfficeUninstallEntries(EUninstallEntryFilter.Default).Select(e => e.KeyName.ToLower()).ToList();
            Assert.All(m_written, sKey => Assert.Contains(sKey.ToLower(), keys));
        }
    }
}
