using System;
using System.IO;
using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// Base of the text classes. A key's text comes from the Translation table of pdsvarst.db for
    /// the current_language setting; a key without text, or no such table, shows the key itself.
    /// </summary>
    public class TranslationResource
    {
        private static readonly object LockObject = new object();
        private static bool _isLanguageRead;
        private static string _language;

        protected static string _(string key)
        {
            return GetValue(key);
        }

        /// <summary>
        /// The language is read once: a change of language takes effect when the program restarts.
        /// </summary>
        public static string GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            lock (LockObject)
            {
                try
                {
                    if (!_isLanguageRead)
                    {
                        _language = CustomSettings.GetValue<string>("current_language", null);
                        _isLanguageRead = true;
                    }

                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db");
                    using (var conn = new SQLiteConnection(path, SQLiteOpenFlags.ReadOnly, false))
                    {
                        var text = conn.ExecuteScalar<string>("SELECT Text FROM Translation WHERE Key = ? AND Language IS ?", key, _language);
                        if (!string.IsNullOrEmpty(text))
                        {
                            return text;
                        }
                    }
                }
                catch (Exception)
                {
                    // No database or no table: the key is shown.
                }
            }

            return key;
        }
    }
}
