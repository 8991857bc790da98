/*
 * Holds one vehicle and owner record as a SQLite row with an auto-incremented Id, and builds file
 * names from it. The constructor sets InstallDate and DateEdit to the current local time, and
 * VehicleNumber starts as "DEMO". Both GetFilename overloads date the name with DateTime.Now
 * rather than InstallDate, so the same profile yields different names on different days.
 */
using System;
using SQLite;

namespace Aura.Core.Models
{
    public class DriverProfile
    {
       
        public DriverProfile()
        {
            InstallDate = DateTime.Now;
            DateEdit = DateTime.Now;
        }

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public string Modification { get; set; }

        public decimal HoleSize { get; set; }

        public int? Year { get; set; }

        public int? Power { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// A new object starts with "DEMO" here, so its file names have a non-empty vehicle part
        /// until this property is set.
        /// </summary>
        public string VehicleNumber { get; set; } = "DEMO";

        /// <summary>
        /// Пробег во время установки Aura
        /// </summary>
        public uint Mileage { get; set; }

        /// <summary>
        /// Дата установки
        /// </summary>
        public DateTime InstallDate { get; set; }

        public DateTime DateEdit { get; set; }

        public string FirmWareVersion { get; set; }

        public string BootloaderVersion { get; set; }

        /// <summary>
        /// Маска блока Aura для создания Dump-файла
        /// </summary>
        public string HardWareUID { get; set; }

        public string MapVersion { get; set; }

        public string PultVersion { get; set; }

        public string PruductID { get; set; }

        public string AuraVersion { get; set; }

        public int? FVersion { get; set; }


        /// <summary>
        /// Always yields "yyyyMMdd_Make_VehicleNumber_HardWareUID" and appends ".tdp" unless
        /// withoutExtension is true. String.Format prints a null part as empty text, which leaves
        /// two adjacent underscores.
        /// </summary>
        public string GetFilename(bool withoutExtension = false)
        {
            return withoutExtension ? String.Format("{0:yyyyMMdd}_{1}_{2}_{3}", DateTime.Now, Make, VehicleNumber, HardWareUID) : String.Format("{0:yyyyMMdd}_{1}_{2}_{3}.tdp", DateTime.Now, Make, VehicleNumber, HardWareUID);
        }

        /// <summary>
        /// fileName takes the place of HardWareUID, but only when Make and VehicleNumber are both
        /// non-empty. Otherwise the name shrinks to the date and fileName: with Make empty and
        /// fileName "dump", the result is the date, then "_dump", then ".tdp".
        /// </summary>
        public string GetFilename(string fileName, bool withoutExtension = false)
        {
            return withoutExtension ? (string.IsNullOrEmpty(Make) == false && string.IsNullOrEmpty(VehicleNumber) == false) ? String.Format("{0:yyyyMMdd}_{1}_{2}_{3}", DateTime.Now, Make, VehicleNumber, fileName) : String.Format("{0:yyyyMMdd}_{1}", DateTime.Now, fileName) : (string.IsNullOrEmpty(Make) == false && string.IsNullOrEmpty(VehicleNumber) == false) ? String.Format("{0:yyyyMMdd}_{1}_{2}_{3}.tdp", DateTime.Now, Make, VehicleNumber, fileName) : String.Format("{0:yyyyMMdd}_{1}.tdp", DateTime.Now, fileName);
        }
    }

}
