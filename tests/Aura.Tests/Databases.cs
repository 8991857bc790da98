using System;
using System.IO;
using Aura.Core.Models;
using SQLite;

namespace Aura.Tests
{
    /// <summary>
    /// Creates the setting tables beside the test assembly, as the program's start does beside
    /// AURA.exe.
    /// </summary>
    internal static class Databases
    {
        public static string SettingsPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.db");

        public static string ReferencePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db");

        public static void CreateSettingTables()
        {
            foreach (var path in new[] { SettingsPath, ReferencePath })
            {
                using (var db = new SQLiteConnection(path))
                {
                    db.CreateTable<AppSetting>();
                }
            }
        }
    }
}
