/*
 * Manages a driver profile file. It can load the file, optionally read-only, save it to its path
 * or a given name, and validate it. GetChanges returns changes as pairs of IEcuParameter, one pair
 * per changed parameter, and GetSavedParameters returns the stored list.
 */
namespace Aura.Core.Services
{
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Models;

    using System;
    using System.Collections.Generic;

    public interface IDriverProfileService
    {
        string Filepath { get; }
        DriverProfile DriverProfile { get; set; }
        bool HasChanges { get; }
        bool ValidateLoadedChanges { get; set; }
        void Save(string fileName = null);
        void Load(string fileName, bool isreadonly);
        bool Validate();
        string Find(string vehicleNumber);
        string GetValidFileName(string hardwareUid);
        void CreateProfileDataBase(string uniqueNumber);
        void Clear();
        void UpdateProfileInfo();
        bool IsOnline();
        IEnumerable<Tuple<IEcuParameter, IEcuParameter>> GetChanges();
        IList<IEcuParameter> GetSavedParameters();

        void ValidateChanges();
    }
}
