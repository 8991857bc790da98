/*
 * Maps a SQLite row of sixteen plain integer columns, Col1 to Col16, keyed by an auto-incremented
 * Id; GasInjector carries an indexed integer CorrectionTableId column that holds such an Id.
 */
using SQLite;

namespace Aura.Core.Models
{
    public class CorrectionTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// No range checks apply, so any int value is stored as given.
        /// </summary>
        public int Col1 { get; set; }
        public int Col2 { get; set; }
        public int Col3 { get; set; }
        public int Col4 { get; set; }
        public int Col5 { get; set; }
        public int Col6 { get; set; }
        public int Col7 { get; set; }
        public int Col8 { get; set; }
        public int Col9 { get; set; }
        public int Col10 { get; set; }
        public int Col11 { get; set; }
        public int Col12 { get; set; }
        public int Col13 { get; set; }
        public int Col14 { get; set; }
        public int Col15 { get; set; }
        public int Col16 { get; set; }
    }
}
