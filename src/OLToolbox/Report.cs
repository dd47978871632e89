/*
 * Builds a support zip archive. It asks where to save the file, writes a text system report, adds
 * an msinfo32 snapshot and copies data and log files from the user's local and roaming application
 * data folders. CreateZip drives the flow and calls the other helpers in order.
 * GetSystemReportBody assembles INI-style sections about Windows, redistributable DLLs, Office,
 * Outlook, its add-ins and installed programs, and a failing section drops only its own lines. The
 * folder helpers gather file paths with Dir_GetFilenames and pass each one to ZipArchive_AddFile,
 * which retries locked files through a temporary copy. Errors are logged through Globals.Log
 * rather than thrown, and the zip is deleted when an outer step fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using Microsoft.Win32;
using OLToolbox.Layers;

using JaldaRel;

// ****************************************************************************

namespace OLToolbox
{
    /// <summary>
    /// Holds only static members and a constant, so every call works from its arguments, the file
    /// system and Globals.
    /// </summary>
    class Report
    {
        // **********************************************************************

        const string MODULENAME = "Report";

        /// <summary>
        /// Selects the msinfo32 output mode. TXT maps to the /report switch and a .txt file, and
        /// NFO maps to the /nfo switch and a .nfo file; GetMsinfo32Report handles any value other
        /// than TXT as NFO.
        /// </summary>
        private enum EMsinfo32ReportFormat : int
        {
            TXT = 0,
            NFO = 1,
        }

        // **********************************************************************

        public static string CreateZip()
        {
            // Declared outside the try so the finally block can dispose the archive and remove the
            // msinfo32 file, and the error path can delete the zip, however far the steps got.
            ZipArchive zipArchive = null;
            string sPathZip = null;
            string sReportMsinfo32 = null;
            bool bError = false;

            try
            {
                // A single mask that matches every file; Dir_GetFilenames passes it to GetFiles
                // for each folder it walks.
                string [] arMasks = new string[] { "*.*" };
                
                string sDirAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "braveBex");
                string sDirLocalAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "braveBex");
                // The cloud-sync data is read from the local (non-roaming) data folder, while the
                // other collected files come from the roaming one.
                string sDirCloud = Path.Combine(sDirLocalAppData, "Sync2Cloud");

                // Null or empty means the user cancelled or the dialog threw; that path returns
                // null before any archive exists.
                sPathZip = GetSaveFilename(
                    sDirAppData,
                    "braveBexOutlookToolboxReport.zip"
                );
                if (string.IsNullOrEmpty(sPathZip))
                {
                    // cancel
                    return null;
                }

                // ZipFile.Open in Create mode will not open a file that already exists, so an old
                // report chosen in the dialog is removed first.
                if (File.Exists(sPathZip)) File.Delete(sPathZip);

                // The file is created on disk here, so from this point an outer failure leaves a
                // partial file that the error path below deletes.
                zipArchive = ZipFile.Open(sPathZip, ZipArchiveMode.Create);

                try
                {
                    // In Create mode only one entry stream may be open at a time, so the writer is
                    // disposed, closing the entry, before the next entry is added.
                    using (StreamWriter w = new StreamWriter(
                        zipArchive.CreateEntry("SystemReport.txt").Open()))
                    {
                        w.Write(GetSystemReportBody());
                    }
                }
                catch (Exception ex)
                {
                    // A failing system report is only logged; the remaining files are still
                    // collected into the archive.
                    Globals.Log.Error("Report.CreateZip", ex, "SystemReport");
                }

                // Runs msinfo32 synchronously, so this call blocks until the external tool has
                // finished writing its file into the log directory.
                sReportMsinfo32 = GetMsinfo32Report(EMsinfo32ReportFormat.NFO);
                if (!string.IsNullOrEmpty(sReportMsinfo32))
                {
                    // Stored at the archive root under its plain file name, for example
                    // Msinfo32.nfo.
                    ZipArchive_AddFile(zipArchive, sReportMsinfo32, Path.GetFileName(sReportMsinfo32));
                }

                // Added only when the folder exists; its files go under Sync2Cloud.LocalAppData in
                // the zip, apart from the roaming-data paths.
                if (Directory.Exists(sDirCloud))
                {
                    ZipArchive_AddFolder(zipArchive, "Sync2Cloud.LocalAppData", sDirCloud, arMasks);
                }

                // Added last, after both reports; inside this step the OutlookToolbox subfolder is
                // placed after all the other subfolders.
                ZipArchive_AddAppdataFiles(zipArchive, sDirAppData, arMasks);
            }
            catch (Exception ex)
            {
                // Any exception escaping the steps above marks the whole report as failed; the zip
                // is deleted below once the archive is closed.
                Globals.Log.Error("Report.CreateZip", ex);
                bError = true;
            }
            finally
            {
                if (zipArchive != null)
                {
                    // Dispose writes the archive's central directory and releases the file handle.
                    // It must run before File.Delete on the error path, which would otherwise hit
                    // an open file.
                    zipArchive.Dispose();
                    zipArchive = null;
                }
                // The msinfo32 output is a temporary file in the log directory. It is removed
                // whether or not zipping succeeded, because on success its content is already in
                // the archive.
                if (!string.IsNullOrEmpty(sReportMsinfo32) && File.Exists(sReportMsinfo32))
                {
                    File.Delete(sReportMsinfo32);
                }
            }
            // Runs after the finally block, so the archive is already closed. A failed delete is
            // ignored, and the caller still gets null, meaning no report.
            if (bError && !string.IsNullOrEmpty(sPathZip))
            {
                try
                {
                    File.Delete(sPathZip);
                }
                catch {}
                sPathZip = null;
            }
            return sPathZip;
        }

        /// <summary>
        /// Shows a modal save dialog preset to the given folder and file name. Returns the chosen
        /// full path, or null on cancel or on an exception.
        /// </summary>
        private static string GetSaveFilename(string sInitialDir, string sInitialNameExt)
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();

                fileDialog.Title = "Save Report As";

                fileDialog.Filter = "All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;

                fileDialog.InitialDirectory = sInitialDir;
                fileDialog.FileName = sInitialNameExt;

                // ShowDialog returns a nullable bool; comparing it with true treats both false and
                // null as a cancel.
                if (fileDialog.ShowDialog() == true)
                {
                    return fileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetSaveFilename", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds the report as INI-like sections: a [Name] line followed by key = value lines, all
        /// with CRLF endings. Each section has its own try block, so an exception drops only the
        /// rest of that section and the text gathered so far is kept. The result is never null,
        /// because it starts empty and is only appended to.
        /// </summary>
        public static string GetSystemReportBody()
        {
            string sRet = string.Empty;

            #region WINDOWS

            try
            {
                string sDisplayVersion, sPublicVersion, sPrivateVersion;

                sDisplayVersion = sPublicVersion = sPrivateVersion = null;

                sRet += "[Windows]\r\n";

                // Fills the three version strings through out parameters; if this throws, the
                // [Windows] header already written stays in the text with no values under it.
                Layer1VM.GetWindowsDisplayVersion(out sDisplayVersion, out sPublicVersion, out sPrivateVersion);
                sRet += string.Format("Display  Version = \"{0}\"\r\n", sDisplayVersion);
                sRet += string.Format("Display  Build   = \"{0}\"\r\n", sPublicVersion);
                sRet += string.Format("Internal Version = {0}\r\n", sPrivateVersion);
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetSystemReportBody", ex, "Windows");
            }

            #endregion WINDOWS

            #region REDIST
            {
                // DLL names looked up in the system folder for each bitness; only the files that
                // exist are reported.
                string[] arRedistDlls = new string[]
                {
                    "Lib4Team.dll", 
                    "Redemption.dll", 
                    "Redemption64.dll", 
                    "ProfMan.dll", 
                    "ProfMan64.dll", 

                };
                // Runs once with i32 = 32 on a 32-bit OS. On a 64-bit OS it runs twice, with 32
                // and then 64, so the system folder for each bitness is checked.
                for (int i32 = 32; i32 <= (Environment.Is64BitOperatingSystem ? 64 : 32); i32 += 32)
                {
                    try
                    {
                        Dictionary<string, FileVersionInfo> dVIs = new Dictionary<string, FileVersionInfo>();

                        string sPathSystem = null;

                        // Picks the folder holding DLLs of bitness i32 as seen from this process.
                        // A 64-bit process reaches 32-bit DLLs through SystemX86 and 64-bit ones
                        // through System. A 32-bit process on a 64-bit OS gets its System path
                        // redirected by Windows to the 32-bit folder, so it uses the Sysnative
                        // alias to reach the 64-bit one.
                        if (!Environment.Is64BitOperatingSystem)
                        {
                            // 32 bits
                            sPathSystem = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        }
                        else if (Environment.Is64BitProcess)
                        {
                            // 64 bits
                            sPathSystem = Environment.GetFolderPath(i32 == 32 ? 
                                Environment.SpecialFolder.SystemX86 : 
                                Environment.SpecialFolder.System);
                        }
                        else
                        {
                            // WOW6432
                            sPathSystem = i32 == 32 ? Environment.GetFolderPath(Environment.SpecialFolder.System) : 
                                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative");
                        }

                        for (int i = 0; i < arRedistDlls.Length; ++i)
                        {
                            string
                                sKey = arRedistDlls[i],
                                sPathDll = Path.Combine(sPathSystem, arRedistDlls[i]);
                            FileVersionInfo
                                vi = null;

                            try
                            {
                                if (File.Exists(sPathDll))
                                {
                                    vi = FileVersionInfo.GetVersionInfo(sPathDll);
                                    // Keys are the DLL names, which are distinct in the array, and
                                    // the dictionary is new for each bitness, so Add cannot meet a
                                    // duplicate.
                                    dVIs.Add(sKey, vi);
                                }
                            }
                            catch (Exception ex)
                            {
                                Globals.Log.Error("Report.GetSystemReportBody", ex, sKey);
                            }
                        }

                        // A bitness with none of the DLLs gets no section at all. The name carries
                        // .x86 or .x64 only on a 64-bit OS; for example, the second pass writes
                        // [Windows.System32.x64].
                        if (dVIs.Count > 0)
                        {
                            sRet += string.Format("\r\n[Windows.System32{0}]\r\n",
                                !Environment.Is64BitOperatingSystem ? "" :
                                (i32 == 32 ? ".x86" : ".x64"));
                            foreach (KeyValuePair<string, FileVersionInfo> cur in dVIs)
                            {
                                // Values are stored only after GetVersionInfo succeeds, but a null
                                // value would still print as null rather than throw.
                                sRet += string.Format("{0} = {1}\r\n",
                                    cur.Key,
                                    (cur.Value == null ? "null" : cur.Value.FileVersion));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.Log.Error("Report.GetSystemReportBody", ex, "braveBex Redistributables");
                    }
                }
            }
            #endregion REDIST

            #region OUTLOOK.OFFICE
            try
            {
                // Lists Office products with the Default filter. A null result counts as an empty
                // list, so only the [Office Apps] header is written.
                List<JaldaRel.OfficeInfo.COfficeUninstallEntry> lOfficeApps = JaldaRel.OfficeInfo.GetOfficeUninstallEntries(
                    JaldaRel.OfficeInfo.EUninstallEntryFilter.Default
                );

                int size = lOfficeApps == null ? 0 : lOfficeApps.Count;
                sRet += "\r\n[Office Apps]\r\n";
                for (int i = 0; i < size; ++i)
                {
                    JaldaRel.OfficeInfo.COfficeUninstallEntry cur = lOfficeApps[i];
                    // Every bitness other than x86 is printed as 64 bit.
                    sRet += string.Format("\"{0}\" = {1} {2}\r\n",
                        cur.DisplayName,
                        cur.DisplayVersion,
                        cur.eBitnessReal == JaldaRel.OfficeInfo.EUninstallEntryBitness.x86 ? "32 bit" : "64 bit");
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetSystemReportBody", ex, "OfficeApps");
            }
            #endregion OUTLOOK.OFFICE

            #region OUTLOOK
            // The [Outlook] section is written only when Outlook is reported as installed.
            if (JaldaRel.OutlookInfo.IsInstalled)
            {
                try
                {
                    sRet += "\r\n[Outlook]\r\n";
                    sRet += string.Format("Year         = {0}{1}\r\n",
                          JaldaRel.OutlookInfo.VersionYear,
                          JaldaRel.OutlookInfo.VersionIsO365 ? "(Office 365)" : "");
                    // Gives a four-part version such as 16.0.1234.5678 followed by a localized
                    // bitness label; a Bitness other than 32 or 64 leaves the label out.
                    sRet += string.Format("Version      = {0}.{1}.{2}.{3}{4}\r\n",
                          JaldaRel.OutlookInfo.Version,
                          JaldaRel.OutlookInfo.MinorVersion,
                          JaldaRel.OutlookInfo.BuildVersion,
                          JaldaRel.OutlookInfo.PrivateVersion,
                          JaldaRel.OutlookInfo.Bitness == 32 ? " " + Globals.Lang.Layer1.OUTLOOK_VERSION__X86 :
                          JaldaRel.OutlookInfo.Bitness == 64 ? " " + Globals.Lang.Layer1.OUTLOOK_VERSION__X64 : "");
                    sRet += string.Format("Click-to-Run = {0}\r\n", JaldaRel.OutlookInfo.IsOutlookClick2Run(0) ? "YES" : "no");
                }
                catch (Exception ex)
                {
                    Globals.Log.Error("Report.GetSystemReportBody", ex, "Outlook");
                }
            }
            try
            {
                // Runs even when IsInstalled is false; the section is skipped only when the text
                // is empty.
                string sOutlookApp = JaldaRel.OutlookInfo.GetInfo().ToString();
                if (!string.IsNullOrEmpty(sOutlookApp))
                {
                    sRet += "\r\n[Outlook.Application]\r\n";
                    sRet += sOutlookApp;
                    sRet += "\r\n";
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetSystemReportBody", ex, "Outlook.Application");
            }
            #endregion OUTLOOK

            #region OUTLOOK.ADDINS
            if (JaldaRel.OutlookInfo.IsInstalled)
            {
                try
                {
                    // Read once before the loop; each add-in then resolves its InprocServer32 path
                    // for the matching bitness.
                    int BitnessCache = JaldaRel.OutlookInfo.Bitness;// copy for speed of comparison

                    // The loop merges an entry only with the one right after it, so two entries
                    // for one ProgID share a block only when they are adjacent in this list.
                    List<JaldaRel.OutlookInfo.AddinSettings> lAddins = JaldaRel.OutlookInfo.GetAddinsSettings(null, true);
                    for (int i = 0; i < lAddins.Count; ++i)
                    {
                        JaldaRel.OutlookInfo.AddinSettings cur = lAddins[i];
                        string sFilePath = cur.GetInprocServer32(BitnessCache == 64);
                        FileVersionInfo vi = null;
                        // Look-ahead entry; it is null on the last index, which also makes
                        // bRegRootNext false.
                        JaldaRel.OutlookInfo.AddinSettings cur2 = (i + 1 < lAddins.Count ? lAddins[i + 1] : null);
                        string
                            sRegRoot = cur.RegRoot == JaldaRel.OutlookInfo.ERegRoot.HKCU ? "HKCU" : "HKLM",
                            sRegRootNext = cur2 == null ? null : (cur2.RegRoot == JaldaRel.OutlookInfo.ERegRoot.HKCU ? "HKCU" : "HKLM");
                        // True when the next entry has exactly the same RegKey, compared
                        // case-sensitively. Its FriendlyName, Description and LoadBehavior then go
                        // into this block under its own root label, for example FriendlyName(HKCU)
                        // followed by FriendlyName(HKLM).
                        bool bRegRootNext = cur2 != null &&
                            string.Compare(cur2.RegKey, cur.RegKey, false) == 0;

                        // A missing file or an unreadable version leaves vi null, which prints as
                        // null below; an empty path prints unregistered and skips the version
                        // lines.
                        if (!string.IsNullOrEmpty(sFilePath))
                        {
                            try
                            {
                                if (File.Exists(sFilePath))
                                {
                                    vi = FileVersionInfo.GetVersionInfo(sFilePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                Globals.Log.Error("Report.GetSystemReportBody", ex, "OutlookAddins.vi");
                            }
                        }

                        sRet += string.Format("\r\n[OutlookAddin]\r\n");
                        sRet += string.Format("ProgID             = \"{0}\"\r\n",
                                cur.RegKey);
                        // The path shown comes only from the current entry; the merged next entry
                        // contributes no InprocServer32 line.
                        sRet += string.Format("InprocServer32     = {0}\r\n",
                                string.IsNullOrEmpty(sFilePath) ? "unregistered" : string.Format("\"{0}\"", sFilePath));
                        if (!string.IsNullOrEmpty(sFilePath))
                        {
                            sRet += string.Format("ProductVersion     = {0}\r\n",
                                    (vi == null || string.IsNullOrEmpty(vi.ProductVersion) ? "null" : vi.ProductVersion));
                            sRet += string.Format("FileVersion        = {0}\r\n",
                                    (vi == null || string.IsNullOrEmpty(vi.FileVersion) ? "null" : vi.FileVersion));
                        }
                        if (!string.IsNullOrEmpty(cur.FriendlyName))
                        {
                            sRet += string.Format("FriendlyName({0}) = \"{1}\"\r\n",
                                sRegRoot, cur.FriendlyName);
                        }
                        if (bRegRootNext && !string.IsNullOrEmpty(cur2.FriendlyName))
                        {
                            sRet += string.Format("FriendlyName({0}) = \"{1}\"\r\n",
                                sRegRootNext, cur2.FriendlyName);
                        }
                        if (!string.IsNullOrEmpty(cur.Description))
                        {
                            sRet += string.Format("Description ({0}) = \"{1}\"\r\n",
                                sRegRoot, cur.Description);
                        }
                        if (bRegRootNext && !string.IsNullOrEmpty(cur2.Description))
                        {
                            sRet += string.Format("Description ({0}) = \"{1}\"\r\n",
                                sRegRootNext, cur2.Description);
                        }
                        // LoadBehavior is nullable, and a missing value omits the line instead of
                        // printing an empty value.
                        if (cur.LoadBehavior.HasValue)
                        {
                            sRet += string.Format("LoadBehavior({0}) = {1}\r\n",
                                sRegRoot, cur.LoadBehavior);
                        }
                        if (bRegRootNext)
                        {
                            if (cur2.LoadBehavior.HasValue)
                            {
                                sRet += string.Format("LoadBehavior({0}) = {1}\r\n",
                                    sRegRootNext, cur2.LoadBehavior);
                            }
                        }

                        // Skipping the merged entry stops it from being printed again as its own
                        // [OutlookAddin] block. Only pairs are merged: a third adjacent entry with
                        // the same key starts a new block.
                        if (bRegRootNext)
                        {
                            // we have done two entries, exclude the second one from further processing:
                            i += 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Globals.Log.Error("Report.GetSystemReportBody", ex, "OutlookAddins");
                }
            }
            #endregion OUTLOOK.ADDINS

            #region OUTLOOK.UNINSTALL.ENTRIES
            try
            {
                // Hidden entries are dropped by the filter. One pass sorts the entries into
                // updates, the vendor's own apps and all other apps before anything is written.
                List<JaldaRel.OfficeInfo.CUninstallEntry> lUninstallEntries = JaldaRel.OfficeInfo.GetUninstallEntries(JaldaRel.OfficeInfo.EUninstallEntryFilter.SkipHiddens);

                List<JaldaRel.OfficeInfo.CUninstallEntry> l4Team = new List<JaldaRel.OfficeInfo.CUninstallEntry>();
                List<JaldaRel.OfficeInfo.CUninstallEntry> lOthers = new List<JaldaRel.OfficeInfo.CUninstallEntry>();
                List<JaldaRel.OfficeInfo.CUninstallEntry> lUpdates = new List<JaldaRel.OfficeInfo.CUninstallEntry>();
                Dictionary<string, JaldaRel.OfficeInfo.CUninstallEntry> dPublished = new Dictionary<string, JaldaRel.OfficeInfo.CUninstallEntry>();
                foreach (var cur in lUninstallEntries)
                {
                    // An entry with a parent key is an update. It is kept for grouping under its
                    // parent below and is neither listed as an app nor indexed as a parent.
                    if (!string.IsNullOrEmpty(cur.ParentKeyName))
                    {
                        lUpdates.Add(cur);
                        continue;
                    }

                    // Every top-level entry is indexed by key name, whichever list it goes to, so
                    // updates can find their parent's display name. A later entry with the same
                    // KeyName replaces an earlier one.
                    dPublished[cur.KeyName] = cur;

                    // The publisher match ignores case; these entries get their own section ahead
                    // of [Other Apps].
                    if (!string.IsNullOrEmpty(cur.Publisher) &&
                        string.Compare(cur.Publisher, "braveBex Corporation", true) == 0)
                    {
                        l4Team.Add(cur);
                        continue;
                    }

                    lOthers.Add(cur);
                }

                if (l4Team.Count > 0)
                {
                    sRet += "\r\n[braveBex Apps]\r\n";
                    foreach (JaldaRel.OfficeInfo.CUninstallEntry cur in l4Team)
                    {
                        sRet += string.Format("\"{0}\" = {1} {2} ({3})\r\n",
                            cur.DisplayName, cur.DisplayVersion, cur.eBitness, cur.eMode);
                    }
                }

                if (lOthers.Count > 0)
                {
                    sRet += "\r\n[Other Apps]\r\n";
                    foreach (JaldaRel.OfficeInfo.CUninstallEntry cur in lOthers)
                    {
                        sRet += string.Format("\"{0}\" = {1} {2} ({3})\r\n",
                            cur.DisplayName, cur.DisplayVersion, cur.eBitness, cur.eMode);
                    }
                }

                // Grouping starts only after the first pass has indexed every parent, so an update
                // listed before its parent still finds it.
                if (lUpdates.Count > 0)
                {
                    Dictionary<string, List<JaldaRel.OfficeInfo.CUninstallEntry>> dvUpdates =
                        new Dictionary<string, List<JaldaRel.OfficeInfo.CUninstallEntry>>();
                    foreach (JaldaRel.OfficeInfo.CUninstallEntry cur in lUpdates)
                    {
                        JaldaRel.OfficeInfo.CUninstallEntry curParent = null;
                        string sParentName = cur.ParentKeyName;
                        List<JaldaRel.OfficeInfo.CUninstallEntry> vcDependants = null;
                        // When the parent key is unknown, the raw ParentKeyName becomes the
                        // section name; otherwise its DisplayName is used. For example, an update
                        // whose ParentKeyName is K1, where published K1 shows as App A, lands
                        // under [Updates for "App A"]. Two parents with the same DisplayName share
                        // one section.
                        if (dPublished.TryGetValue(cur.ParentKeyName, out curParent))
                        {
                            // found DisplayName
                            sParentName = curParent.DisplayName;
                        }
                        if (!dvUpdates.TryGetValue(sParentName, out vcDependants))
                        {
                            vcDependants = new List<JaldaRel.OfficeInfo.CUninstallEntry>();
                            dvUpdates[sParentName] = vcDependants;
                        }
                        vcDependants.Add(cur);
                    }

                    foreach (KeyValuePair<string, List<JaldaRel.OfficeInfo.CUninstallEntry>> kvp in dvUpdates)
                    {
                        string sKeyParent = kvp.Key;
                        List<JaldaRel.OfficeInfo.CUninstallEntry> vcValue = kvp.Value;
                        sRet += string.Format("\r\n[Updates for \"{0}\"]\r\n", sKeyParent);
                        foreach (JaldaRel.OfficeInfo.CUninstallEntry cur in vcValue)
                        {
                            sRet += string.Format("\"{0}\" = {1} {2} ({3})\r\n",
                                cur.DisplayName, cur.DisplayVersion, cur.eBitness, cur.eMode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetSystemReportBody", ex, "Apps & Updates");
            }
            #endregion OUTLOOK.UNINSTALL.ENTRIES

            return sRet;
        }

        /// <summary>
        /// Runs the system msinfo32.exe to export a report into the log directory and waits for it
        /// to exit. Returns the report path when the file exists afterwards, else null. The exit
        /// code is only logged, so an existing file counts as success whatever the code. The caller
        /// owns the returned file and deletes it.
        /// </summary>
        private static string GetMsinfo32Report(EMsinfo32ReportFormat eFormat)
        {
            string
                sReportPath = Path.Combine(
                    Globals.Log.Directory,
                    string.Format("Msinfo32.{0}", eFormat == EMsinfo32ReportFormat.TXT ? "txt" : "nfo")
                ),
                sMsinfo32 = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.System), 
                    "msinfo32.exe"
                );
            Process prMsi = null;

            try
            {
                // The old report is deleted first, so the existence check after the run can only
                // find a file written by this run.
                if (File.Exists(sReportPath))
                {
                    File.Delete(sReportPath);
                }

                // The path is quoted so a log directory with spaces stays one argument, for
                // example /nfo "…\Msinfo32.nfo".
                prMsi = Globals.ExecEx(sMsinfo32,
                    string.Format("/{0} \"{1}\"",
                        eFormat == EMsinfo32ReportFormat.TXT ? "report" : "nfo",
                        sReportPath),
                    EExecFlags.None);
                // A null process means the tool could not be started, so no report file is
                // expected.
                if (prMsi == null)
                {
                    return null;
                }
                // WaitForExit has no timeout, so this blocks for as long as msinfo32 runs.
                prMsi.WaitForExit();

                Globals.Log.InfoFormat1("Report.GetMsinfo32Report", "msiinfo32 returns {0}", prMsi.ExitCode);

                return File.Exists(sReportPath) ? sReportPath : null;
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.GetMsinfo32Report", ex);
                return null;
            }
            finally
            {
                // Releases the process handle on every path, including the early returns.
                if (prMsi != null)
                    prMsi.Dispose();
            }
        }

        /// <summary>
        /// Collects files from every subfolder of the given data folder and adds them to the zip
        /// under paths relative to that folder. Files lying directly in the folder itself are not
        /// collected, because only its subfolders are walked. The first subfolder named
        /// OutlookToolbox, matched ignoring case, is collected last, so its files come at the end
        /// of the archive.
        /// </summary>
        private static void ZipArchive_AddAppdataFiles(
            System.IO.Compression.ZipArchive zipArchive,
            string sAppData4Team,
            string[] arMasks)
        {
            try
            {
                List<string> lstPathsAll = new List<string>();

                DirectoryInfo di = new DirectoryInfo(sAppData4Team);

                DirectoryInfo[] arDirs = di.GetDirectories();
                DirectoryInfo diLast = null;
                foreach (DirectoryInfo cur in arDirs)
                {
                    if (diLast == null && string.Compare(cur.Name, "OutlookToolbox", true) == 0)
                    {
                        // bring us to the end because we have most interest in these
                        diLast = cur;
                        continue;
                    }
                    Dir_GetFilenames(lstPathsAll, cur, arMasks, true);
                }

                if (diLast != null)
                {
                    Dir_GetFilenames(lstPathsAll, diLast, arMasks, true);
                }

                foreach (string cur in lstPathsAll)
                {
                    // Strips the root plus its separator. For example, root C:\Data\App and file
                    // C:\Data\App\OutlookToolbox\log.txt give OutlookToolbox\log.txt.
                    string
                        sPathDisk = cur,
                        sPathZip = cur.Substring(sAppData4Team.Length + 1);

                    // A null entry means the file could not be added; it is logged as ERROR and
                    // the loop goes on with the next file.
                    ZipArchiveEntry zipEntry = ZipArchive_AddFile(zipArchive, sPathDisk, sPathZip);

                    Globals.Log.InfoFormat1("Report.ZipArchive_AddAppdataFiles", "Zipping \"{0}\" - {1}", sPathZip, zipEntry == null ? "ERROR" : "OK");
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.ZipArchive_AddAppdataFiles", ex);
            }
        }

        /// <summary>
        /// Adds every file under sDiskFolder, recursively, to the zip below the folder name
        /// sZipFolder. An exception during enumeration stops the whole folder, while a failure on
        /// one file skips only that file.
        /// </summary>
        private static void ZipArchive_AddFolder(
            System.IO.Compression.ZipArchive zipArchive,
            string sZipFolder,
            string sDiskFolder,
            string[] arDiskMasks)
        {
            try
            {
                List<string> lstPathsAll = new List<string>();

                DirectoryInfo di = new DirectoryInfo(sDiskFolder);
                Dir_GetFilenames(lstPathsAll, di, arDiskMasks, true);

                foreach (string cur in lstPathsAll)
                {
                    // Keeps the separator that follows the disk folder. For example, sZipFolder
                    // Sync2Cloud.LocalAppData, disk folder D\Sync2Cloud and file
                    // D\Sync2Cloud\a\b.json give Sync2Cloud.LocalAppData\a\b.json.
                    string
                        sPathDisk = cur,
                        sPathZip = sZipFolder + cur.Substring(sDiskFolder.Length);

                    ZipArchiveEntry zipEntry = ZipArchive_AddFile(zipArchive, sPathDisk, sPathZip, System.IO.Compression.CompressionLevel.Optimal);

                    Globals.Log.InfoFormat1("Report.ZipArchive_AddFolder", "Zipping \"{0}\" - {1}", sPathZip, zipEntry == null ? "ERROR" : "OK");
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.ZipArchive_AddFolder", ex);
            }
        }

        /// <summary>
        /// Appends the full paths of files in di that match arMasks to lstFilenames, then does the
        /// same for each subfolder when bRecursive is set. Null or empty masks take every file.
        /// With several masks the results are concatenated in mask order, so a file matching two
        /// masks is listed twice. Exceptions, such as an unreadable folder, are not caught here and
        /// end the caller's whole enumeration.
        /// </summary>
        private static void Dir_GetFilenames(
            List<string> lstFilenames,
            DirectoryInfo di,
            string[] arMasks, bool bRecursive = true)
        {
            int nMasks = (arMasks == null ? 0 : arMasks.Length);

            FileInfo[] arFileInfos = null;

            if (nMasks == 0)
            {
                arFileInfos = di.GetFiles();
            }
            else if (nMasks == 1)
            {
                arFileInfos = di.GetFiles(arMasks[0]);
            }
            else
            {
                List<FileInfo> lstFiles = null;
                for (int i = 0; i < nMasks; ++i)
                {
                    FileInfo[] arTmp = di.GetFiles(arMasks[i]);
                    if (arTmp != null && arTmp.Length > 0)
                    {
                        if (lstFiles == null) lstFiles = new List<FileInfo>();
                        lstFiles.AddRange(arTmp);
                    }
                }
                if (lstFiles != null)
                {
                    arFileInfos = lstFiles.ToArray();
                }
            }

            for (int i = 0, count = (arFileInfos == null ? 0 : arFileInfos.Length); i < count; ++i)
            {
                lstFilenames.Add(arFileInfos[i].FullName);
            }

            if (bRecursive)
            {
                DirectoryInfo[] arSubDirs = di.GetDirectories();
                for (int j = 0, jm = (arSubDirs == null ? 0 : arSubDirs.Length); j < jm; ++j)
                {
                    // The files of a folder are listed before those of its subfolders, and deeper
                    // levels are always walked recursively.
                    Dir_GetFilenames(lstFilenames, arSubDirs[j], arMasks, true);
                }
            }
        }

        /// <summary>
        /// Adds one disk file to the archive under sFilenameInZip and returns the new entry, or
        /// null when it could not be added. Errors are logged, not thrown.
        /// </summary>
        private static System.IO.Compression.ZipArchiveEntry ZipArchive_AddFile(
            System.IO.Compression.ZipArchive zipArchive,
            string sFilename,
            string sFilenameInZip,
            System.IO.Compression.CompressionLevel eLevel = System.IO.Compression.CompressionLevel.Optimal)
        {
            bool bLockedError = false;
            ZipArchiveEntry zipEntry = null;

            try
            {
                zipEntry = zipArchive.CreateEntryFromFile(sFilename, sFilenameInZip, System.IO.Compression.CompressionLevel.Optimal);
            }
            catch (IOException fex)
            {
                // The HResult is compared with a fixed code that this method treats as a locked
                // file. The literal exceeds int.MaxValue, so the cast to int needs unchecked.
                // Other IO errors are only logged.
                if (fex.HResult == unchecked((int)0x80070020))
                {
                    bLockedError = true;
                }
                else
                {
                    Globals.Log.Error("Report.ZipArchive_AddFile", fex, sFilenameInZip);
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error("Report.ZipArchive_AddFile", ex, sFilenameInZip);
            }

            // For a file treated as locked, the method copies it into a new temporary folder and
            // zips the copy instead.
            if (bLockedError)
            {
                string
                    sTempDir = null,
                    sTempFile = null;

                try
                {
                    // GetTempFileName creates an empty file with a unique name. Deleting it and
                    // creating a folder with that name gives a fresh folder, so the copy keeps the
                    // original file name without meeting other temp files.
                    sTempDir = Path.GetTempFileName();
                    File.Delete(sTempDir);
                    Directory.CreateDirectory(sTempDir);
                    sTempFile = Path.Combine(sTempDir, Path.GetFileName(sFilename));
                    File.Copy(sFilename, sTempFile);
                    zipEntry = zipArchive.CreateEntryFromFile(sTempFile, sFilenameInZip, System.IO.Compression.CompressionLevel.Optimal);
                }
                catch (Exception ex)
                {
                    Globals.Log.Error("Report.ZipArchive_AddFile", ex, sFilenameInZip);
                }
                
                // Cleanup runs whether or not the copy or the zipping failed. The file is removed
                // before the folder, because a non-recursive Directory.Delete fails on a folder
                // that is not empty.
                if (!string.IsNullOrEmpty(sTempFile))
                {
                    try
                    {
                        File.Delete(sTempFile);
                    }
                    catch (Exception ex)
                    {
                        Globals.Log.Error("Report.ZipArchive_AddFile", ex, "DeleteTempFile");
                    }
                }

                if (!string.IsNullOrEmpty(sTempDir))
                {
                    try
                    {
                        Directory.Delete(sTempDir);
                    }
                    catch (Exception ex)
                    {
                        Globals.Log.Error("Report.ZipArchive_AddFile", ex, "DeleteTempDir");
                    }
                }
            }
            return zipEntry;
        }
    }

}

namespace OLToolbox.Themes
{
    /// <summary>
    /// Derives from the WPF TextBox and adds no members, so it behaves exactly like a TextBox.
    /// </summary>
    public class Themes : System.Windows.Controls.TextBox
    {
    }
}
