namespace Symelor.Shared.Common
{
    using System;

    public static class WinOsChecker
    {
        /// <summary>
        /// True on a 64-bit operating system, whatever the bitness of this process.
        /// </summary>
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
