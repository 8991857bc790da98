/*
 * Adds a translation for one key in the current language and in another language. It then checks
 * that TranslationResource picks the current language's text and falls back to the key itself when
 * no text exists.
 */
using Aura.Core.Models;
using SQLite;
using Xunit;

namespace Aura.Tests
{
    public class TranslationTests
    {
        [Fact]
        public void AKeyShowsItsTextInTheCurrentLanguageAndOtherwiseTheKey()
        {
            Databases.CreateSettingTables();
            var language = CustomSettings.GetValue<string>("current_language", null);
            using (var db = new SQLiteConnection(Databases.ReferencePath))
            {
                db.Execute("CREATE TABLE IF NOT EXISTS Translation (Key TEXT, Language TEXT, Text TEXT)");
                // Rows for the key are removed first so that reruns against the same database
                // leave no duplicates.
                db.Execute("DELETE FROM Translation WHERE Key = ?", "menu.test");
                db.Execute("INSERT INTO Translation (Key, Language, Text) VALUES (?, ?, ?)", "menu.test", language, "Test menu");
                db.Execute("INSERT INTO Translation (Key, Language, Text) VALUES (?, ?, ?)", "menu.test", "XX", "Other language");
            }

            Assert.Equal("Test menu", TranslationResource.GetValue("menu.test"));
            Assert.Equal("menu.untranslated", TranslationResource.GetValue("menu.untranslated"));
        }
    }
}
