/*
 * Starts Office and Outlook repair tools and switches Outlook's visual-style compatibility flag on
 * or off. Each public entry point takes an owner window and returns early unless
 * Globals.IsActivatedOrTrial passes. It then calls an internal Start or Set method, which finds
 * its target: an Office uninstall entry, the Click-to-Run client, SCANPST.EXE next to OUTLOOK.EXE,
 * or this user's AppCompatFlags Layers value. That method launches the target or writes the value.
 * An analytics event is posted only when a process is returned or the registry write succeeds.
 * Layer2VM also calls the Get and Is members to decide which items to show, so a null result from
 * them means "not available".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using JaldaRel;
using Microsoft.Win32;

namespace OLToolbox.Layers
{
    /// <summary>
    /// The Layer 2 tools that repair and tune Office and Outlook: Repair Office, Update Office, Repair PST and
    /// Outlook's visual style. Each runs behind the licence check; the parts that need no WPF are internal.
    /// </summary>
    internal static class Layer2Tools
    {
        /// <summary>
        /// Prefix for log source names, such as "Layer2Tools.SetOutlookVisualStyle".
        /// </summary>
        const string MODULENAME = "Layer2Tools";
        const string SCANPST_EXE = "SCANPST.EXE";
        /// <summary>
        /// Key under HKEY_CURRENT_USER where Windows keeps compatibility layers for each
        /// executable. The value name is the full path of the executable, and its data is a
        /// space-separated list of layer names.
        /// </summary>
        const string REG_APPCOMPAT_LAYERS = @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";
        const string LAYER_DISABLETHEMES = "DISABLETHEMES";

        #region Repair Office
        public static void RepairOffice(Window owner)
        {
            // The returned process is discarded, and nothing is started when the check fails.
            if (Globals.IsActivatedOrTrial(false, owner))
                StartRepairOffice();
        }

        /// <summary>The Office to repair: the first repairable entry, null when there is none (the item is hidden then).</summary>
        internal static OfficeInfo.COfficeUninstallEntry GetOfficeToRepair()
        {
            var entries = OfficeInfo.GetOfficeUninstallEntries(OfficeInfo.EUninstallEntryFilter.Default4Repair);
            // Only the first entry is used, so the order returned by GetOfficeUninstallEntries
            // decides which Office is repaired. An empty list gives null, and IsVisible then hides
            // the Repair Office item.
            return entries.Count == 0 ? null : entries[0];
        }

        internal static Process StartRepairOffice()
        {
            var entry = GetOfficeToRepair();
            if (entry == null)
                return null;

            string sFile, sArguments;
            // RepairOfficePath holds a whole command line. It is split into the program and its
            // arguments because ExecEx takes them separately and runs the program elevated.
            Globals.SplitCommandLine(entry.RepairOfficePath, out sFile, out sArguments);
            Process process = Globals.ExecEx(sFile, sArguments, EExecFlags.RunAsAdmin);
            // The == true comparison treats a null IsC2ROffice like false. Only a confirmed
            // Click-to-Run install is reported as QuickRepair, and everything else is reported as
            // Repair.
            if (process != null)
                Globals.GoogleAnalytics.PostOfficeSetupEvent(entry.IsC2ROffice == true ? GoogleAnalyticsEx.EOfficeSetupAction.QuickRepair : GoogleAnalyticsEx.EOfficeSetupAction.Repair, entry.DisplayName);
            return process;
        }
        #endregion

        #region Update Office
        public static void UpdateOffice(Window owner)
        {
            if (Globals.IsActivatedOrTrial(false, owner))
                StartUpdateOffice();
        }

        /// <summary>Click-to-Run only: its client updates Office. Null when the client is not there.</summary>
        internal static Process StartUpdateOffice()
        {
            string sClient = OfficeInfo.OfficeC2RClientPath;
            // A missing path and a path to a file that no longer exists both return null, so no
            // process starts and no event is posted.
            if (string.IsNullOrEmpty(sClient) || !File.Exists(sClient))
                return null;

            Process process = Globals.ExecEx(sClient, "/update user", EExecFlags.CloseProcess);
            if (process != null)
                Globals.GoogleAnalytics.PostOfficeUpdateEvent(OfficeInfo.C2RClientVersionToReport);
            return process;
        }
        #endregion

        #region Repair PST
        public static void RepairPST(Window owner)
        {
            // Returns before the file dialog when SCANPST.EXE is missing, so the user is never
            // asked for a file that cannot be scanned.
            if (!Globals.IsActivatedOrTrial(false, owner) || GetScanPstPath() == null)
                return;

            var dlg = new OpenFileDialog();
            dlg.Filter = "Outlook data files (*.pst;*.ost)|*.pst;*.ost";
            // The ?? operator falls back to the OST folder only when the PST path is null. An
            // empty string would be kept as the start folder.
            dlg.InitialDirectory = Globals.GetDefaultPstPath() ?? Globals.GetDefaultOstPath();
            if (dlg.ShowDialog(owner) == true)
                StartScanPst(dlg.FileName);
        }

        /// <summary>SCANPST.EXE beside the installed OUTLOOK.EXE, null when it is not there.</summary>
        internal static string GetScanPstPath()
        {
            string sOutlook = OutlookInfo.OutlookPath;
            if (string.IsNullOrEmpty(sOutlook))
                return null;
            // Looks for SCANPST.EXE in the folder that holds OUTLOOK.EXE. For example,
            // "C:\Office\OUTLOOK.EXE" gives "C:\Office\SCANPST.EXE".
            string sScanPst = Path.Combine(Path.GetDirectoryName(sOutlook), SCANPST_EXE);
            return File.Exists(sScanPst) ? sScanPst : null;
        }

        internal static Process StartScanPst(string sDataFile)
        {
            string sScanPst = GetScanPstPath();
            if (sScanPst == null || !File.Exists(sDataFile))
                return null;

            // The data file path is quoted so that a path containing spaces reaches SCANPST.EXE as
            // a single argument.
            Process process = Globals.ExecEx(sScanPst, "\"" + sDataFile + "\"", EExecFlags.CloseProcess);
            if (process != null)
                Globals.GoogleAnalytics.PostScanPstEvent(Path.GetExtension(sDataFile).TrimStart('.'), (int)Math.Min(new FileInfo(sDataFile).Length, int.MaxValue));
            return process;
        }
        #endregion

        #region Outlook visual style
        public static void ToggleOutlookVisualStyle(Window owner)
        {
            if (!Globals.IsActivatedOrTrial(false, owner))
                return;

            bool? pbEnabled = IsOutlookVisualStyleEnabled;
            // A null state means Outlook is not installed, and then nothing is written. Otherwise
            // the opposite state is written, and that new state is reported only if the write
            // succeeded.
            if (pbEnabled != null && SetOutlookVisualStyle(!pbEnabled.Value))
                Globals.GoogleAnalytics.PostOutlookVisualStyleEvent(!pbEnabled.Value);
        }

        /// <summary>
        /// Whether OUTLOOK.EXE runs with Windows' visual themes: not while this user's compatibility layers for it hold DISABLETHEMES.
        /// Null when Outlook is not installed.
        /// </summary>
        internal static bool? IsOutlookVisualStyleEnabled
        {
            get
            {
                string sOutlook = OutlookInfo.OutlookPath;
                if (string.IsNullOrEmpty(sOutlook))
                    return null;
                // OpenSubKey returns null when the key does not exist, and a missing value also
                // reads as null. GetLayers turns both into an empty list, so Outlook then counts
                // as themed (true).
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(REG_APPCOMPAT_LAYERS))
                    return !GetLayers(rk == null ? null : rk.GetValue(sOutlook) as string).Contains(LAYER_DISABLETHEMES, StringComparer.OrdinalIgnoreCase);
            }
        }

        internal static bool SetOutlookVisualStyle(bool bEnabled)
        {
            string sOutlook = OutlookInfo.OutlookPath;
            if (string.IsNullOrEmpty(sOutlook))
                return false;

            try
            {
                // CreateSubKey opens the key or creates it, so the first write for a user works
                // even when the key does not exist yet.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(REG_APPCOMPAT_LAYERS))
                {
                    // Removes every DISABLETHEMES entry, in any letter case, and keeps the other
                    // layers in their order. The entry is then added back exactly once when
                    // disabling, so repeated toggles never produce duplicates.
                    var layers = GetLayers(rk.GetValue(sOutlook) as string).Where(s => string.Compare(s, LAYER_DISABLETHEMES, true) != 0).ToList();
                    if (!bEnabled)
                        layers.Add(LAYER_DISABLETHEMES);
                    if (layers.Count == 0)
                        rk.DeleteValue(sOutlook, false);
                    else
                        rk.SetValue(sOutlook, "~ " + string.Join(" ", layers));
                }
                return true;
            }
            catch (Exception e)
            {
                // Any registry failure is logged and returns false, so ToggleOutlookVisualStyle
                // posts no event.
                Globals.Log.Error(MODULENAME + ".SetOutlookVisualStyle", e);
                return false;
            }
        }

        /// <summary>The layers of a value such as "~ HIGHDPIAWARE DISABLETHEMES", without the "~" marker.</summary>
        private static string[] GetLayers(string sValue)
        {
            // A null value is treated as empty. RemoveEmptyEntries drops the blanks between
            // repeated spaces, and every "~" token is removed wherever it appears. For example, "~
            // A B" gives ["A", "B"].
            return (sValue ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s != "~").ToArray();
        }
        #endregion
    }
}
