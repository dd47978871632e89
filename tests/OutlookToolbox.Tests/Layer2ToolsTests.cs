/*
 * Lays out a minimal Outlook installation in the registry for each test: the Outlook.Application
 * CurVer value set to version 16, and an App Paths entry pointing at an empty OUTLOOK.EXE in a
 * temporary directory. Tests add an Office uninstall entry to get its repair command, write an
 * AppCompatFlags layer value to switch visual styles, and look for SCANPST.EXE in Outlook's
 * directory. Dispose removes the keys, the uninstall entries and the layer value that may have
 * been written, and then the directory.
 */
using System;
using System.IO;
using Microsoft.Win32;
using OLToolbox.Layers;
using Xunit;

namespace OutlookToolbox.Tests
{
    /// <summary>The Layer 2 tools past their licence check, on a registry the test lays out and removes.</summary>
    public class Layer2ToolsTests : IDisposable
    {
        const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
        const string CURVER = @"Outlook.Application\CurVer";
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const string SETUP = "\"C:\\Program Files\\Common Files\\Microsoft Shared\\OFFICE16\\Office Setup Controller\\setup.exe\"";
        const string LAYERS = @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";
        readonly string m_sDir = Path.Combine(Path.GetTempPath(), "OutlookToolbox.Tests." + Guid.NewGuid().ToString("N"));
        readonly string m_sOutlook;

        public Layer2ToolsTests()
        {
            Directory.CreateDirectory(m_sDir);
            m_sOutlook = Path.Combine(m_sDir, "OUTLOOK.EXE");
            File.WriteAllText(m_sOutlook, "");
            using (var rk = Registry.ClassesRoot.CreateSubKey(CURVER))
                rk.SetValue("", "Outlook.Application.16");
            using (var rk = Registry.LocalMachine.CreateSubKey(APP_PATHS))
                rk.SetValue("", m_sOutlook);
        }

        public void Dispose()
        {
            // Deletes the whole Outlook.Application tree, including anything else under it, not
            // only CurVer.
            Registry.ClassesRoot.DeleteSubKeyTree(@"Outlook.Application", false);
            Registry.LocalMachine.DeleteSubKeyTree(APP_PATHS, false);
            foreach (string sKey in new[] { "Office16.PROPLUS (OutlookToolbox.Tests)", "O365ProPlusRetail - en-us (OutlookToolbox.Tests)" })
                Registry.LocalMachine.DeleteSubKeyTree(UNINSTALL + sKey, false);
            using (var rk = Registry.CurrentUser.OpenSubKey(LAYERS, true))
                rk?.DeleteValue(m_sOutlook, false);
            Directory.Delete(m_sDir, true);
        }

        [Theory]
        [InlineData(SETUP + " /modify PROPLUS /dll OSETUP.DLL", "Office16.PROPLUS (OutlookToolbox.Tests)", SETUP + " /repair PROPLUS /dll OSETUP.DLL")]
        [InlineData("\"C:\\C2R\\OfficeClickToRun.exe\" scenario=Repair platform=x64 culture=en-us RepairType=FullRepair", "O365ProPlusRetail - en-us (OutlookToolbox.Tests)", "\"C:\\C2R\\OfficeClickToRun.exe\" scenario=Repair platform=x64 culture=en-us RepairType=QuickRepair")]
        public void RepairOffice_PicksTheRepairCommandOfTheOfficeEntry(string sModifyPath, string sKey, string sRepair)
        {
            // With no Office uninstall entry yet, nothing is found to repair.
            Assert.Null(Layer2Tools.GetOfficeToRepair());

            using (var rk = Registry.LocalMachine.CreateSubKey(UNINSTALL + sKey))
            {
                rk.SetValue("DisplayName", "Microsoft Office Professional Plus 2016");
                rk.SetValue("Publisher", "Microsoft Corporation");
                rk.SetValue("UninstallString", SETUP + " /uninstall");
                rk.SetValue("ModifyPath", sModifyPath);
                // Only the setup.exe case gets a ProductCodes multi-string value; the click-to-run
                // case has none.
                if (sModifyPath.Contains("setup.exe"))
                    rk.SetValue("ProductCodes", new[] { "{90160000-0011-0000-0000-0000000FF1CE}" }, RegistryValueKind.MultiString);
            }

            var entry = Layer2Tools.GetOfficeToRepair();
            // The modify command turns into a repair: /modify becomes /repair for setup.exe, and
            // RepairType=FullRepair becomes QuickRepair for click-to-run.
            Assert.Equal(sRepair, entry.RepairOfficePath);
            Assert.Equal("Microsoft Office Professional Plus 2016", entry.DisplayName);
        }

        [Fact]
        public void OutlookVisualStyle_IsWrittenAndReadBackKeepingOtherLayers()
        {
            // With no layer value for Outlook, visual styles count as enabled.
            Assert.True(Layer2Tools.IsOutlookVisualStyleEnabled);
            using (var rk = Registry.CurrentUser.CreateSubKey(LAYERS))
                rk.SetValue(m_sOutlook, "~ HIGHDPIAWARE");

            // Turning styles off appends DISABLETHEMES after the existing flags. Turning them back
            // on removes only that flag, so "~ HIGHDPIAWARE" comes back unchanged.
            Assert.True(Layer2Tools.SetOutlookVisualStyle(false));
            Assert.False(Layer2Tools.IsOutlookVisualStyleEnabled);
            using (var rk = Registry.CurrentUser.OpenSubKey(LAYERS))
                Assert.Equal("~ HIGHDPIAWARE DISABLETHEMES", rk.GetValue(m_sOutlook));

            Assert.True(Layer2Tools.SetOutlookVisualStyle(true));
            Assert.True(Layer2Tools.IsOutlookVisualStyleEnabled);
            using (var rk = Registry.CurrentUser.OpenSubKey(LAYERS))
                Assert.Equal("~ HIGHDPIAWARE", rk.GetValue(m_sOutlook));
        }

        [Fact]
        public void MissingScanPstOrClickToRunClient_StartsNothing()
        {
            string sPst = Path.Combine(m_sDir, "Outlook.pst");
            File.WriteAllText(sPst, "");

            // No SCANPST.EXE exists yet, so no path is found, no scan starts, and the Office
            // update also starts nothing.
            Assert.Null(Layer2Tools.GetScanPstPath());
            Assert.Null(Layer2Tools.StartScanPst(sPst));
            Assert.Null(Layer2Tools.StartUpdateOffice());

            // Once an empty SCANPST.EXE sits in the directory that App Paths gives for Outlook,
            // its path is returned.
            File.WriteAllText(Path.Combine(m_sDir, "SCANPST.EXE"), "");
            Assert.Equal(Path.Combine(m_sDir, "SCANPST.EXE"), Layer2Tools.GetScanPstPath());
        }
    }
}
