/*
 * Loads Document rows from pdsvarst.db in the application base directory. The language is read
 * once in the static constructor, so later language changes do not alter results while the process
 * runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Core.Models;
using SQLite;

namespace Aura.Documentation.Models
{
    static class DocumentationService
    {
        private static string _languageId;
        static DocumentationService()
        {
            _languageId = CustomSettings.GetValue<string>("current_language", null);
        }

        public static IEnumerable<Document> GetDocuments()
        {
            IEnumerable<Document> docs;
            using (var conn = new SQLiteConnection(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,"pdsvarst.db"), false))
            {
                docs =
                   conn.Table<Document>()
                        .Where(x => x.Language == _languageId || x.Language == null).ToList();
            }
            return docs;
        }
    }
}
