namespace Aura.Core
{
    using System;
    using System.IO;

    public static class CoreModule
    {
        /// <summary>
        /// Where earlier versions kept the dashboard's widget settings; the program now keeps
        /// ws.xml beside itself and removes this one at start.
        /// </summary>
        public static string OldWsPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AURA", "ws.xml"); }
        }
    }
}
