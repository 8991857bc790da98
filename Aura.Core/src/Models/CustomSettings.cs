/*
 * Reads and writes keyed settings in settings.db in the application's base directory. Each call
 * takes a lock and opens its own connection, and a write updates the row for an existing key or
 * inserts a new one. The "theme" key is normalized on read, so any stored value other than "Dark"
 * comes back as "Light". Values are stored as invariant-culture strings and converted back to the
 * caller's type, and a missing key or stored null yields the supplied default.
 */
using System;
using System.Globalization;
using System.IO;
using SQLite;

namespace Aura.Core.Models
{
    public static class CustomSettings
    {
        /// <summary>
        /// Guards access only within this class; AppSettings has its own lock and file.
        /// </summary>
        private static readonly object LockObject = new object();

        public static TValue GetValue<TValue>(string key, TValue defaultValue = default(TValue))
        {
            // Built from the base directory rather than the working directory, so the same file is
            // opened whatever the current directory is.
            var fileP = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.db");
            var path = Path.GetFullPath("settings.db");
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (LockObject)
            {
                try
                {
                    using (var conn = new SQLiteConnection(fileP, false))
                    {
                        var dbSetting = conn.Find<AppSetting>(x => x.Key == key);
                        if (dbSetting?.Value != null)
                        {
                            // For example, a stored "dark" or "Blue" returns "Light"; only the
                            // exact, case-sensitive "Dark" reaches the general conversion below.
                            if (key == "theme" && dbSetting?.Value != "Dark")
                            {
                                return (TValue)Convert.ChangeType("Light", typeof(TValue), CultureInfo.InvariantCulture);
                            }
                            return (TValue)Convert.ChangeType(dbSetting.Value, typeof(TValue), CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The wrapper has the same type for every failure, so callers must check
                    // InnerException to tell a conversion error from a database error.
                    throw new Exception("Unable to get setting", ex);
                }
            }
            return defaultValue;
        }

        public static void SetValue<TValue>(string key, TValue value)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (LockObject)
            {
                var fileN = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.db");
                var path = Path.GetFullPath("settings.db");
                try
                {
                    using (var conn = new SQLiteConnection(fileN, false))
                    {
                        var dbSetting = conn.Find<AppSetting>(x => x.Key == key);
                        if (dbSetting != null)
                        {
                            // A null value is stored as null, which GetValue then treats as absent
                            // and replaces with the default.
                            dbSetting.Value = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                            conn.Update(dbSetting);
                        }
                        else
                        {
                            dbSetting = new AppSetting
                            {
                                Key = key,
                                Value = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture)
                            };
                            conn.Insert(dbSetting);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to set setting", ex);
                }
            }
        }
    }
}
