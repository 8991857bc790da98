using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Comm.Models.ECU;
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

        /// <summary>
        /// The EcuParameter rows of a command in pdsvarst.db, in Index order.
        /// </summary>
        public static List<EcuParameter> Rows(byte command)
        {
            using (var db = new SQLiteConnection(ReferencePath))
            {
                return db.Table<EcuParameter>().Where(x => x.Command == command).ToList().OrderBy(x => x.Index).ToList();
            }
        }
    }
}
