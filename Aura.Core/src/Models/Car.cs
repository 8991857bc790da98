/*
 * Describes one vehicle row for SQLite storage: make, model and modification names with their
 * numeric ids and from/to ranges, plus power, displacement and cylinder figures. The database
 * generates Id when the row is inserted.
 */
using SQLite;

namespace Aura.Core.Models
{
    public class Car
    {
        public Car()
        {

        }
        /// <summary>
        /// Zero on a new instance until the database assigns the key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Makeid { get; set; }
        public string Make { get; set; }
        public int Modelid { get; set; }
        public string Model { get; set; }
        public decimal ModelFrom { get; set; }
        public decimal? ModelTo { get; set; }
        public string Modification { get; set; }
        public decimal ModificationFrom { get; set; }
        public decimal? ModificationTo { get; set; }
        public int Powerkw { get; set; }
        public int Powerhp { get; set; }
        public int Displacementcc { get; set; }
        public decimal Displacementltr { get; set; }
        public int Cylinders { get; set; }

        /// <summary>
        /// A null ModificationTo interpolates as empty, so "Sport", 2004 and null format as "Sport
        /// 2004 - ".
        /// </summary>
        public override string ToString()
        {
            return $"{Modification} {ModificationFrom} - {ModificationTo}";
        }
    }
}
