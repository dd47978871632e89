/*
 * Looks up installed products through the Windows Installer and uninstall registry keys.
 * GetProductInfo goes from an upgrade code to its product codes through the UpgradeCodes key, then
 * reads the first product's uninstall entry. FindProductInfo instead scans every uninstall entry
 * for a matching display name and maps the product code back to an upgrade code. Both search HKLM
 * before HKCU and the 32-bit view before the 64-bit one, returning the first hit as a ProductInfo.
 * Guid2Hex and Hex2Guid convert between braced GUID text and the 32-character nibble-swapped form
 * used for key and value names under UpgradeCodes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace JaldaRel
{
    static class ISTools
    {
        /// <summary>
        /// Subkey names here are upgrade codes in Guid2Hex form, and the value names under each are
        /// product codes in the same form. They are read from HKLM in the native view only.
        /// </summary>
        private const string REG_PATH_UPGRADECODES = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes";
        /// <summary>
        /// Each entry here is a subkey named by a product code, holding DisplayName, DisplayVersion
        /// and the other fields copied into ProductInfo.
        /// </summary>
        private const string REG_PATH_UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Only the first product code mapped to the upgrade code is used; any others are ignored.
        /// Returns null when none is mapped, when no view holds its uninstall entry, or when
        /// anything throws.
        /// </summary>
        public static ProductInfo GetProductInfo(string sUpgradeCode)
        {
            ProductInfo pi = null;
            RegistryKey rkLM32 = null;
            RegistryKey rkCU32 = null;
            RegistryKey rkLM64 = null;
            RegistryKey rkCU64 = null;
            RegistryKey rkMain = null;
            try
            {
                string[] aProductCodes = ISTools.UpgradeCode2ProductCodes(sUpgradeCode);
                int nProductCodes = (aProductCodes==null ? 0 : aProductCodes.Length);
                string sProductCode = null;
                if (nProductCodes == 0)
                    return null;
                sProductCode = aProductCodes[0];

                // work with HKLM 32-но битный вариант
                rkLM32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                rkCU32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

                // On a 32-bit OS the 64-bit handles stay null, and steps 1 and 3 are skipped.
                if (Environment.Is64BitOperatingSystem)
                {
                    // work with HKLM 64-х битный вариант
                    rkLM64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    rkCU64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }

                int nStep;
                // The order sets precedence: HKLM 32-bit, HKLM 64-bit, HKCU 32-bit, HKCU 64-bit.
                // The first view holding the product's uninstall key wins, so a product present in
                // both HKLM views is reported with Bitness 32 and ForAllUsers true.
                for(nStep=0;nStep<4;nStep++)
                {
                    RegistryKey rk = null;
                    int nBitness = 0;
                    bool bForAllUsers = true;
                    switch (nStep)
                    {
                        case 0:
                            rk = rkLM32; nBitness = 32; bForAllUsers = true;
                            break;
                        case 1:
                            rk = rkLM64; nBitness = 64; bForAllUsers = true;
                            break;
                        case 2:
                            rk = rkCU32; nBitness = 32; bForAllUsers = false;
                            break;
                        case 3:
                            rk = rkCU64; nBitness = 64; bForAllUsers = false;
                            break;
                        default:
                            throw new Exception("iStep");
                    }

                    if (rk == null)
                        continue;

                    rkMain = rk.OpenSubKey(REG_PATH_UNINSTALL + @"\" + sProductCode);
                    if (rkMain != null)
                    {
                        pi = new ProductInfo();
                        pi.UpgradeCode = sUpgradeCode;
                        pi.ProductCode = sProductCode;
                        pi.Bitness = nBitness;
                        pi.ForAllUsers = bForAllUsers;

                        pi.DisplayName = rkMain.GetValue("DisplayName") as string;
                        pi.DisplayVersion = rkMain.GetValue("DisplayVersion") as string;
                        pi.Publisher = rkMain.GetValue("Publisher") as string;
                        // EstimatedSize is stored as a DWORD and so arrives boxed as int; absence
                        // or any other type gives 0.
                        pi.EstimatedSizeKB = obj2int(rkMain.GetValue("EstimatedSize"), 0);
                        pi.InstallDate = rkMain.GetValue("InstallDate") as string;
                        pi.InstallLocation = rkMain.GetValue("InstallLocation") as string;
                        pi.UninstallString = rkMain.GetValue("UninstallString") as string;
                        // Returning here still runs finally, which closes rkMain and the base
                        // keys.
                        return pi;
                    }
                }

            }
            catch (Exception exc)
            {
            }
            finally
            {
                if (rkLM32 != null)
                    rkLM32.Close();
                if (rkCU32 != null)
                    rkCU32.Close();
                if (rkLM64 != null)
                    rkLM64.Close();
                if (rkCU64 != null)
                    rkCU64.Close();
                if (rkMain != null)
                    rkMain.Close();
            }

            return pi;
        }

        /// <summary>
        /// Exact match on DisplayName, ignoring case; a null or empty name returns null at once.
        /// Within a view the first matching subkey in enumeration order wins. The same
        /// HKLM-before-HKCU, 32-before-64 order as GetProductInfo applies.
        /// </summary>
        public static ProductInfo FindProductInfo(string sProductDisplayName)
        {
            ProductInfo pi = null;
            RegistryKey rkLM32 = null;
            RegistryKey rkCU32 = null;
            RegistryKey rkLM64 = null;
            RegistryKey rkCU64 = null;
            RegistryKey rkUnInstall = null;

            if(string.IsNullOrEmpty(sProductDisplayName))
                return null;

            try
            {
                // work with HKLM 32-но битный вариант
                rkLM32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                rkCU32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

                if (Environment.Is64BitOperatingSystem)
                {
                    // work with HKLM 64-х битный вариант
                    rkLM64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    rkCU64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }

                int iStep;
                for (iStep = 0; iStep < 4; iStep++)
                {
                    RegistryKey rk = null;
                    int nBitness = 0;
                    bool bForAllUsers = true;
                    string[] aProductCodes = null;
                    int nProductCodes = 0;
                    switch (iStep)
                    {
                        case 0:
                            rk = rkLM32; nBitness = 32; bForAllUsers = true;
                            break;
                        case 1:
                            rk = rkLM64; nBitness = 64; bForAllUsers = true;
                            break;
                        case 2:
                            rk = rkCU32; nBitness = 32; bForAllUsers = false;
                            break;
                        case 3:
                            rk = rkCU64; nBitness = 64; bForAllUsers = false;
                            break;
                        default:
                            throw new Exception("iStep");
                    }

                    if (rk == null)
                        continue;

                    rkUnInstall = rk.OpenSubKey(REG_PATH_UNINSTALL);
                    if (rkUnInstall != null)
                    {
                        aProductCodes = rkUnInstall.GetSubKeyNames();
                        nProductCodes = (aProductCodes == null ? 0 : aProductCodes.Length);
                        for (int iProductCode = 0; iProductCode < nProductCodes; iProductCode++)
                        {
                            string sProductCode = aProductCodes[iProductCode];

                            RegistryKey rkMain = null;
                            string sValue = null;
                            // Errors for one entry are swallowed, so the scan goes on with the
                            // next subkey.
                            try
                            {
                                rkMain = rkUnInstall.OpenSubKey(sProductCode);
                                if (rkMain == null)
                                    continue;

                                sValue = rkMain.GetValue("DisplayName") as string;
                                if (string.IsNullOrEmpty(sValue))
                                    continue;

                                // Case-insensitive comparison: "my tool" matches "My Tool".
                                if (string.Compare(sValue, sProductDisplayName, true) == 0)
                                {
                                    pi = new ProductInfo();
                                    pi.ProductCode = sProductCode;
                                    // Reverse lookup over all of UpgradeCodes. It gives null when
                                    // no upgrade code lists this product code, or when the subkey
                                    // name is not a GUID, because Guid2Hex throws inside that
                                    // method and the throw is caught there.
                                    pi.UpgradeCode = ISTools.ProductCode2UpgradeCode(pi.ProductCode);
                                    pi.Bitness = nBitness;
                                    pi.ForAllUsers = bForAllUsers;

                                    pi.DisplayName = rkMain.GetValue("DisplayName") as string;
                                    pi.DisplayVersion = rkMain.GetValue("DisplayVersion") as string;
                                    pi.Publisher = rkMain.GetValue("Publisher") as string;
                                    pi.EstimatedSizeKB = obj2int(rkMain.GetValue("EstimatedSize"), 0);
                                    pi.InstallDate = rkMain.GetValue("InstallDate") as string;
                                    pi.InstallLocation = rkMain.GetValue("InstallLocation") as string;
                                    pi.UninstallString = rkMain.GetValue("UninstallString") as string;
                                    return pi;
                                }
                            }
                            catch (Exception exc)
                            {
                            }
                            finally
                            {
                                if (rkMain != null)
                                    rkMain.Close();
                            }
                        }

                        // Closed per view and set to null so finally does not close it twice;
                        // after a return from inside the loop, finally closes the one still open.
                        rkUnInstall.Close();
                        rkUnInstall = null;
                    }
                }
            }
            catch (Exception exc)
            {
            }
            finally
            {
                if (rkLM32 != null)
                    rkLM32.Close();
                if (rkCU32 != null)
                    rkCU32.Close();
                if (rkLM64 != null)
                    rkLM64.Close();
                if (rkCU64 != null)
                    rkCU64.Close();
                if (rkUnInstall != null)
                    rkUnInstall.Close();
            }

            return pi;
        }

        public class ProductInfo
        {
            public string UpgradeCode;
            public string ProductCode;
            public int Bitness;
            public bool ForAllUsers;

            public string DisplayName;
            public string DisplayVersion;
            public string Publisher;
            public int EstimatedSizeKB;
            public string InstallDate;
            public string InstallLocation;
            public string UninstallString;

            /// <summary>
            /// 32 maps to "x86" and 64 to "x64"; 0 or any other value gives an empty string.
            /// </summary>
            public string BitnessAsString
            {
                get
                {
                    switch (this.Bitness)
                    {
                        case 32:
                            return "x86";
                        case 64:
                            return "x64";
                    }
                    return "";
                }
            }

            /// <summary>
            /// Example output: "Tool" 1.2.3 x64 AllUsers, with the display name in double quotes.
            /// </summary>
            public override string ToString()
            {
                return string.Format("\"{0}\" {1} {2} {3}",
                    this.DisplayName,
                    this.DisplayVersion,
                    this.BitnessAsString,
                    this.ForAllUsers ? "AllUsers" : "CurrentUser"
                    );
            }

            /// <summary>
            /// Appends to ToString one line per identity and install field, each starting with a
            /// newline and a tab and aligned as name = value.
            /// </summary>
            public virtual string ToStringEx()
            {
                return this.ToString() + string.Format("\n\tUpgradeCode     = {0}\n\tProductCode     = {1}\n\tEstimatedSizeKB = {2}\n\tInstallDate     = {3}\n\tInstallLocation = {4}\n\tUninstallString = {5}",
                    this.UpgradeCode,
                    this.ProductCode,
                    this.EstimatedSizeKB,
                    this.InstallDate,
                    this.InstallLocation,
                    this.UninstallString
                    );
            }

        }

        /// <summary>
        /// The first product code mapped to the upgrade code, or null when there is none.
        /// </summary>
        public static string UpgradeCode2ProductCode(string sUpgradeCode)
        {
            string[] aProductCodes = UpgradeCode2ProductCodes(sUpgradeCode);
            if (aProductCodes != null && aProductCodes.Length > 0)
                return aProductCodes[0];

            return null;
        }


        /// <summary>
        /// The value names are packed product codes; each is converted back, and any name that is
        /// not 32 hex characters is skipped. Returns null rather than an empty array when nothing
        /// converts. It also returns null when the upgrade code is not a GUID, since Guid2Hex's
        /// exception is caught.
        /// </summary>
        public static string[] UpgradeCode2ProductCodes(string sUpgradeCode)
        {
            RegistryKey rkBase = null;
            RegistryKey rkUpgradeCodes = null;
            try
            {
                // Native view: the 64-bit registry on a 64-bit OS, so the result does not depend
                // on whether the process is 32- or 64-bit.
                rkBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                rkUpgradeCodes = rkBase.OpenSubKey(REG_PATH_UPGRADECODES + @"\" + Guid2Hex(sUpgradeCode));
                if (rkUpgradeCodes == null)
                    return null;
                string[] aProductCodes = rkUpgradeCodes.GetValueNames();
                int nProductCodes = (aProductCodes == null ? 0 : aProductCodes.Length);
                if (nProductCodes == 0)
                    return null;

                List<string> listCodes = new List<string>();
                for (int i = 0; i < nProductCodes; i++)
                {
                    try
                    {
                        listCodes.Add(Hex2Guid(aProductCodes[i]));
                    }
                    catch
                    {
                    }
                }
                return listCodes.Count == 0 ? null : listCodes.ToArray();
            }
            catch (Exception exc)
            {
                return null;
            }
            finally
            {
                if (rkBase != null)
                    rkBase.Close();
                if (rkUpgradeCodes != null)
                    rkUpgradeCodes.Close();
            }
        }

        /// <summary>
        /// Linear scan of every upgrade code subkey. It returns the first subkey whose value names
        /// include the packed product code, compared ignoring case, converted back to a braced
        /// GUID. Returns null on no match or any error.
        /// </summary>
        public static string ProductCode2UpgradeCode(string sProductCode)
        {

            RegistryKey rkBase = null;
            RegistryKey rkUpgradeCodes = null;
            try
            {
                string sProductCode_Hex = Guid2Hex(sProductCode);

                string[] aSubKey = null;
                int nSubKey = 0;
                rkBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                rkUpgradeCodes = rkBase.OpenSubKey(REG_PATH_UPGRADECODES);
                if (rkUpgradeCodes == null)
                    return null;

                aSubKey = rkUpgradeCodes.GetSubKeyNames();
                nSubKey = (aSubKey == null ? 0 : aSubKey.Length);
                for (int iSubKey = 0; iSubKey < nSubKey; iSubKey++)
                {
                    string sSubKey = aSubKey[iSubKey];
                    string[] aValueNames = null;
                    int nValueNames = 0;
                    RegistryKey rkSK = null;

                    try
                    {
                        rkSK = rkUpgradeCodes.OpenSubKey(sSubKey);
                        if (rkSK == null)
                            continue;

                        aValueNames = rkSK.GetValueNames();
                        nValueNames = (aValueNames == null ? 0 : aValueNames.Length);
                    }
                    finally
                    {
                        // Each subkey is closed before its names are compared, so a return from
                        // the loop below leaves no handle open.
                        if (rkSK != null)
                        {
                            rkSK.Close();
                            rkSK = null;
                        }
                    }

                    for (int iValueName = 0; iValueName < nValueNames; iValueName++)
                    {
                        if (string.Compare(sProductCode_Hex, aValueNames[iValueName], true) == 0)
                            return Hex2Guid(sSubKey);
                    }
                }

                return null;
            }
            catch (Exception exc)
            {
                return null;
            }
            finally
            {
                if (rkBase != null)
                    rkBase.Close();
                if (rkUpgradeCodes != null)
                    rkUpgradeCodes.Close();
            }
        }

        /// <summary>
        /// Packs a GUID into 32 uppercase hex characters: it takes the bytes of Guid.ToByteArray,
        /// whose first three groups are little-endian, and writes each byte low nibble first. A
        /// byte 0x1F becomes "F1", and a GUID beginning {12345678- yields a result starting
        /// 87654321. Throws if sGuid is not a valid GUID.
        /// </summary>
        public static string Guid2Hex(string sGuid)
        {
            string sHexChars = "0123456789ABCDEF";
            Guid guid = new Guid(sGuid);
            byte[] aByte = guid.ToByteArray();
            StringBuilder sb = new StringBuilder(32);
            // Setting Length creates 32 slots so the indexer can write each position directly.
            sb.Length = 32;
            for (int i = 0; i < 16; i++)
            {
                int nByte = aByte[i];
                sb[2 * i] = sHexChars[nByte & 15];
                sb[2 * i + 1] = sHexChars[(nByte >> 4) & 15];
            }
            return sb.ToString();
        }

        /// <summary>
        /// Inverse of Guid2Hex: the first character of each pair is the low nibble. Lowercase input
        /// is accepted because the text is uppercased first. Throws ArgumentException on a wrong
        /// length or a non-hex character, and otherwise returns braced, uppercase GUID text.
        /// </summary>
        public static string Hex2Guid(string sHex)
        {
            string sHexChars = "0123456789ABCDEF";
            byte[] aByte = null;
            if (sHex == null || sHex.Length != 32)
                throw new ArgumentException();

            aByte = new byte[16];
            sHex = sHex.ToUpper();
            for (int iPos = 0; iPos < 16; iPos++)
            {
                int nIndex0 = sHexChars.IndexOf(sHex[2 * iPos]);
                int nIndex1 = sHexChars.IndexOf(sHex[2 * iPos + 1]);
                if (nIndex0 < 0 || nIndex1 < 0)
                    throw new ArgumentException();
                // The pair "F1" gives (1 << 4) | 15 = 0x1F.
                aByte[iPos] = (byte)((nIndex1 << 4) | nIndex0);
            }
            Guid guid = new Guid(aByte);
            return guid.ToString("B").ToUpper();
        }

        /// <summary>
        /// Only a boxed Int32 is returned as is; null or any other type gives nDefault.
        /// </summary>
        private static int obj2int(object oValue, int nDefault = 0)
        {
            if (oValue != null && oValue is Int32)
                return (Int32)oValue;
            return nDefault;
        }
    }
}
