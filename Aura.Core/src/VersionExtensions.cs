namespace Aura
{
    using System;

    /// <summary>
    /// In the root namespace, so that every module that shows versions sees it.
    /// </summary>
    public static class VersionExtensions
    {
        /// <summary>
        /// Major and two-digit minor, e.g. 1.05; 0.00 is a unit running its bootloader.
        /// </summary>
        public static string ToVersionString(this Version version)
        {
            return string.Format("{0}.{1:00}", version.Major, version.Minor);
        }
    }
}
