/*
 * Exposes texts as static read-only string properties: captions, titles, tooltips, status lines
 * and error messages, told apart by the prefix of each key. Each getter passes one fixed dotted
 * key to the inherited `_` method and returns its result. Nothing is cached, so every read repeats
 * that call. The prefix (label., title., tooltip., text., stop.) is part of the key, so one suffix
 * under two prefixes names two separate entries. The properties do not depend on one another and
 * can be read in any order.
 */
using Aura.Core.Models;

namespace Aura.Comm.Resources
{
    class Strings : TranslationResource
    {
        public static string Engine
        {
            get
            {
                // Names and keys are paired by hand and not derived from each other. Renaming a
                // property keeps the entry it reads, while changing the string points it at
                // another entry.
                return _("label.engine");
            }
        }

        public static string Firmware
        {
            get
            {
                return _("label.firmware");
            }
        }

        public static string Device
        {
            get
            {
                return _("label.device");
            }
        }

        public static string ReleaseDate
        {
            get
            {
                return _("label.releasedate");
            }
        }

        /// <summary>
        /// DeviceSearch, Browse and the firmware titles below read title. keys. FirmwareDownload
        /// reads title.firmwaredownload and DownloadingFirmware reads text.firmwaredownloading, so
        /// these are two independent entries.
        /// </summary>
        public static string DeviceSearch
        {
            get
            {
                return _("title.devicesearch");
            }
        }

        public static string Browse
        {
            get
            {
                return _("title.browse");
            }
        }

        public static string FirmwareDownload
        {
            get
            {
                return _("title.firmwaredownload");
            }
        }

        public static string FirmwareWrite
        {
            get
            {
                return _("title.firmwarewrite");
            }
        }

        public static string FirmwareTitle
        {
            get
            {
                // FirmwareTitle reads title.firmware while Firmware above reads label.firmware.
                // Text stored under one key does not appear through the other property.
                return _("title.firmware");
            }
        }

        public static string Update
        {
            get
            {
                return _("title.update");
            }
        }

        public static string SignalQuality
        {
            get
            {
                // Tooltip properties use the tooltip. prefix. Several pair by suffix with a
                // caption in Menus, for example tooltip.connect with menu.connect, but each is
                // read separately.
                return _("tooltip.signalquality");
            }
        }

        public static string UniqueDeviceIdTooltip
        {
            get
            {
                return _("tooltip.uniquedeviceid");
            }
        }

        public static string EcuFirmwareTooltip
        {
            get
            {
                return _("tooltip.ecufirmware");
            }
        }

        public static string VehicleEngineStateTooltip
        {
            get
            {
                return _("tooltip.vehicleenginestate");
            }
        }

        public static string SerialPortTooltip
        {
            get
            {
                return _("tooltip.serialport");
            }
        }

        // ReSharper disable once InconsistentNaming
        public static string ConnectTooltip
        {
            get {
                return _("tooltip.connect");
            }
        }

        public static string DisconnectTooltip
        {
            get
            {
                return _("tooltip.disconnect");
            }
        }

        public static string FirmawareUpdateTooltip
        {
            get
            {
                // FirmawareUpdateTooltip keeps the spelling of Menus.FirmawareUpdate in its name.
                // Its key tooltip.firmwareupdate does not follow that spelling.
                return _("tooltip.firmwareupdate");
            }
        }

        public static string CommunicationTooltip
        {
            get
            {
                return _("tooltip.communication");
            }
        }

        /// <summary>
        /// This name ends in ToolTip with a capital T, while most tooltip properties here end in
        /// Tooltip. C# member names are case-sensitive, so callers must use this exact form.
        /// </summary>
        public static string LoadDefaultConfigToolTip
        {
            get
            {
                return _("tooltip.loaddefaultconfig");
            }
        }

        public static string FwVersion
        {
            get
            {
                // FwVersion reads label.fwversion and FWLabel further down reads label.fw. These
                // are distinct entries whose property names also differ in casing.
                return _("label.fwversion");
            }
        }

        public static string HardResetMode
        {
            get
            {
                return _("label.hardresetmode");
            }
        }

        public static string DontChangeBaudRate
        {
            get
            {
                return _("label.dontchangebaudrate");
            }
        }

        public static string GatheringDeviceInformation
        {
            get
            {
                // From here the status and message texts use text. keys, which often shorten the
                // property name. For example, GatheringDeviceInformation reads
                // text.gatheringdeviceinfo, so trace an entry by its key rather than by its name.
                return _("text.gatheringdeviceinfo");
            }
        }

        public static string Connecting
        {
            get
            {
                return _("text.connecting");
            }
        }

        public static string Connected
        {
            get
            {
                return _("text.connected");
            }
        }

        public static string DownloadingFirmware
        {
            get
            {
                // The key puts the words in the opposite order to the property name:
                // firmwaredownloading for DownloadingFirmware.
                return _("text.firmwaredownloading");
            }
        }

        public static string FirmwareNotFound
        {
            get
            {
                return _("text.firmwarenotfound");
            }
        }

        public static string FirmwareWriting
        {
            get
            {
                return _("text.firmwarewriting");
            }
        }

        public static string FirmwareWritten
        {
            get
            {
                return _("text.firmwarewritten");
            }
        }

        public static string DeviceNotFound
        {
            get
            {
                return _("text.devicenotfound");
            }
        }

        public static string ScanningFirmwareFolder
        {
            get
            {
                return _("text.scanningfirmwarefolder");
            }
        }

        public static string UnableToAddFirmwareFile
        {
            get
            {
                return _("text.unableaddfirmwarefile");
            }
        }

        public static string NoPortsFound
        {
            get
            {
                return _("text.noportsfound");
            }
        }

        public static string AvailableFirmware
        {
            get
            {
                return _("text.availablefirmware");
            }
        }

        public static string DeviceInformation
        {
            get
            {
                return _("text.deviceinformation");
            }
        }

        public static string ResetingDefaults
        {
            get
            {
                // The key ends in the singular resetingdefault, while UnableToResetDefaults below
                // reads unableresetdefaults. Each string must match its stored key exactly.
                return _("text.resetingdefault");
            }
        }

        public static string UnableToResetDefaults
        {
            get
            {
                return _("text.unableresetdefaults");
            }
        }

        public static string InvalidProduct
        {
            get
            {
                // The failure messages from here through UnableConfirmMemory each read one text.
                // key in a shortened form. For example, UnableClearMemory reads
                // text.unableclearmem and FailedWritingFirmware reads text.failedwritingfw.
                return _("text.invalidproduct");
            }
        }

        public static string InvalidEprom
        {
            get
            {
                return _("text.invalideprom");
            }
        }

        public static string FailedWritingFirmware
        {
            get
            {
                return _("text.failedwritingfw");
            }
        }

        public static string UnableRunBootloader
        {
            get
            {
                return _("text.unablerunbootloader");
            }
        }

        public static string UnableGetDeviceInformation
        {
            get
            {
                return _("text.unablegetdeviceinfo");
            }
        }

        public static string UnableChangeBaudrate
        {
            get
            {
                return _("text.unablechangebaudrate");
            }
        }

        public static string UnableClearMemory
        {
            get
            {
                return _("text.unableclearmem");
            }
        }

        public static string UnableWriteMemory
        {
            get
            {
                return _("text.unablewritemem");
            }
        }

        public static string UnableCheckMemory
        {
            get
            {
                return _("text.unablecheckmem");
            }
        }

        public static string UnableConfirmMemory
        {
            get
            {
                return _("text.unableconfirmmem");
            }
        }

        public static string FirmwareVersionMismatch
        {
            get
            {
                // FirmwareVersionMismatch and MicrocontrollerVersionMismatch read keys with the
                // short forms fwversionmismatch and mcversionmismatch. The short forms appear only
                // in the keys.
                return _("text.fwversionmismatch");
            }
        }

        public static string PleaseTurnOffEngine
        {
            get
            {
                return _("text.turnoffengine");
            }
        }

        public static string UnableHardReset
        {
            get
            {
                return _("text.unablehardreset");
            }
        }

        public static string UnableExitBootloader
        {
            get
            {
                return _("text.unableexitbootloader");
            }
        }

        public static string HardResetComplete
        {
            get
            {
                return _("text.hardresetcomplete");
            }
        }

        public static string BootloaderMode
        {
            get
            {
                return _("text.bootloadermode");
            }
        }

        public static string UpdateFirmwareNotification
        {
            get
            {
                return _("text.updatefwnotification");
            }
        }

        public static string FileExists
        {
            get
            {
                return _("text.fileexists");
            }
        }

        public static string MicrocontrollerVersionMismatch
        {
            get
            {
                return _("text.mcversionmismatch");
            }
        }

        public static string UnableGetCalibrationStatus
        {
            get
            {
                // The four calibration failure properties each read their own
                // text.unable…calibration… key, so no message is shared between them.
                return _("text.unablegetcalibrationstatus");
            }
        }

        public static string UnableStopCalibration
        {
            get
            {
                return _("text.unablestopcalibration");
            }
        }

        public static string UnableGetCalibrationResult
        {
            get
            {
                return _("text.unablegetcalibrationresult");
            }
        }

        public static string UnableStartCalibration
        {
            get
            {
                return _("text.unablestartcalibration");
            }
        }

        public static string TimeoutHardReset
        {
            get
            {
                return _("text.timeouthardreset");
            }
        }

        public static string ChangeMode
        {
            get
            {
                // ChangeMode reads a title. key and SwitchMode reads a tooltip. key with a
                // different suffix. They are two unrelated entries despite the similar names.
                return _("title.changemode");
            }
        }

        public static string SwitchMode
        {
            get
            {
                return _("tooltip.switchmode");
            }
        }

        public static string UnableToSwitchMode
        {
            get
            {
                return _("text.unableswitchmode");
            }
        }

        public static string UnableToSwitchInjector
        {
            get
            {
                return _("text.unableswitchinjector");
            }
        }

        public static string SwitchInjector
        {
            get
            {
                // The key reverses the name's word order: injectorswitch for SwitchInjector.
                return _("tooltip.injectorswitch");
            }
        }

        public static string Automatic
        {
            get
            {
                // Automatic, Petrol and Gas read title. keys. The SwitchingTo… properties at the
                // end read separate label. keys.
                return _("title.automatic");
            }
        }

        public static string Petrol
        {
            get
            {
                return _("title.petrol");
            }
        }

        public static string Gas
        {
            get
            {
                return _("title.gas");
            }
        }

        public static string UnableToCopyFwFile
        {
            get
            {
                // This property reads a title. key, although the other Unable… properties read
                // text. keys. Its entry therefore sits in the title group.
                return _("title.unabletocopyfwfile");
            }
        }

        public static string AskForCopying
        {
            get
            {
                return _("text.askforcopyingfile");
            }
        }

        public static string HardResetSettings
        {
            get
            {
                return _("text.hardresetsettings");
            }
        }

        public static string Ok
        {
            get
            {
                return _("text.ok");
            }
        }

        public static string Cancel
        {
            get
            {
                return _("text.cancel");
            }
        }

        public static string SerialPort
        {
            get
            {
                // SerialPort reads text.serialport, a different entry from tooltip.serialport read
                // by SerialPortTooltip above.
                return _("text.serialport");
            }
        }

        public static string AskForResetDefaults
        {
            get
            {
                return _("text.askforresetdefaults");
            }
        }

        public static string GoToPetrolFirst
        {
            get
            {
                return _("text.gotopetrolfirst");
            }
        }

        public static string InvalidCurrentFirmware
        {
            get
            {
                // The key suffix invalidfirmwareversion differs from the name
                // InvalidCurrentFirmware. Look the entry up by key when changing its text.
                return _("text.invalidfirmwareversion");
            }
        }

        public static string InvalidAuraVersion
        {
            get
            {
                return _("text.invalidauraversion");
            }
        }

        public static string CalibrationStepUnknown
        {
            get
            {
                return _("text.calibrationstepunknown");
            }
        }

        public static string CalibrationTempTextUnknown
        {
            get
            {
                // This property reads label.newsoftwareavailable, a key that does not follow the
                // property name. Changing this string changes the text that every reader of
                // CalibrationTempTextUnknown receives.
                return _("label.newsoftwareavailable");
            }
        }

        public static string BadBootloaderFW
        {
            get
            {
                return _("text.badbootloader");
            }
        }

        public static string CalibrationStopReason19
        {
            get
            {
                // This is the only key under the stop. prefix in this class. The number is part of
                // the key string and is not computed.
                return _("stop.reason19");
            }
        }

        public static string RestartDeviceToolTip
        {
            get
            {
                return _("tooltip.restartdevice");
            }
        }

        public static string AskForRestartDevice
        {
            get
            {
                return _("text.askforrestartdevice");
            }
        }

        public static string RestartingDevice
        {
            get
            {
                return _("text.restartingdevice");
            }
        }

        public static string UnableToRestartDevice
        {
            get
            {
                return _("text.unabletorestartdevice");
            }
        }

        public static string RecommendedUpdateFirmWare
        {
            get
            {
                return _("text.recommendedupdatefirmware");
            }
        }

        public static string ErrorReceived
        {
            get
            {
                return _("text.errorreceived");
            }
        }

        public static string Petrol2GasReason
        {
            get
            {
                // The digit in petrol2gasreason is part of the literal key, as it is in the
                // property name.
                return _("text.petrol2gasreason");
            }
        }

        public static string EditModeToolTip
        {
            get
            {
                // EditModeToolTip reads tooltip.menueditmode, while Menus.EditModeMenu reads
                // menu.editmode. The suffixes differ, so they are not matched by name.
                return _("tooltip.menueditmode");
            }
        }

        public static string CheckEngineIconToolTip
        {
            get
            {
                return _("tooltip.checkengineicon");
            }
        }

        public static string AskChangeMethod
        {
            get
            {
                return _("text.askchangemethod");
            }
        }

        public static string CalibrationStrategy
        {
            get
            {
                return _("title.calibrationstrategy");
            }
        }

        public static string ChangeMethodMenuToolTip
        {
            get
            {
                // ChangeMethodMenuToolTip goes with Menus.ChangeMethodMenu, which reads the
                // label.changemethod key rather than a menu. key.
                return _("tooltip.changemethodmenu");
            }
        }

        public static string NotAvailableInThisFW
        {
            get
            {
                return _("text.notavailableinthisfw");
            }
        }

        public static string FWLabel
        {
            get
            {
                return _("label.fw");
            }
        }

        public static string AuraLabel
        {
            get
            {
                // AuraLabel reads title.app and AuraToolTip reads tooltip.auralabel. Neither key
                // repeats the property name.
                return _("title.app");
            }
        }

        public static string AuraToolTip
        {
            get
            {
                return _("tooltip.auralabel");
            }
        }

        public static string Information
        {
            get
            {
                return _("title.information");
            }
        }

        public static string LoadingData
        {
            get
            {
                // LoadingData reads text.loadingdriverprofile, whose suffix is unrelated to the
                // property name.
                return _("text.loadingdriverprofile");
            }
        }

        public static string LightThemeTooltip
        {
            get
            {
                // LightThemeTooltip and DarkThemeTooltip pair by suffix with Menus.LightTheme and
                // Menus.DarkTheme, which read menu.lighttheme and menu.darktheme.
                return _("tooltip.lighttheme");
            }
        }
   
        public static string DarkThemeTooltip
        {
            get
            {
                return _("tooltip.darktheme");
            }
        }

        public static string AskDisableAdaptation
        {
            get
            {
                // The adaptation texts mix prefixes: AskDisableAdaptation and
                // FailedToStopAdaptation read label. keys, AdaptationInProgress reads a title.
                // key, and AdaptationIconTooltip reads a tooltip. key.
                return _("label.askdisableadaptation");
            }
        }

        public static string AdaptationInProgress
        {
            get
            {
                return _("title.adaptationinprogress");
            }
        }

        public static string FailedToStopAdaptation
        {
            get
            {
                return _("label.failedtostopadaptation");
            }
        }

        public static string ErrorTitle
        {
            get
            {
                return _("title.error");
            }
        }

        public static string AdaptationIconTooltip
        {
            get
            {
                return _("tooltip.autoadaptationicon");
            }
        }

        public static string SwitchingToAutomaticMode
        {
            get
            {
                // The two SwitchingTo… properties read label. keys. They are separate from the
                // title.automatic and title.petrol entries read by Automatic and Petrol.
                return _("label.switchingtoautomatic");
            }
        }

        public static string SwitchingToPetrolMode
        {
            get
            {
                return _("label.switchingtopetrol");
            }
        }
    }
}
