using System;

namespace CCFinder.Utils
{
    public static class WindowsVersionInfo
    {
        /// <summary>
        /// Windows 7 and every later version give Win7.
        /// </summary>
        public static WindowsVersion Version
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                int major = os.Version.Major;
                int minor = os.Version.Minor;
                if (os.Platform == PlatformID.Win32Windows)
                {
                    return minor == 90 ? WindowsVersion.WinME : minor == 10 ? WindowsVersion.Win98 : WindowsVersion.unknownVersion;
                }
                if (os.Platform != PlatformID.Win32NT)
                {
                    return WindowsVersion.unknownVersion;
                }
                if (major == 4)
                {
                    return WindowsVersion.WinNT;
                }
                if (major == 5)
                {
                    return minor == 0 ? WindowsVersion.Win2000 : minor == 1 ? WindowsVersion.WinXP : WindowsVersion.WinServer2003;
                }
                if (major == 6 && minor == 0)
                {
                    return WindowsVersion.WinVista;
                }
                return major >= 6 ? WindowsVersion.Win7 : WindowsVersion.unknownVersion;
            }
        }
    }
}
