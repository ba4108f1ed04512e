// Stand-in for the outside library AlbeLix, which can't be had: the running Windows version, read
// from Environment.OSVersion; any other system is Other.
using System;

namespace AlbeLix
{
    public enum WindowsVersion
    {
        Other = 0,
        Windows10 = 11
    }
}

namespace AlbeLix.Helper
{
    public static class WindowsVersionHelper
    {
        public static WindowsVersion Version =>
            Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10
                ? WindowsVersion.Windows10
                : WindowsVersion.Other;
    }
}
