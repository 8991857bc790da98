/*
 * Plain holder for a vehicle's mileage, install date and number, the data passed through
 * GetVehicleInfo and SetVehicleInfo.
 */
namespace Aura.Core.Common
{
    using System;

    public sealed class VehicleInfo
    {
        public VehicleInfo()
        {
        }

        public VehicleInfo(uint mileage, DateTime installDate, string vehicleNumber)
        {
            this.Mileage = mileage;
            this.InstallDate = installDate;
            this.VehicleNumber = vehicleNumber;
        }

        public uint Mileage { get; set; }

        public DateTime InstallDate { get; set; }

        public string VehicleNumber { get; set; }
    }
}
