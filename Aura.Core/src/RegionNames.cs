namespace Aura.Core
{
    /// <summary>
    /// The shell's regions: the screen area, the home screen's buttons and the status bar.
    /// </summary>
    public static class RegionNames
    {
        public const string MainRegion = "MainRegion";
        public const string NavigationRegion = "NavigationRegion";
        public const string StatusRegion = "StatusRegion";
    }
}
