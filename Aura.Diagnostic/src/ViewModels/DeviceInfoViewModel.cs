/*
 * Collects version and identity strings for the device, map and pult into four bindable
 * properties, which InitializeCommand fills. When the ECU service can be queried, the command
 * reads live info from it; otherwise it falls back to the driver profile taken from the service
 * locator. IsBusy and _isInitialized gate the command: it cannot run while busy, and after a
 * successful live read it cannot run again. Errors are logged, not rethrown, and the finally block
 * publishes all four properties.
 */
using System;
using System.Windows.Input;
using Aura.Core.MVVM;
using Aura.Core.Services;
using System.Linq;
using CommonServiceLocator;
using Aura.Core.Extensions;
using Aura.Core.Common.Interfaces;

namespace Aura.Diagnostic.ViewModels
{
    public class DeviceInfoViewModel : AuraViewModel
    {
        private readonly IEcuControlService _ecuControlService;
        private readonly ILogService _logService;

        /// <summary>
        /// Set only after a live query. The profile fallback leaves it false, so the command stays
        /// available for a later live read.
        /// </summary>
        private bool _isInitialized;
        public DeviceInfoViewModel(IEcuControlService ecuControlService, ILogService logService)
        {
            _ecuControlService = ecuControlService;
            _logService = logService;
            InitializeCommand = new AsyncCommand(InitializeCommandExecute, InitializeCommandCanExecute);
        }

        private bool InitializeCommandCanExecute(object arg)
        {
            return !IsBusy && !_isInitialized;
        }

        private void InitializeCommandExecute(object obj)
        {
            try
            {
                IsBusy = true;
                if (_ecuControlService.CanQuery)
                {
                    var info = _ecuControlService.GetDeviceInfo();
                    if (info != null)
                    {
                        // Joins the parts with dashes in this order: product id and
                        // microcontroller as integers, then the hardware, firmware and boot
                        // versions, then the unique number. If info is null, StyxInfo keeps its
                        // previous value.
                        StyxInfo = string.Format("{0}-{1}", (Int32) info.ProductId.Value, (Int32) info.MicroController.Value);
                        StyxInfo += string.Format("-{0}", info.HardwareVersion.ToVersionString());
                        StyxInfo += string.Format("-{0}", info.FirmwareVersion.ToVersionString());
                        StyxInfo += string.Format("-{0}", info.BootVersion.ToVersionString());
                        StyxInfo += string.Format("-{0}", info.UniqueNumber);
                    }

                    var mapVersion = _ecuControlService.GetMapInfo();
                    if (mapVersion != null)
                    {
                        MapInfo = string.Format("{0}", mapVersion.HardwareVersion.ToVersionString());
                        MapInfo += string.Format("-{0}", mapVersion.FirmwareVersion.ToVersionString());
                        MapInfo += string.Format("-{0}", mapVersion.BootVersion.ToVersionString());
                    }

                    var pult = _ecuControlService.GetPultInfo();
                    if (pult != null)
                    {
                        PultInfo = string.Format("{0}", pult.HardwareVersion.ToVersionString());
                        PultInfo += string.Format("-{0}", pult.FirmwareVersion.ToVersionString());
                        PultInfo += string.Format("-{0}", pult.BootVersion.ToVersionString());
                    }

                    SoftVersion = SoftwareInfo.GetSoftwareVersion();

                    _isInitialized = true;
                }
                else
                {
                    // Fallback for when the service cannot query: the values come from the stored
                    // driver profile instead of the device.
                    var info = ServiceLocator.Current.GetInstance<IDriverProfileService>();
                    try
                    {
                        StyxInfo = string.Format("{0}", info.DriverProfile.PruductID);
                        StyxInfo += string.Format("-{0}", info.DriverProfile.FirmWareVersion);
                        StyxInfo += string.Format("-{0}", info.DriverProfile.BootloaderVersion);
                        StyxInfo += string.Format("-{0}", info.DriverProfile.HardWareUID);
                        // Count() counts characters. The four fields are joined by three dashes,
                        // so a length of 3 means all four rendered empty ("---"), and removing the
                        // dashes then leaves an empty string.
                        if (StyxInfo.Count() == 3)
                        {
                            StyxInfo = StyxInfo.Replace("-", "");
                        }

                        MapInfo = info.DriverProfile.MapVersion;
                        PultInfo = info.DriverProfile.PultVersion;

                        SoftVersion = info.DriverProfile.AuraVersion;
                    }
                    catch (Exception exc)
                    {
                        // Fields assigned before the failure keep their new values, and the rest
                        // keep their earlier ones.
                        _logService.WriteErrorLog(exc);
                    }

                }
            }
            catch (Exception exc)
            {
                _logService.WriteErrorLog(exc);
            }
            finally
            {
                // The info properties are plain auto-properties that raise no notification, so
                // bindings are refreshed here on success and on failure alike.
                IsBusy = false;
                this.OnPropertyChanged(() => StyxInfo);
                this.OnPropertyChanged(() => MapInfo);
                this.OnPropertyChanged(() => PultInfo);
                this.OnPropertyChanged(() => SoftVersion);
            }
        }

        public ICommand InitializeCommand { get; private set; }

        public string StyxInfo { get; set; }

        public string MapInfo { get; set; }

        public string PultInfo { get; set; }

        public string SoftVersion { get; set; }
    }
}
