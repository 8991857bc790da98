/*
 * Stores one diagnostic sample, an Index plus semicolon-joined values in Data, under the indexed
 * Diagnosticlogid column.
 */
using System.Globalization;
using SQLite;

namespace Aura.Core.Models
{
    public class LogEntry
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int Diagnosticlogid { get; set; }

        public double Index { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// Writes Index in invariant culture before the first ';', the layout that
        /// DiagnosticLog.Load splits back apart.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0};{1}", Index.ToString(CultureInfo.InvariantCulture), Data);
        }
    }
}
