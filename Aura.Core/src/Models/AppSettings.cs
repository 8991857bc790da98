/*
 * Stores and reads settings by key in a SQLite file in the application's base directory,
 * converting values to and from the caller's type with the invariant culture. Both methods take
 * the same lock and open a new connection for each call, so calls through this class run one at a
 * time and no connection stays open between them. Setting a value updates the row that has the key
 * if there is one, and otherwise inserts a new row.
 */
using System;
using System.Globalization;
using System.IO;
using SQLite;

namespace Aura.Core.Models
{
    public static class AppSettings
    {
        /// <summary>
        /// Shared by GetValue and SetValue, so only one thread at a time opens the database through
        /// this class.
        /// </summary>
        private static readonly object LockObject = new object();

        public static TValue GetValue<TValue>(string key, TValue defaultValue = default(TValue))
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock(LockObject)
            {
                try
                {
                    using (var conn = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false))
                    {
                        var dbSetting = conn.Find<AppSetting>(x => x.Key == key);
                        // A missing row and a stored null both fall through to defaultValue; for
                        // example GetValue("x", 5) returns 5 when no row has key "x".
                        if (dbSetting?.Value != null)
                        {
                            // A failed conversion, such as "abc" to int, is caught below and
                            // rethrown wrapped; it does not fall back to the default.
                            return (TValue)Convert.ChangeType(dbSetting.Value, typeof(TValue), CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to get setting", ex);
                }
            }
            return defaultValue;
        }

        public static void SetValue<TValue>(string key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock(LockObject)
            {
                try
                {
                    using (var conn = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false))
                    {
                        var dbSetting = conn.Find<AppSetting>(x => x.Key == key);
                        if (dbSetting != null)
                        {
                            // Written as an invariant-culture string, so 1.5 is stored as "1.5"
                            // whatever the machine's locale, which matches the invariant parse in
                            // GetValue.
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
