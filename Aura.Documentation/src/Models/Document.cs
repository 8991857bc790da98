/*
 * Maps one row of the SQLite document table. The view model uses Type to pick a list (1 file, 2
 * link, 3 FAQ), and Order sorts rows within each list.
 */
using SQLite;

namespace Aura.Documentation.Models
{
    public class Document
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Order { get; set; }
        public string File { get; set; }
        public string Image { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Type { get; set; }
        public string Language { get; set; }
    }
}
