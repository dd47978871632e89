namespace JaldaRel
{
    using Microsoft.Win32;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Windows version: the OS version info of ntdll/kernel32 and the names Windows shows (HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion)
    /// </summary>
    internal static class WinapiTools
    {
        private const string REG_PATH_CURRENTVERSION = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// OSVERSIONINFOEXW; set dwOSVersionInfoSize to Marshal.SizeOf before the call
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OSVERSIONINFOEX
        {
            /// <summary>
            /// This must be set to Marshal.SizeOf(typeof(OSVERSIONINFOEX)) before either call, or
            /// the call fails.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// With CharSet.Unicode this is 128 WCHARs inline, matching szCSDVersion[128]. Field
            /// order and sizes must stay as in OSVERSIONINFOEXW, or the struct's size and offsets
            /// break.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// The true version of Windows (not shimmed by the application's manifest); returns NTSTATUS (0 == success)
        /// </summary>
        [DllImport("ntdll.dll", CharSet = CharSet.Unicode)]
        public static extern int RtlGetVersion(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// The result follows the compatibility declared in the application's manifest, unlike
        /// RtlGetVersion. On false, Marshal.GetLastWin32Error gives the cause.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// The names of this Windows as the registry gives them: ProductName ("Windows 10 Pro"),
        /// CurrentBuildNumber ("19045"), DisplayVersion or else ReleaseId ("22H2", "1909") and UBR ("3803"); null for what is missing.
        /// Returns false if the key cannot be read.
        /// </summary>
        public static bool GetWindowsDisplayVersion(out string sProductName, out string sCurrentBuildNumber, out string sReleaseId, out string sBuildUbr)
        {
            RegistryKey RK = null, RK2 = null;

            // The outs are set before the try so that every return path, including the catch,
            // leaves them defined.
            sProductName = null;
            sCurrentBuildNumber = null;
            sReleaseId = null;
            sBuildUbr = null;

            try
            {
                // The view is chosen explicitly so that a 32-bit process on 64-bit Windows reads
                // the native key.
                RK = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RK2 = RK.OpenSubKey(REG_PATH_CURRENTVERSION);
                if (RK2 == null)
                    return false;

                sProductName = RK2.GetValue("ProductName") as string;
                sCurrentBuildNumber = RK2.GetValue("CurrentBuildNumber") as string;
                sReleaseId = RK2.GetValue("DisplayVersion") as string;     // Windows 10 20H2 and later
                // An empty DisplayVersion falls back to ReleaseId, which older Windows 10 builds
                // have.
                if (string.IsNullOrEmpty(sReleaseId))
                    sReleaseId = RK2.GetValue("ReleaseId") as string;
                object oUbr = RK2.GetValue("UBR");
                // A REG_DWORD comes back as a signed int. The cast to uint keeps large values
                // positive, e.g. -1 prints as 4294967295.
                if (oUbr is int)
                    sBuildUbr = ((uint)(int)oUbr).ToString();

                return true;
            }
            catch (Exception)
            {
                return false;
            }

            finally
            {
                if (RK2 != null)
                    RK2.Close();
                if (RK != null)
                    RK.Close();
            }
        }
    }
}
