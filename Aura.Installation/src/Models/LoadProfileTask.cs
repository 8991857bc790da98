/*
 * Picks and prepares the driver profile when this progress task runs. If the ECU can be queried,
 * it looks up a profile file by the device's unique number. It then revalidates or reloads that
 * file, or clears the profile when none is found, and copies ECU vehicle details into a newly
 * loaded profile when they differ. It creates the profile database when no file was found or the
 * found file's name doesn't match the expected one. If the ECU can't be queried, it loads the
 * first .tdp file named on the command line and shows the driver profile view on the UI thread. A
 * private lock keeps runs from overlapping, OnExecute logs its exceptions instead of throwing
 * them, and OnFinished raises Finished.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Services;
using Aura.Installation.Views;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;

namespace Aura.Installation.Models
{
    /// <summary>
    /// When the ECU is connected, look for the profile file based on the device's unique number.
    /// If the file exists then load it, otherwise clear the profile and create the profile database.
    /// When the ECU is not connected, load a profile file passed on the command line.
    /// </summary>
    class LoadProfileTask : ProgressTask
    {
        /// <summary>
        /// Provides access to the driver profile.
        /// </summary>
        public IDriverProfileService ProfileService { get; }

        /// <summary>
        /// Provides communication functionality with the ECU.
        /// </summary>
        public IEcuControlService EcuControlService { get; }

        public LoadProfileTask(IDriverProfileService driverProfileService,
                               IEcuControlService ecuControlService)
        {
            ProfileService = driverProfileService;
            EcuControlService = ecuControlService;
        }

        /// <summary>
        /// Per-instance lock, so two overlapping executions of the same task can't interleave
        /// loading, clearing and saving the shared profile service.
        /// </summary>
        readonly object _lockObject = new object();

        protected override void OnExecute()
        {
            lock (_lockObject)
            {
                try
                {
                    // Both values are read up front, so the device's unique number drives the file
                    // lookup and the database check below.
                    if (EcuControlService.CanQuery)
                    {
                        var info = EcuControlService.GetVehicleInfo();
                        var deviceInfo = EcuControlService.GetDeviceInfo();

                        // A null result means no profile file matched this unique number; that
                        // leads to Clear here and to database creation further down.
                        var filepath = ProfileService.Find(deviceInfo.UniqueNumber);
                        if (filepath != null)
                        {
                            // When the matching file is already the loaded one, only
                            // ValidateChanges runs, so the in-memory profile is not replaced by a
                            // fresh load.
                            if (ProfileService.Filepath == filepath)
                            {
                                ProfileService.ValidateChanges();
                            }
                            else
                            {
                                ProfileService.Load(filepath, false);

                                // Vehicle details are copied only when the ECU reports a vehicle
                                // number and the loaded profile already has both a vehicle number
                                // and a make. Example: ECU reports B2, profile holds A1 with a
                                // make set, so the vehicle number, install date and mileage are
                                // overwritten and saved. A profile missing its make keeps its
                                // stored values.
                                if (!String.IsNullOrEmpty(info?.VehicleNumber) &&
                                    !String.IsNullOrEmpty(ProfileService.DriverProfile.VehicleNumber) &&
                                    !String.IsNullOrEmpty(ProfileService.DriverProfile.Make))
                                {
                                    if (info?.VehicleNumber != ProfileService.DriverProfile.VehicleNumber)
                                    {
                                        ProfileService.DriverProfile.VehicleNumber = info.VehicleNumber;
                                        ProfileService.DriverProfile.InstallDate = info.InstallDate;
                                        ProfileService.DriverProfile.Mileage = info.Mileage;
                                        ProfileService.Save();
                                    }
                                }
                            }
                        }
                        else
                        {
                            ProfileService.Clear();
                        }
                        
                        var filename = ProfileService.GetValidFileName(deviceInfo.UniqueNumber);
                        // Example: Find returns a path whose file name differs from the name
                        // GetValidFileName builds for this unique number, so a new database is
                        // created even though a file was loaded.
                        if (filepath == null || !filename.Equals(Path.GetFileName(filepath)))
                        {
                            ProfileService.CreateProfileDataBase(deviceInfo.UniqueNumber);
                        }
                    }
                    
                    // Offline path: the first command-line argument ending in .tdp is used.
                    // EndsWith here is case-sensitive, so an upper-case extension is not matched.
                    if (!EcuControlService.CanQuery)
                    {
                        // show parameters from file name parameter in command line - used when launching system from .tdp file
                        try
                        {
                            var commandLineArgs = Environment.GetCommandLineArgs();
                            string path = commandLineArgs.FirstOrDefault(x => x.EndsWith(".tdp"));
                            // FirstOrDefault yields null when no argument matches, and this check
                            // also skips names whose file is missing.
                            if (!String.IsNullOrEmpty(path) && File.Exists(path))
                            {
                                ProfileService.Load(path, true);
                                ShowDriverProfileView();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.WriteErrorLog(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }

            }
            
        }

        /// <summary>
        /// Simpler lookup: it revalidates or loads a found file and creates the database only when
        /// no file is found. It never syncs vehicle details, and the null-conditional passes a null
        /// unique number to Find when device info is null.
        /// </summary>
        private void FindDatabaseByUID()
        {
            IDevice deviceInfo = EcuControlService.GetDeviceInfo();
            var filepath = ProfileService.Find(deviceInfo?.UniqueNumber);
            if (filepath != null)
            {
                if (ProfileService.Filepath == filepath)
                {
                    ProfileService.ValidateChanges();
                    return;
                }

                ProfileService.Load(filepath, false);
                return;
            }
            
            ProfileService.CreateProfileDataBase(deviceInfo?.UniqueNumber);
        }

        // show driver profile form
        private void ShowDriverProfileView()
        {
            // Invoke blocks the task's thread until the UI work finishes; the region manager and
            // views are touched only on the dispatcher thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();

                    // Skips adding a second DriverProfileView when one is already active in the
                    // main region.
                    if (regionManager.Regions[RegionNames.MainRegion].ActiveViews.Any(x => x is DriverProfileView))
                    {
                        return;
                    }
                    var profileView = ServiceLocator.Current.GetInstance<DriverProfileView>();
                    regionManager.AddToRegion(RegionNames.MainRegion, profileView);
                    regionManager.Regions[RegionNames.MainRegion].Activate(profileView);
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            });
        }

        /// <summary>
        /// Raised after each run, on the task's thread.
        /// </summary>
        public event EventHandler Finished;

        protected override void OnFinished()
        {
            // The null-conditional makes raising safe when nobody has subscribed.
            Finished?.Invoke(this, EventArgs.Empty);
        }
    }
}
