/*
 * Puts two Document rows into pdsvarst.db, one in the current language and one in language XX. It
 * then runs the documentation view model's InitializeCommand and checks which documents, links and
 * questions it lists.
 */
using System.Linq;
using Aura.Core.Models;
using Aura.Documentation.Models;
using Aura.Documentation.ViewModels;
using SQLite;
using Xunit;

namespace Aura.Tests
{
    public class DocumentationTests
    {
        [Fact]
        public void TheDocumentationListsTheRowsOfTheCurrentLanguageAndOfEveryLanguage()
        {
            Databases.CreateSettingTables();
            // Reads the current language from the settings, with null when none is set. The
            // Current row takes that value, so it matches whatever language the program would
            // show.
            var language = CustomSettings.GetValue<string>("current_language", null);
            using (var db = new SQLiteConnection(Databases.ReferencePath))
            {
                // Deleting these rows first lets the test run again on the same database without
                // adding duplicates.
                db.Execute("DELETE FROM Document WHERE Title IN ('Current', 'Other')");
                db.Insert(new Document { Order = 5, Title = "Current", Type = 1, Language = language });
                db.Insert(new Document { Order = 6, Title = "Other", Type = 1, Language = "XX" });
            }

            var documentation = new DocumentationViewModel();
            documentation.InitializeCommand.Execute(null);

            // Of the two new rows only Current is listed, after Hot keys, which is already in the
            // database. Other, in language XX, is left out.
            Assert.Equal(new[] { "Hot keys", "Current" }, documentation.Documents.Select(x => x.Title));
            Assert.Single(documentation.Links);
            Assert.Equal(2, documentation.Questions.Count);
        }
    }
}
