namespace JaldaRel
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// <para>Describes some of the most commonly used stuff about installed Office editions</para>
    /// 
    /// <para>The sources of this information:</para>
    /// <para>* <a href="https://support.office.com/en-us/article/Version-and-Build-Numbers-of-Update-History-for-Office-2016-338692fc-8946-4dd4-9ede-a74d64a49b4b">Version and Build Numbers of Update History for Office 2016</a> – Support for the version numbers of various Office editions</para>
    /// <para>* <a href="https://support.office.com/en-us/article/Naming-for-Office-2016-components-dae013f4-2086-4e11-8f72-0234f2f69ae1">Naming for Office 2016 components</a> – Support for decyphering product GUIDs</para>
    /// <para>* <a href="https://support.office.com/en-us/article/Informacje-o-wybranych-produktach-programu-Office-2013-i-Office-2016-5ea6bf8d-0760-4b5b-aa4d-a0ebc0b4e25e">Informacje o wybranych produktach programu Office 2013 i Office 2016 i wskazówki dotyczące wdrażania</a> – More details, product names vs GUIDs, etc</para>
    /// </summary>
    internal static class OfficeInfo
    {
        /// <summary>
        /// First hex digit of an Office GUID. Digits 5 to 8 and 13 to 15 stay as unnamed values
        /// after the cast.
        /// </summary>
        public enum EOfficeReleaseVersion
        {
            Unknown = -1,
            BeforeBeta1 = 0,
            Beta1 = 1,
            Beta2 = 2,
            RC0 = 3,
            RC1 = 4,
            RTM = 9,
            SP1 = 10,
            SP2 = 11,
            SP3 = 12,
        }

        /// <summary>
        /// Second hex digit of an Office GUID. Undefined digits stay as unnamed values after the
        /// cast.
        /// </summary>
        public enum EOfficeReleaseType
        {
            Unknown = -1,
            VL = 0,
            RetailOem = 1,
            Trial = 2,
            Download = 5,
        }

        /// <summary>
        /// The ProductIDs encoded in Office GUIDs
        /// <para>The source: <a href="https://support.office.com/en-us/article/Informacje-o-wybranych-produktach-programu-Office-2013-i-Office-2016-5ea6bf8d-0760-4b5b-aa4d-a0ebc0b4e25e">Informacje o wybranych produktach programu Office 2013 i Office 2016 i wskazówki dotyczące wdrażania</a></para>
        /// </summary>
        public enum EOfficeProductID
        {
            OfficeHomeBusiness = 0x13,
            OfficeHomeStudent = 0x2f,
            OfficeProfessional = 0x14,
            OfficeProfessionalPlus = 0x11,
            OfficeProfessionalPlusSubscription = 0x11d,
            OfficeSmallBusinessBasics = 0x8b,
            OfficeStandard = 0x12,

            Access = 0x15,
            AccessRuntime = 0x1c,
            Excel = 0x16,
            InfoPath = 0x44,
            /// <summary>
            /// Same value as OfficeSharePointWorkspace, so a parsed ID cannot tell the two apart.
            /// </summary>
            OfficeOneDrive4Business = 0xba,
            OfficeProofingToolsKitCompilation = 0x1f,
            OfficeSharePointServer = 0x110d,
            OfficeSharePointWorkspace = 0xba,
            OneNote = 0xa1,
            Outlook = 0x1a,
            OutlookConnector2010 = 0x7a,    // Also called: OutlookMUI
            PowerPoint = 0x18,
            PowerPointViewer = 0xaf,
            ProjectProfessional = 0x3b,
            ProjectServer = 0x110f,
            ProjectStandard = 0x3a,
            Publisher = 0x19,
            SharePointDesigner = 0x17,
            Skype4Business = 0x12b,
            Visio = 0x57,
            VisioProfessional = 0x51,
            VisioStandard = 0x53,
            VisioViewer = 0x52,
            Word = 0x1b,
        }

        /// <summary>
        /// Is the specified GUID one of known Office25 GUIDs
        /// </summary>
        /// <param name="sGUID">The guid to test</param>
        /// <param name="pnOfficeMajorVersion">Optional major version number of Office (eg. 14 for Office 2010, 15 for Office 2013, etc)</param>
        public static bool IsOfficeGUID(string sGUID, Int32? pnOfficeMajorVersion = null)
        {
            EOfficeProductID eProductID;
            return IsOfficeGUID(sGUID, out eProductID, pnOfficeMajorVersion);
        }

        /// <summary>
        /// Is the specified GUID one of known Office25 GUIDs
        /// </summary>
        /// <param name="sGUID">The guid to test</param>
        /// <param name="pnOfficeMajorVersion">Optional major version number of Office (eg. 14 for Office 2010, 15 for Office 2013, etc)</param>
        /// <param name="eProductID">The respective product code</param>
        public static bool IsOfficeGUID(string sGUID, out EOfficeProductID eProductID, Int32? pnOfficeMajorVersion = null)
        {
            EOfficeReleaseVersion eReleaseVersion;
            EOfficeReleaseType eReleaseType;
            int nMajorVersion, nMinorVersion;
            int nLCID, nBitness;
            bool bDebug;

            // Parse the guid
            if (!ParseOfficeGUID(sGUID, out eReleaseVersion, out eReleaseType, out nMajorVersion, out nMinorVersion, out eProductID, out nLCID, out nBitness, out bDebug))
                return false;

            // Deterime the version (if requested)
            if (pnOfficeMajorVersion != null)
                if (pnOfficeMajorVersion.Value != nMajorVersion) return false;

            // OK
            return true;
        }

        /// <summary>
        /// Parses the specified Office GUIDs
        /// </summary>
        /// <param name="sGUID">The GUID to parse</param>
        public static bool ParseOfficeGUID(string sGUID, out EOfficeReleaseVersion eReleaseVersion,
            out EOfficeReleaseType eReleaseType, out int nMajorVersion, out int nMinorVersion,
            out EOfficeProductID eProductID, out int nLCID, out Int32 nBitness, out bool bDebug)
        {
            // Outputs are reset first. On a false return, the outputs parsed before the failure
            // may still hold values, so callers should use them only on true.
            eReleaseVersion = EOfficeReleaseVersion.Unknown;
            eReleaseType = EOfficeReleaseType.Unknown;
            nMajorVersion = 0;
            nMinorVersion = 0;
            eProductID = 0;
            nLCID = 0;
            nBitness = 0;
            bDebug = false;

            try
            {
                // "N" gives 32 lowercase hex digits without dashes or braces. Digits 21 to 31 must
                // equal the fixed suffix, which is compared after ToUpper. Guid.Parse throws on
                // bad input, and the catch turns that into false.
                string s = Guid.Parse(sGUID).ToString("N");
                int nCB, nDebug;

                // Check fixed parts of the format
                if (String.Compare(s.Substring(21).ToUpper(), "000000FF1CE") != 0) return false;

                // Decipher the variable parts
                eReleaseVersion = (EOfficeReleaseVersion)int.Parse(s[0].ToString(), System.Globalization.NumberStyles.HexNumber);
                eReleaseType = (EOfficeReleaseType)int.Parse(s[1].ToString(), System.Globalization.NumberStyles.HexNumber);
                // Major and minor are parsed as decimal, so a hex letter there gives false.
                // Example: digits 90160000001A0409, then 1000, then 0, then the suffix give RTM,
                // VL, 16, 0, Outlook, LCID 0x0409, 64-bit, not debug. Digits 17 to 19 are never
                // checked.
                nMajorVersion = int.Parse(s.Substring(2, 2));
                nMinorVersion = int.Parse(s.Substring(4, 4));
                eProductID = (EOfficeProductID)int.Parse(s.Substring(8, 4), System.Globalization.NumberStyles.HexNumber);
                nLCID = int.Parse(s.Substring(12, 4), System.Globalization.NumberStyles.HexNumber);

                // Bitness
                nCB = int.Parse(s.Substring(16, 1));
                // Digit 16 must be 0 for 32-bit or 1 for 64-bit; any other digit rejects the GUID.
                if ((nCB != 0) && (nCB != 1)) return false;
                nBitness = (nCB == 1) ? 64 : 32;

                // 'Debug'
                nDebug = int.Parse(s.Substring(20, 1));
                if ((nDebug != 0) && (nDebug != 1)) return false;
                bDebug = (nDebug == 0) ? false : true;
            }
            catch
            {
                return false;
            }

            // Ok
            return true;
        }


        #region OfficeEntries handling

        #region Classes

        /// <summary>
        /// One Uninstall registry entry as read by GetUninstallEntries. eMode and eBitness name the
        /// hive and the view it came from.
        /// </summary>
        public class CUninstallEntry
        {
            public EUninstallEntryMode eMode { get; private set; }
            public EUninstallEntryBitness eBitness { get; private set; }

            public string KeyName { get; private set; }
            public string ParentKeyName { get; private set; }
            public bool Hidden { get; private set; }
            public string DisplayName { get; private set; }
            public string Publisher { get; private set; }
            public string DisplayVersion { get; private set; }
            public bool NoRemove { get; private set; }
            public string UninstallString { get; private set; }
            public bool NoModify { get; private set; }
            public string ModifyPath { get; private set; }
            public string[] ProductCodes { get; private set; }

            /// <summary>
            /// An empty ProductCodes array is stored as null. With bCloneProductCodes false, the
            /// caller's array is shared and must not be changed afterwards.
            /// </summary>
            public CUninstallEntry(EUninstallEntryMode eMode, EUninstallEntryBitness eBitness, string KeyName, string ParentKeyName, bool Hidden, string DisplayName, string Publisher, string DisplayVersion, bool NoRemove, string UninstallString, bool NoModify, string ModifyPath, string[] ProductCodes, bool bCloneProductCodes = true)
            {
                this.eMode = eMode;
                this.eBitness = eBitness;
                this.KeyName = KeyName;
                this.ParentKeyName = ParentKeyName;
                this.Hidden = Hidden;
                this.DisplayName = DisplayName;
                this.Publisher = Publisher;
                this.DisplayVersion = DisplayVersion;
                this.NoRemove = NoRemove;
                this.UninstallString = UninstallString;
                this.NoModify = NoModify;
                this.ModifyPath = ModifyPath;
                int n = (ProductCodes == null) ? 0 : ProductCodes.Length;
                if (n == 0)
                {
                    this.ProductCodes = null;
                }
                else if (bCloneProductCodes == false)
                {
                    this.ProductCodes = ProductCodes;
                }
                else
                {
                    this.ProductCodes = new string[n];
                    for (int i = 0; i < n; i++)
                        this.ProductCodes[i] = ProductCodes[i];
                }
            }

            /// <summary>
            /// Copies every field. The default clone flag gives the copy its own ProductCodes
            /// array.
            /// </summary>
            public CUninstallEntry(CUninstallEntry o)
                : this(o.eMode, o.eBitness, o.KeyName, o.ParentKeyName, o.Hidden, o.DisplayName, o.Publisher,
                   o.DisplayVersion, o.NoRemove, o.UninstallString, o.NoModify, o.ModifyPath, o.ProductCodes)
            { }

            public override string ToString()
            {
                return ((DisplayName != null) ? DisplayName : KeyName);
            }

            /// <summary>
            /// Returns the major version number of the DisplayVersion property.
            /// If no such item exists (or it is invalid), returns -1.
            /// 
            /// Commonly (in Office) used values are:
            /// * 12.x == Office 2007
            /// * 14.x == Office 2010
            /// * 15.x == Office 2013 and 2016
            /// </summary>
            public int ParseDisplayVersionMajor()
            {
                int[] arDisplayVersion = ParseDisplayVersion();
                return ((arDisplayVersion == null) || (arDisplayVersion.Length <= 0)) ? -1 : arDisplayVersion[0];
            }

            /// <summary>
            /// Returns the parsed, numeric items of the DisplayVersion property.
            /// If no such item exists (or it is invalid), returns null.
            /// </summary>
            public int[] ParseDisplayVersion()
            {
                if (string.IsNullOrEmpty(DisplayVersion)) return null;
                string[] arVersion = DisplayVersion.Split(".".ToCharArray());
                int n = (arVersion == null) ? 0 : arVersion.Length;
                if (n == 0) return null;
                int[] arDisplayVersion = new int[n];
                for (int i = 0; i < n; i++)
                {
                    int aux;
                    // A part that is not an integer becomes -1 instead of failing the whole parse:
                    // "16.0.x.1" gives [16, 0, -1, 1].
                    if (!int.TryParse(arVersion[i], out aux))
                        aux = -1;
                    arDisplayVersion[i] = aux;
                }
                return arDisplayVersion;
            }

            #region Static

            /// <summary>
            /// Culture-sensitive, case-sensitive comparison of DisplayName, falling back to KeyName
            /// when the name is null.
            /// </summary>
            public static int cmpByName(CUninstallEntry x, CUninstallEntry y)
            {
                return String.Compare(((x.DisplayName != null) ? x.DisplayName : x.KeyName), ((y.DisplayName != null) ? y.DisplayName : y.KeyName));
            }

            #endregion
        }

        /// <summary>
        /// An Uninstall entry recognised as Office, with repair command lines derived from its
        /// ModifyPath by new_OfficeUninstallEntry.
        /// </summary>
        public class COfficeUninstallEntry : CUninstallEntry
        {
            public EOfficeProductID[] ProductCodesAsIDs { get; private set; }
            public EOfficeProductID? KeyNameAsProductID { get; private set; }   // Some Office GUID-based entries (eg. Click-to-run) do not have the ProductCodes field at all...
            public bool? HasOutlook { get; private set; }                       // null == "Don't know"
            public bool? IsC2ROffice { get; private set; }                      // null == "Don't know, since the uninstall entry doesn't give any hints about the product"

            public string RepairOfficePath                                      // The apropriate computed value from what the other props say
            {
                get
                {
                    // C2R entries get the quick repair. When IsC2ROffice is unknown, there is no
                    // repair path at all.
                    if (IsC2ROffice != null)
                    {
                        return (IsC2ROffice.Value == false) ? StandardOffice_RepairPath : C2ROffice_QuickRepairPath;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            public string StandardOffice_ProductID { get; private set; }        // The local ProductID of a standard Office install, eg. "ProPlusWW", "ProWW", etc
            public string StandardOffice_RepairPath { get; private set; }       // The complete command line for the repair option

            public string C2ROffice_QuickRepairPath { get; private set; }       // The complete command line for the QuickRepair option
            public string C2ROffice_FullRepairPath { get; private set; }        // The complete command line for the FullRepair option
            public string C2ROffice_Culture { get; private set; }               // comes from "Scenario.Repair=Repair&RepairType=FullRepair.culture=en-us&platform=x64"
            public string C2ROffice_Platform { get; private set; }              // comes from "Scenario.Repair=Repair&RepairType=FullRepair.culture=en-us&platform=x64"
            public EUninstallEntryBitness? C2ROffice_Platform2Bitness           // Converts the C2ROffice_Platform into EUninstallEntryBitness
            {
                get
                {
                    // Only C2R entries take their bitness from the platform argument. Any value
                    // other than x86 or x64 counts as unknown.
                    if ((IsC2ROffice == null) || (IsC2ROffice.Value == false) || string.IsNullOrEmpty(C2ROffice_Platform)) return null;
                    if (String.Compare(C2ROffice_Platform, "x86", true) == 0) return EUninstallEntryBitness.x86;
                    if (String.Compare(C2ROffice_Platform, "x64", true) == 0) return EUninstallEntryBitness.x64;
                    return null;
                }
            }

            public EUninstallEntryBitness eBitnessReal                          // The bitness given by C2ROffice_Platform if valid, otherwise the registry branch the entry was read from
            {
                get
                {
                    return (C2ROffice_Platform2Bitness != null) ? C2ROffice_Platform2Bitness.Value : eBitness;
                }
            }

            public COfficeUninstallEntry(CUninstallEntry entry, bool? pbClick2Run,
                string sStandardProductID, string sStandardRepairPath,
                string sC2RQuickRepairPath, string sC2RFullRepairPath, string sC2RCulture, string sC2RPlatform)
                : base(entry)
            {
                // Store the Click2Run flags
                IsC2ROffice = pbClick2Run;

                // Store the repair paths for both product families
                StandardOffice_ProductID = sStandardProductID;
                StandardOffice_RepairPath = sStandardRepairPath;
                C2ROffice_QuickRepairPath = sC2RQuickRepairPath;
                C2ROffice_FullRepairPath = sC2RFullRepairPath;
                C2ROffice_Culture = sC2RCulture;
                C2ROffice_Platform = sC2RPlatform;

                // 'false' means "No Outlook found", while 'null' means "Don't know" (C2R Office)
                HasOutlook = (IsC2ROffice != null && IsC2ROffice.Value == true) ? null : new bool?(false);      // This may be OVERWRITTEN (with 'true') by the code just below

                // Parse the Product Codes
                List<EOfficeProductID> aux = new List<EOfficeProductID>();
                // A ProductCodes item that parses as an Office GUID with the Outlook ID sets
                // HasOutlook to true, even for C2R. Items that do not parse are skipped.
                for (int i = 0, n = (ProductCodes == null) ? 0 : ProductCodes.Length; i < n; i++)
                {
                    EOfficeProductID eProductID;
                    if (OfficeInfo.IsOfficeGUID(ProductCodes[i], out eProductID))
                    {
                        aux.Add(eProductID);
                        if (eProductID == EOfficeProductID.Outlook)
                            HasOutlook = true;
                    }
                }
                ProductCodesAsIDs = ((aux == null) || (aux.Count == 0)) ? null : aux.ToArray();

                // Decypher the product code encoded in the KeyName field
                KeyNameAsProductID = null;
                // 38 is the length of a braced GUID: 32 hex digits, 4 dashes and 2 braces. Only
                // key names that start with one are examined.
                if ((KeyName != null) && (KeyName.Length >= 38))
                {
                    EOfficeProductID eProductID;
                    string s = KeyName.Substring(0, 38);
                    if (OfficeInfo.IsOfficeGUID(s, out eProductID))
                    {
                        KeyNameAsProductID = eProductID;
                        if (eProductID == EOfficeProductID.Outlook)
                            HasOutlook = true;
                    }
                }
            }

            #region Static

            /// <summary>
            /// Sort comparison where a negative result puts x first. Preferred in turn: a repair
            /// path exists, then standard over C2R. For C2R the next test is the current culture.
            /// Otherwise come Outlook present, then a ProductID without a ".ll-cc" suffix, then the
            /// current culture's suffix, and finally the name.
            /// </summary>
            public static int cmpByImportance(COfficeUninstallEntry x, COfficeUninstallEntry y)
            {
                // Give the first preference to the versions with available repair path
                bool bXRepairable = (!!string.IsNullOrEmpty(x.RepairOfficePath)) ? false : true, bYRepairable = (!!string.IsNullOrEmpty(y.RepairOfficePath)) ? false : true;
                // Returning 1 sorts x after y, so repairable entries come first.
                if (bXRepairable != bYRepairable) return (bXRepairable == false) ? 1 : -1;

                // Next preference: standard (non-C2R) Office
                bool bC2_X = (x.IsC2ROffice == null) ? false : x.IsC2ROffice.Value, bC2_Y = (y.IsC2ROffice == null) ? false : y.IsC2ROffice.Value;
                if (bC2_X != bC2_Y) return (bC2_X == false) ? -1 : 1;

                // For C2R Office: install with current MUI language
                if (bC2_X == true)
                {
                    // The Name is like "en-US" and is compared case-insensitively with the
                    // culture= argument, such as "en-us".
                    string sLangID = System.Globalization.CultureInfo.CurrentCulture.Name;

                    bool bLangX = ((!string.IsNullOrEmpty(x.C2ROffice_Culture)) && (String.Compare(x.C2ROffice_Culture, sLangID, true) == 0)) ? true : false;
                    bool bLangY = ((!string.IsNullOrEmpty(y.C2ROffice_Culture)) && (String.Compare(y.C2ROffice_Culture, sLangID, true) == 0)) ? true : false;
                    if (bLangX != bLangY) return (bLangX == false) ? 1 : -1;

                    // Two C2R entries never reach the Outlook and ProductID checks below.
                    return CUninstallEntry.cmpByName(x, y);
                }

                // Next preference: entries with Outlook
                bool bOutlookX = (x.HasOutlook == null) ? false : x.HasOutlook.Value, bOutlookY = (y.HasOutlook == null) ? false : y.HasOutlook.Value;
                // A null HasOutlook counts as no Outlook.
                if (bOutlookX != bOutlookY) return (bOutlookX == false) ? 1 : -1;

                // Get the status of ProductID
                string sIDX = x.StandardOffice_ProductID ?? "", sIDY = y.StandardOffice_ProductID ?? "";
                int nLenX = sIDX.Length, nLenY = sIDY.Length;
                // Detects a ".ll-cc" suffix. For "ProPlusWW.en-us" (length 15), index 12 is '-'
                // and index 9 is '.'.
                bool bInDotVersion_X = (nLenX < 6) ? false : ((sIDX[nLenX - 3] == '-') && (sIDX[nLenX - 6] == '.')) ? true : false;
                bool bInDotVersion_Y = (nLenY < 6) ? false : ((sIDY[nLenY - 3] == '-') && (sIDY[nLenY - 6] == '.')) ? true : false;

                // The instance with X.MUI can be always superseded by this without MUI for that specific language
                if (bInDotVersion_X != bInDotVersion_Y) return (bInDotVersion_X == false) ? -1 : 1;

                // Nothing to choose from
                if (bInDotVersion_X == false) return CUninstallEntry.cmpByName(x, y);

                // The case of No.Language
                string sLocalPidX = ((sIDX.Length <= 6) ? "" : sIDX.Substring(0, nLenX - 6));
                string sLocalPidY = ((sIDY.Length <= 6) ? "" : sIDY.Substring(0, nLenY - 6));
                // Only variants of the same base ProductID, such as "ProPlusWW" for
                // "ProPlusWW.en-us", are ranked by language.
                if (String.Compare(sLocalPidX, sLocalPidY, true) != 0) return CUninstallEntry.cmpByName(x, y);

                // If the extension indicates particular MUI language - prefer the variant with our current language
                string sLang = System.Globalization.CultureInfo.CurrentCulture.Name;
                // The last five chars, such as "en-us", are matched with the culture name
                // case-insensitively.
                string sLangX = sIDX.Substring(nLenX - 5);
                string sLangY = sIDY.Substring(nLenY - 5);
                bool bIsCurLangX = (String.Compare(sLangX, sLang, true) == 0) ? true : false;
                bool bIsCurLangY = (String.Compare(sLangY, sLang, true) == 0) ? true : false;
                if (bIsCurLangX != bIsCurLangY) return (bIsCurLangX == false) ? 1 : -1;


                // Sort by name
                return CUninstallEntry.cmpByName(x, y);
            }
            #endregion
        }

        /// <summary>
        /// Flags combined with |. Default skips hidden entries and updates. SkipNoOfficeRepair is
        /// applied only by GetOfficeUninstallEntries; GetUninstallEntries ignores it.
        /// </summary>
        [Flags]
        public enum EUninstallEntryFilter
        {
            None = 0,
            SkipHiddens = 1,
            SkipUpdates = 2,
            SkipNoModify = 4,
            SkipNoOfficeRepair = 8,
            Default = SkipHiddens | SkipUpdates,
            Default4Repair = Default | SkipNoOfficeRepair,
            Default4Modify = Default | SkipNoModify,
        }

        public enum EUninstallEntryMode
        {
            AllUsers = 1,
            CurrentUser = 2,
        }

        public enum EUninstallEntryBitness
        {
            x86 = 32,
            x64 = 64,
        }
        #endregion

        /// <summary>
        /// Returns the list of all applicable installed software entries from registry (or null if none found)
        /// </summary>
        public static List<CUninstallEntry> GetUninstallEntries(EUninstallEntryFilter eFilter = EUninstallEntryFilter.Default,
            EUninstallEntryMode? peMode = null, EUninstallEntryBitness? peBitness = null)
        {
            // Returns null, not an empty list, when nothing passes the filters.
            List<CUninstallEntry> arResult = new List<CUninstallEntry>();

            // Passes scan HKLM 32, HKCU 32, HKLM 64 and HKCU 64. This order does not survive the
            // sort by name below.
            for (int nPass = 0; nPass < 4; nPass++)
            {
                EUninstallEntryMode eMode;
                EUninstallEntryBitness eBitness;

                // Decide which registry branch to scan in this pass
                switch (nPass)
                {
                    case 0:
                        eMode = EUninstallEntryMode.AllUsers;
                        eBitness = EUninstallEntryBitness.x86;
                        break;
                    case 1:
                        eMode = EUninstallEntryMode.CurrentUser;
                        eBitness = EUninstallEntryBitness.x86;
                        break;
                    case 2:
                        eMode = EUninstallEntryMode.AllUsers;
                        eBitness = EUninstallEntryBitness.x64;
                        break;
                    case 3:
                        eMode = EUninstallEntryMode.CurrentUser;
                        eBitness = EUninstallEntryBitness.x64;
                        break;
                    default:
                        throw new Exception("ASSERT");
                }

                // Skip the branches not requested (or not available)
                if ((peMode != null) && (peMode.Value != eMode)) continue;
                if ((peBitness != null) && (peBitness.Value != eBitness)) continue;
                // A 64-bit view is skipped on a 32-bit OS.
                if ((eBitness == EUninstallEntryBitness.x64) && (Environment.Is64BitOperatingSystem == false)) continue;
                if ((eBitness == EUninstallEntryBitness.x64) && (eMode == EUninstallEntryMode.CurrentUser)) continue;    // HKCU\Software is one for both views: read in the x86 pass

                RegistryKey RK = null, RK2 = null;

                try
                {
                    RK = RegistryKey.OpenBaseKey((eMode == EUninstallEntryMode.AllUsers) ? RegistryHive.LocalMachine : RegistryHive.CurrentUser,
                        (eBitness == EUninstallEntryBitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64);
                    RK2 = RK.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
                    // continue still runs the finally, which closes RK.
                    if (RK2 == null)
                        continue;

                    string[] arKeys = RK2.GetSubKeyNames();
                    int n = (arKeys == null) ? 0 : arKeys.Length;
                    for (int i = 0; i < n; i++)
                    {
                        RegistryKey RK3 = null;

                        try
                        {
                            RK3 = RK2.OpenSubKey(arKeys[i]);
                            if (RK3 == null)
                                continue;

                            string sDisplayName = RK3.GetValue("DisplayName") as string;
                            string sUninstallString = RK3.GetValue("UninstallString") as string;
                            // Entries without an UninstallString are dropped whatever the filter.
                            if (string.IsNullOrEmpty(sUninstallString))
                                continue;

                            // Hidden entries
                            bool bHidden = (obj2int(RK3.GetValue("SystemComponent")) == 0) ? false : true;
                            // Any nonzero SystemComponent DWORD marks the entry hidden.
                            if (bHidden && ((eFilter & EUninstallEntryFilter.SkipHiddens) == EUninstallEntryFilter.SkipHiddens))
                                continue;

                            // Updates
                            string sParentKeyName = RK3.GetValue("ParentKeyName") as string;
                            // A non-empty ParentKeyName marks an update of another entry.
                            bool bUpdate = !string.IsNullOrEmpty(sParentKeyName);
                            if (bUpdate && ((eFilter & EUninstallEntryFilter.SkipUpdates) == EUninstallEntryFilter.SkipUpdates))
                                continue;

                            // Not modifiable entries
                            bool bNoModify = (obj2int(RK3.GetValue("NoModify")) == 0) ? false : true;
                            string sModifyPath = RK3.GetValue("ModifyPath") as string;
                            // With SkipNoModify, an entry is dropped when NoModify is set or
                            // ModifyPath is empty.
                            if ((bNoModify || string.IsNullOrEmpty(sModifyPath)) && ((eFilter & EUninstallEntryFilter.SkipNoModify) == EUninstallEntryFilter.SkipNoModify))
                                continue;

                            // ProductCodes is kept only when it is stored as a multi-string. The
                            // array was just read, so it is taken without cloning.
                            arResult.Add(new CUninstallEntry(eMode, eBitness, arKeys[i], sParentKeyName, bHidden, sDisplayName,
                                RK3.GetValue("Publisher") as string, RK3.GetValue("DisplayVersion") as string,
                                (obj2int(RK3.GetValue("NoRemove")) == 0) ? false : true, sUninstallString, bNoModify, sModifyPath,
                                RK3.GetValue("ProductCodes") as string[], false));
                        }
                        catch (Exception)
                        {
                        }

                        finally
                        {
                            if (RK3 != null)
                                RK3.Close();
                        }
                    }
                }
                catch (Exception)
                {
                }

                finally
                {
                    if (RK != null)
                        RK.Close();
                    if (RK2 != null)
                        RK2.Close();
                }
            }

            // Sort the result array by name
            if (arResult.Count > 1)
                arResult.Sort(CUninstallEntry.cmpByName);

            // Done
            return (arResult.Count == 0) ? null : arResult;
        }

        /// <summary>
        /// Returns the array of all applicable installed Office entries from registry
        /// </summary>
        /// <param name="eFilter"></param>
        /// <param name="peMode"></param>
        /// <param name="peBitness"></param>
        public static List<COfficeUninstallEntry> GetOfficeUninstallEntries(EUninstallEntryFilter eFilter,
            EUninstallEntryMode? peMode = null, EUninstallEntryBitness? peBitness = null)
        {
            // Unlike GetUninstallEntries, this returns an empty list, never null.
            List<COfficeUninstallEntry> arResult = new List<COfficeUninstallEntry>();

            // eFilter is passed through, so SkipNoModify also drops entries whose ModifyPath the
            // repair detection would have used.
            List<CUninstallEntry> arAllEntries = GetUninstallEntries(eFilter, peMode, peBitness);

            int n = (arAllEntries == null) ? 0 : arAllEntries.Count;
            for (int i = 0; i < n; i++)
            {
                string sGUID;
                CUninstallEntry o = arAllEntries[i];
                int nPC = (o.ProductCodes == null) ? 0 : o.ProductCodes.Length;

                // 1) If KeyName == GUID and it's an Office25 GUID -> add (as "Office25")
                if (o.KeyName.Length >= 38)
                {
                    // The first 38 chars form a braced GUID. An Office GUID key is taken whatever
                    // its publisher or ProductCodes.
                    sGUID = o.KeyName.Substring(0, 38);
                    if (OfficeInfo.IsOfficeGUID(sGUID))
                    {
                        arResult.Add(new_OfficeUninstallEntry(o));
                        continue;
                    }
                }

                // We care only about entries published by Microsoft
                if ((!string.IsNullOrEmpty(o.Publisher)) && (o.Publisher.TrimStart().StartsWith("MICROSOFT", StringComparison.OrdinalIgnoreCase)))
                {
                    // 2) If - however - there are no Product Codes accompanying the key, the entry may come from C2R product
                    if (nPC == 0)
                    {
                        // The publisher must start with "MICROSOFT" in any case, ignoring leading
                        // blanks. Such an entry without ProductCodes is kept only when its
                        // ModifyPath shows the C2R client.
                        COfficeUninstallEntry aux = new_OfficeUninstallEntry(o);
                        if ((aux.IsC2ROffice != null) && (aux.IsC2ROffice.Value == true))
                            arResult.Add(aux);
                    }

                    // 3) There is a ProductCodes. If there is an Office25 GUID inside, we claim it is Office25
                    else
                    {
                        COfficeUninstallEntry aux = new_OfficeUninstallEntry(o);
                        // Kept only when at least one ProductCodes item parses as an Office GUID.
                        if ((aux.ProductCodesAsIDs != null) && (aux.ProductCodesAsIDs.Length > 0))
                            arResult.Add(new_OfficeUninstallEntry(o));
                    }
                }
            }

            // Screen out the entries which have no reliable repair option?
            if ((eFilter & EUninstallEntryFilter.SkipNoOfficeRepair) == EUninstallEntryFilter.SkipNoOfficeRepair)
                for (int i = arResult.Count - 1; i >= 0; i--)
                    if (string.IsNullOrEmpty(arResult[i].RepairOfficePath))
                        arResult.RemoveAt(i);

            // Sort the result array by importance
            if (arResult.Count > 1)
                arResult.Sort(COfficeUninstallEntry.cmpByImportance);

            // Done
            return arResult;
        }
        /// <summary>
        /// Classifies the entry from its ModifyPath. OfficeClickToRun.exe marks C2R, and setup.exe
        /// in an "Office Setup Controller" folder marks standard Office. Anything else, including
        /// NoModify set or no ModifyPath, leaves the type unknown. On an exception, whatever was
        /// found before it is still used.
        /// </summary>
        private static COfficeUninstallEntry new_OfficeUninstallEntry(CUninstallEntry entry)
        {
            bool? pbC2R = null;
            string sStdPID = null;
            string sStdRepairPath = null;
            string sC2RQRepairPath = null, sC2RFRepairPath = null;
            string sC2RCulture = null, sC2RPlatform = null;

            try
            {
                string sAppPath = null;
                string[] arArgs = null;
                int nArgs = 0;

                // Break the modify path into parts
                if ((!string.IsNullOrEmpty(entry.ModifyPath)) && (entry.NoModify == false))
                {
                    SplitCmdLine(entry.ModifyPath, out sAppPath, out arArgs);
                    nArgs = (arArgs == null) ? 0 : arArgs.Length;

                    // Process the parts if the application path was found
                    if (!string.IsNullOrEmpty(sAppPath))
                    {
                        string sFile = Path.GetFileName(sAppPath);
                        // Name of the folder that holds the exe, e.g. "Office Setup Controller"
                        // for "...\Office Setup Controller\setup.exe".
                        string sFolder = Path.GetFileName(Path.GetDirectoryName(sAppPath));

                        // C2R Office has "OfficeClickToRun.exe"
                        if (String.Compare(sFile, "OfficeClickToRun.exe", true) == 0)
                        {
                            pbC2R = true;
                        }

                        // Standard Office has "setup.exe" in the "Office Setup Controller" folder
                        else if (String.Compare(sFolder, "Office Setup Controller", true) == 0 &&
                            String.Compare(sFile, "setup.exe", true) == 0)
                        {
                            pbC2R = false;
                        }

                        // If the product is determined...
                        if (pbC2R != null)
                        {
                            // Standard Office has "setup.exe"
                            if (pbC2R == false)
                            {
                                // We seek an argument after "/modify". On success it is accepted as ProductID
                                int nModifyArg = -1, nPIDArg = -1;
                                // Only the first "/modify" counts, and the argument after it is
                                // taken as the ProductID. When nothing follows it, no repair path
                                // is built.
                                for (int i = 0; i < nArgs; i++)
                                    if (String.Compare(arArgs[i], "/modify", true) == 0)
                                    {
                                        nModifyArg = i;
                                        nPIDArg = (i + 1 < nArgs) ? (i + 1) : -1;
                                        break;
                                    }

                                // Found it?
                                if ((nModifyArg >= 0) && (nPIDArg >= 0))
                                {
                                    string sCmdLine = string.Format("\"{0}\"", sAppPath);
                                    // Example: "...setup.exe" /modify ProWW /x gives ProductID
                                    // ProWW and "...setup.exe" /repair ProWW /x. The path is
                                    // always re-quoted.
                                    for (int i = 0; i < nArgs; i++)
                                        sCmdLine += " " + ((i == nModifyArg) ? "/repair" : arArgs[i]);  // In standard Office, only "/modify" is replaced by "/repair"
                                    sStdPID = arArgs[nPIDArg];
                                    sStdRepairPath = sCmdLine;
                                }
                            }

                            // C2R Office have several params, but what we really seek is the last string formatted 'Scenario=...'
                            else if (pbC2R == true)
                            {
                                int nScenario = -1, nRepairType = -1;
                                string scenario = null;
                                string culture = null;
                                // The last Scenario= argument wins. Prefixes match in any case,
                                // and each value is the text after the first '='. platform= is
                                // kept even when no repair scenario is found.
                                for (int i = 0; i < nArgs; i++)
                                {
                                    string s = arArgs[i];
                                    if (s.StartsWith("Scenario=", StringComparison.OrdinalIgnoreCase))
                                    {
                                        nScenario = i;
                                        scenario = s.Substring(s.IndexOf('=') + 1);
                                    }
                                    else if (s.StartsWith("culture=", StringComparison.OrdinalIgnoreCase))
                                    {
                                        culture = s.Substring(s.IndexOf('=') + 1);
                                    }
                                    // RepairType might be omitted on QuickRepair...
                                    else if (s.StartsWith("RepairType=", StringComparison.OrdinalIgnoreCase))
                                    {
                                        nRepairType = i;
                                    }
                                    else if (s.StartsWith("platform=", StringComparison.OrdinalIgnoreCase))
                                    {
                                        sC2RPlatform = s.Substring(s.IndexOf('=') + 1);
                                    }
                                }
                                // A repair line is built only when the scenario is Repair in any
                                // case, and culture is kept only then.
                                if ((nScenario >= 0) && String.Compare(scenario, "Repair", true) == 0)
                                {
                                    string sCmdLine = string.Format("\"{0}\"", sAppPath);
                                    for (int i = 0; i < nArgs; i++)
                                        if (i != nRepairType)
                                            sCmdLine += " " + arArgs[i];    // In C2R Office, nothing is replaced; we just need to remove "RepairType=..."
                                    // Example: args scenario=Repair platform=x86
                                    // RepairType=FullRepair give "...OfficeClickToRun.exe"
                                    // scenario=Repair platform=x86 RepairType=QuickRepair, and the
                                    // same line ending in FullRepair.
                                    sC2RQRepairPath = sCmdLine + " RepairType=QuickRepair";
                                    sC2RFRepairPath = sCmdLine + " RepairType=FullRepair";
                                    sC2RCulture = culture;
                                }
                            }
                        }
                    }
                }
            }

            // Oops
            catch (Exception)
            {
            }

            // Done
            return new COfficeUninstallEntry(entry, pbC2R, sStdPID, sStdRepairPath, sC2RQRepairPath, sC2RFRepairPath, sC2RCulture, sC2RPlatform);
        }
        /// <summary>
        /// The file name is the first token with its outer quotes removed, while the remaining
        /// tokens keep their quotes. Example: "C:\a b\x.exe" /m "p q" gives C:\a b\x.exe and [/m,
        /// "p q"]. arArguments is null when there are none.
        /// </summary>
        private static void SplitCmdLine(string sPath, out string sFilename, out string[] arArguments)
        {
            // Splits the command line into the (unquoted) file name and the list of the following arguments

            int n = 0;
            string Params = null;

            // Reset all output
            sFilename = null;
            arArguments = null;

            // Something to parse?
            if (String.IsNullOrEmpty(sPath)) return;

            // Extract filename (specific), then arguments (generic)
            sFilename = SplitCmdLine_NextTokenQ(sPath, ref n);
            // n points past the blank that ended the file name, or at the end of the string.
            Params = (n >= sPath.Length) ? null : sPath.Substring(n);        // == null for "a.bat"

            // Decide the Filename - "Unquote" it (if it is really quoted)
            if ((sFilename.Length >= 2) && sFilename.StartsWith("\"") && sFilename.EndsWith("\""))
                sFilename = sFilename.Substring(1, sFilename.Length - 2);

            // Parse the other arguments, add them all to the resulting string array
            if (!String.IsNullOrEmpty(Params))
            {
                string sAux;
                int i = 0;
                List<string> aux = new List<string>();

                while ((sAux = SplitCmdLine_NextTokenQ(Params, ref i)) != null)
                    aux.Add(sAux);
                arArguments = (aux.Count == 0) ? null : aux.ToArray();
            }
        }

        /// <summary>
        /// Cuts a token from the specified string, starting at i
        /// </summary>
        /// <param name="s">The string to cut from</param>
        /// <param name="i">The current position; it will be updated accordingly</param>
        private static string SplitCmdLine_NextTokenQ(string s, ref int i)
        {
            // Spaces and tabs inside double quotes do not end a token, and the quotes stay in it.
            // Example: on `  ab "c d" e` from 0, the first call returns ab with i at 5, and the
            // next returns "c d" with i at 11. Returns null once only blanks remain.
            int auxS = -1, auxE = -1;
            bool bInside = false;
            int n = (s == null) ? 0 : s.Length;

            while (i < n)
            {
                char c = s[i];
                bool bIsNeutral = (c == ' ') || (c == '\t');
                bool bIsQuote = (!bIsNeutral) && (c == '"');

                // Mark first non-neutral char as start of the token; track the last non-neutral as the end of it
                if (!bIsNeutral)
                {
                    if (auxS < 0)
                        auxS = i;
                    auxE = i;
                }

                // If inside a ""-marked chunk, mark to the first '"'
                if (bInside)
                {
                    if (bIsQuote)
                        bInside = false;
                }

                // If " inside, we start a quoting
                else if (bIsQuote)
                {
                    bInside = true;
                }

                // If outside quotation, and it's a neutral character after at least one non-neutral char, we have a full token!
                else if ((bIsNeutral) && (auxS >= 0))
                {
                    // The blank ends the token and is consumed, so the next call starts after it.
                    auxE = i - 1;
                    i++;
                    break;
                }

                i++;
            }

            return (auxS >= 0) ? s.Substring(auxS, auxE - auxS + 1) : null;
        }


        /// <summary>
        /// Only a boxed int, as a registry DWORD gives, converts. Null, QWORD and string values
        /// give nDefault.
        /// </summary>
        private static int obj2int(object oValue, int nDefault = 0)
        {
            return ((oValue == null) || (!(oValue is int))) ? nDefault : (int)(oValue);
        }

        #endregion

        #region Click-to-Run

        /// <summary>
        /// Upon success, returns the full path to the Click-to-run (C2R) Office client executable, or null (if cant determine)
        /// </summary>
        public static string OfficeC2RClientPath
        {
            // Reads the native HKLM view. The path is built but not checked for existence. A
            // ClientFolder that is not a string makes the cast throw, which leaves null.
            get
            {
                RegistryKey RK = null, RK2 = null;
                string sRes = null;

                try
                {
                    RK = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    RK2 = RK.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration");
                    if (RK2 != null)
                    {
                        string sFolder = (string)RK2.GetValue("ClientFolder");
                        if (!string.IsNullOrEmpty(sFolder))
                            sRes = Path.Combine(sFolder, "OfficeC2RClient.exe");
                    }
                }
                catch (System.Exception)
                {
                }

                finally
                {
                    if (RK != null)
                        RK.Close();
                    if (RK2 != null)
                        RK2.Close();
                }

                return sRes;
            }
        }

        /// <summary>
        /// Returns the version of the installed C2R Office as reported by its client (ClientVersionToReport), or null
        /// </summary>
        public static string C2RClientVersionToReport
        {
            get
            {
                RegistryKey RK = null, RK2 = null;
                string sRes = null;

                try
                {
                    RK = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    RK2 = RK.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration");
                    // A value that is not a string makes the cast throw, and the result stays
                    // null.
                    if (RK2 != null)
                        sRes = (string)RK2.GetValue("ClientVersionToReport");
                }
                catch (System.Exception)
                {
                }

                finally
                {
                    if (RK != null)
                        RK.Close();
                    if (RK2 != null)
                        RK2.Close();
                }

                return sRes;
            }
        }

        /// <summary>
        /// Returns a List containing the ProductReleaseIDs of the installed C2R Office, or null if there are none
        /// </summary>
        public static List<string> C2RProductReleaseIDs
        {
            get
            {
                RegistryKey RK = null, RK2 = null;
                string sValue = null;
                List<string> arRes = null;

                try
                {
                    RK = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    RK2 = RK.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration");
                    if (RK2 != null)
                    {
                        sValue = (string)RK2.GetValue("ProductReleaseIDs");
                        sValue = (sValue == null) ? string.Empty : sValue.Trim();

                        if (string.IsNullOrEmpty(sValue) == false)
                        {
                            // Commas or semicolons separate the IDs. Empty parts are dropped, but
                            // parts are not trimmed: "O365ProPlusRetail,VisioProXVolume" gives two
                            // IDs.
                            string[] arParts = sValue.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            int n = (arParts == null) ? 0 : arParts.Length;
                            if (n > 0)
                                arRes = new List<string>();
                            for (int i = 0; i < n; i++)
                                arRes.Add(arParts[i]);
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                finally
                {
                    if (RK != null)
                        RK.Close();
                    if (RK2 != null)
                        RK2.Close();
                }

                return arRes;
            }
        }

        public enum EOffice16Version
        {
            Unknown = 0,
            Office365 = 0x01,
            Office2016 = 0x02,
            Office2019 = 0x03,
        }

        /// <summary>
        /// Decyphers the actual version of the Office installed
        /// </summary>
        public static EOffice16Version C2ROffice16Version
        {
            get
            {
                List<string> arReleaseIDs = C2RProductReleaseIDs;
                int n = (arReleaseIDs == null) ? 0 : arReleaseIDs.Count;

                int n365 = 0;
                int n2016 = 0;
                int n2019 = 0;
                // Priority is Office365, then 2019, then 2016, so one O365 ID outweighs all
                // others. Visio and SkypeforBusiness IDs are ignored, and any other ID without
                // "2019" counts as 2016. Example: ProPlus2019Volume and VisioProXVolume give
                // Office2019. No IDs at all, or only ignored ones, give Unknown.
                for (int i = 0; i < n; i++)
                {
                    string s = arReleaseIDs[i];

                    // Some Office 365 IDs I've seen: "365ProPlusRetail", "O365BusinessRetail", "ProjectProXVolume", "SkypeforBusinessEntryRetail", "VisioProXVolume", "VisioProXVolume", "VisioProXVolume"
                    if (s.StartsWith("O365", StringComparison.OrdinalIgnoreCase))
                    {
                        n365++;
                    }

                    // These do not tell the Office version
                    else if ((s.StartsWith("SkypeforBusiness", StringComparison.OrdinalIgnoreCase)) ||
                        (s.StartsWith("Visio", StringComparison.OrdinalIgnoreCase)))
                    {
                    }
                    else if (s.IndexOf("2019", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        n2019++;
                    }
                    else
                    {
                        n2016++;
                    }
                }

                if (n365 > 0) return EOffice16Version.Office365;
                if (n2019 > 0) return EOffice16Version.Office2019;
                if (n2016 > 0) return EOffice16Version.Office2016;
                return EOffice16Version.Unknown;
            }
        }

        #endregion
    }
}
