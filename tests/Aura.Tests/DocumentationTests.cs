using System.Linq;
using Aura.Core.Models;
using Aura.Documentation.Models;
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
            var language = CustomSettings.GetValue<string>("current_language", null);
            using (var db = new SQLiteConnection(Databases.ReferencePath))
            {
                db.Execute("DELETE FROM Document WHERE Title IN ('Current', 'Other')");
                db.Insert(new Document { Order = 5, Title = "Current", Type = 1, Language = language });
                db.Insert(new Document { Order = 6, Title = "Other", Type = 1, Language = "XX" });
            }

            var documents = DocumentationService.GetDocuments().ToList();

            Assert.Equal(new[] { "Hot keys", "Current" }, documents.Where(x => x.Type == 1).OrderBy(x => x.Order).Select(x => x.Title));
            Assert.Single(documents, x => x.Type == 2);
            Assert.Equal(2, documents.Count(x => x.Type == 3));
        }
    }
}
