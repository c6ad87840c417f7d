/*
 * Two enums name Windows releases and bitness; unknownVersion is the zero value and so the
 * default.
 */
namespace CCFinder.Utils {
    public enum WindowsVersion {
        unknownVersion,
        Win98,
        WinME,
        Win2000,
        WinNT,
        WinServer2003,
        WinXP,
        Win7,
        WinVista
    }

    public enum WindowsVersionBitness {
        x32bit,
        x64bit
    }



}
