/*
 * Drives a firmware update screen for a connected ECU. It reads device info, lists firmware images
 * that match the device's microcontroller and product, lets the user browse for more, writes the
 * selected image with progress reporting, and runs a hard reset over a chosen serial port. Every
 * command except ChangeIsBusyCommand checks the base IsBusy flag in its CanExecute.
 * InitializeCommand is the refresh path: it runs on ECU connection-state events and after a hard
 * reset, and it sets ProductTitle and MicroController, which AddFirmwareFile then uses to filter
 * files. Writing goes through UpdateFirmWare, which drives a FirmwareUpdater and forwards its
 * progress to ProgressValue.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Aura.Comm.Models.Firmware;
using Aura.Comm.Resources;
using Aura.Comm.Views;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Properties;
using Aura.Core.Services;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Microsoft.Win32;

namespace Aura.Comm.ViewModels
{
    public class FirmwareUpdateViewModel : AuraViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private int _progressValue;
        private FileViewModel _current;
        /// <summary>
        /// Optional static hook called after a successful write so other code can refresh hardware
        /// information; it is invoked only when set, and its result is ignored.
        /// </summary>
        public static Func<bool> UpdateHardWareInfo = null;

        private bool _isActiveFWView;
        private bool _isActiveProgressRing;
        private bool _isFirmwareWritten;

        /// <summary>
        /// Upper bound for the progress bar; starts at 100 and is replaced by the firmware file's
        /// item count before each write.
        /// </summary>
        private int _progressMaximum = 100;
        /// <summary>
        /// Passed to FirmwareUpdater.IsSingleBaudRate on every write; defaults to true.
        /// </summary>
        private bool _dontChangeBaudRate = true;

        public FirmwareUpdateViewModel(IEventAggregator eventAggregator, IEcuControlService controlService)
        {
            _eventAggregator = eventAggregator;
            EcuControlService = controlService;

            Files = new ThreadSafeObservableCollection<FileViewModel>();
            // The handler runs on the UI thread, and the subscription keeps a strong reference to
            // this view model, so ReleaseResources must unsubscribe it.
            _eventAggregator.GetEvent<EcuConnectionStateEvent>().Subscribe(EcuConnectionStateChanged, ThreadOption.UIThread, true);

            BrowseFirmwareCommand = new DelegateCommand(BrowseFirmwareCommandExecute,
                BrowseFirmwareCommandCanExecute);
            WriteFirmwareCommand = new AsyncCommand(WriteFirmwareCommandExecute,
                WriteFirmwareCommandCanExecute);
            HardResetCommand = new AsyncCommand(HardResetCommandExecute, HardResetCommandCanExecute);
            InitializeCommand = new AsyncCommand(InitializeCommandExecute, InitializeCommandCanExecute);
            ChangeIsBusyCommand = new AsyncCommand(ChangeIsBusyCommandExecute, ChangeIsBusyCommandCanExecute);
        }

        public IEcuControlService EcuControlService { get; private set; }

        public ObservableCollection<FileViewModel> Files { get; }
        public string MicroController { get; set; }
        public string ProductVersion { get; private set; }
        public string ProductTitle { get; private set; }
        public bool IsActiveProgressRing
        {
            get
            {
                return _isActiveProgressRing;
            }
            set
            {
                _isActiveProgressRing = value;
                OnPropertyChanged(() => IsActiveProgressRing);
            }
        }
        public bool IsFirmwareWritten
        {
            get
            {
                return _isFirmwareWritten;
            }
            set
            {
                _isFirmwareWritten = value;
                OnPropertyChanged(() => IsFirmwareWritten);
            }
        }
        public FileViewModel Current
        {
            get { return _current; }
            set
            {
                _current = value;
                OnPropertyChanged(() => Current);
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            private set
            {
                _progressValue = value;
                OnPropertyChanged(() => ProgressValue);
            }
        }

        public int ProgressMaximum
        {
            get { return _progressMaximum; }
            set
            {
                _progressMaximum = value;
                OnPropertyChanged(() => ProgressMaximum);
            }
        }

        public bool IsActiveFWView
        {
            get
            {
                return _isActiveFWView;
            }
            set
            {
                _isActiveFWView = value;
                OnPropertyChanged(() => IsActiveFWView);
            }
        }

        public bool DontChangeBaudRate
        {
            get { return _dontChangeBaudRate; }
            set
            {
                // While busy the new value is dropped, but the change notification is still
                // raised, so a bound control re-reads and shows the unchanged stored value.
                if (!IsBusy)
                {
                    _dontChangeBaudRate = value;
                }
                OnPropertyChanged(() => DontChangeBaudRate);
            }
        }

        public override void ReleaseResources()
        {
            _eventAggregator?.GetEvent<EcuConnectionStateEvent>().Unsubscribe(EcuConnectionStateChanged);

            base.ReleaseResources();
        }

        /// <summary>
        /// Ignored while another command holds IsBusy. When the connection is no longer open the
        /// written flag is cleared, and in either case device info and the file list are reloaded.
        /// </summary>
        private void EcuConnectionStateChanged(object payload)
        {
            if (InitializeCommand.CanExecute(null))
            {
                var args = payload as EcuConnectionStateArgs;
                if (args?.Connection != null && args.Connection.State != System.Data.ConnectionState.Open)
                {
                    IsFirmwareWritten = false;
                }
                InitializeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Wraps a path in a FirmwareFile; any failure while building or adding it shows the
        /// UnableToAddFirmwareFile message instead of propagating.
        /// </summary>
        private void AddFirmwareFile([NotNull] string filePath, bool silent = true)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            try
            {
                var file = new FirmwareFile(filePath);
                AddFirmwareFile(file, silent);
            }
            catch (Exception ex)
            {
                NotificationService.ShowMessage(Strings.UnableToAddFirmwareFile);
            }
        }

        /// <summary>
        /// Adds a file unless it duplicates an existing entry (same path and same size) or, when a
        /// device is known, targets a different microcontroller or product; silent suppresses the
        /// rejection messages. All exceptions, including the null check, are swallowed.
        /// </summary>
        private void AddFirmwareFile(FirmwareFile file, bool silent = true)
        {
            try
            {
                if (file == null)
                {
                    throw new ArgumentNullException(nameof(file));
                }

                if (Files.Any(x => x.FilePath == file.FilePath && x.Model.FileSize == file.FileSize))
                {
                    if (!silent)
                    {
                        NotificationService.ShowMessage(Strings.FileExists);
                    }

                    return;
                }

                // With no device info ProductTitle is null, so every non-duplicate file is
                // accepted.
                if (ProductTitle != null)
                {
                    string productName = ProductTitle;
                    // Example: a device with a nonzero hardware major version gets the title
                    // "Styx+", which becomes "Styx" here and must equal the header's product name.
                    if (ProductTitle.Contains("+"))
                    {
                        productName = ProductTitle.Replace("+", "");
                    }

                    // only allow file from the same MCU and product after this
                    if (MicroController != file.Header.Microcontroller.ToString())
                    {
                        if (!silent)
                        {
                            NotificationService.ShowMessage(Strings.InvalidEprom);
                        }
                        return;
                    }
                    if (productName != file.Header.Product.ToString())
                    {
                        if (!silent)
                        {
                            NotificationService.ShowMessage(Strings.InvalidProduct);
                        }
                        return;
                    }
                }

                var fileViewModel = new FileViewModel(file);

                Files.Add(fileViewModel);
            }
            catch (Exception ex)
            {
                //ignore any errors
            }
        }

        /// <summary>
        /// Raised by FirmwareUpdater during a write; the value is measured against ProgressMaximum.
        /// </summary>
        private void updater_ProgressChanged(object sender, int value)
        {
            ProgressValue = value;
        }
        
        #region Hard Reset command

        private bool HardResetCommandCanExecute(object arg)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Asks for a serial port in a modal settings dialog, then shows a progress dialog while
        /// EcuControlService.HardReset runs. Success, failure, timeout and other errors each show
        /// their own message for a few seconds before the dialog closes and device info reloads.
        /// </summary>
        private async void HardResetCommandExecute(object obj)
        {
            string serialPort = null;
            ProgressDialogController ctrl = null;
            // Invoke is synchronous, so serialPort is assigned before the check below; a cancelled
            // or failed dialog leaves it null and the reset is skipped.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    AppView.ShowOverlay();
                    HardResetSettingsView frmSettings = ServiceLocator.Current.GetInstance<HardResetSettingsView>();
                    var result = frmSettings.ShowDialog();
                    AppView.HideOverlay();
                    if (result.HasValue && result.Value)
                    {
                        serialPort = frmSettings.SerialPort;
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            }));

            if (String.IsNullOrEmpty(serialPort))
            {
                return;
            }

            try
            {
                IsBusy = true;
                // Seconds shown in the prompt to turn the engine off, read from the "reset_t1"
                // setting with 4 as the default.
                int ignitionOffTime = AppSettings.GetValue("reset_t1", 4);
                ctrl = await NotificationService.ShowProgress(String.Format(Strings.PleaseTurnOffEngine, ignitionOffTime), Strings.HardResetMode);
                if (EcuControlService.HardReset(serialPort))
                {
                    ctrl?.SetMessage(Strings.HardResetComplete);
                    // Keeps the result message visible before the dialog is closed.
                    Thread.Sleep(4000);
                }
                else
                {
                    ctrl?.SetMessage(Strings.UnableHardReset);
                    Thread.Sleep(4000);
                }
            }
            catch (TimeoutException ex)
            {
                ctrl?.SetMessage(Strings.TimeoutHardReset);
                Thread.Sleep(3000);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                ctrl?.SetMessage(Strings.UnableHardReset);
                Thread.Sleep(3000);
            }
            finally
            {
                // IsBusy must be cleared first because InitializeCommand.CanExecute returns false
                // while busy; the refresh then reloads device info after the reset.
                IsBusy = false;

                if (ctrl != null)
                {
                    NotificationService.CloseProgress(ctrl);
                }
                if (InitializeCommand.CanExecute(null))
                {
                    InitializeCommand.Execute(null);
                }
            }
        }
        #endregion

        #region Initialize command

        private bool InitializeCommandCanExecute(object arg)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Runs in two guarded stages, device info and then the file list, so a failing device
        /// query still lets the list rebuild, with no product filter.
        /// </summary>
        private async void InitializeCommandExecute(object obj)
        {
            try
            {
                IsBusy = true;
                IsActiveProgressRing = true;

                try
                {
                    IDevice di = EcuControlService.GetDeviceInfo();
                    if (di != null)
                    {
                        // A hardware major version of 0 uses the reported product id as the title;
                        // any other version is labelled "Styx+".
                        ProductTitle = (di.HardwareVersion.Major == 0 ? di.ProductId?.ToString() : "Styx+");
                        MicroController = di.MicroController?.ToString();
                        ProductVersion = di.FirmwareVersion.ToVersionString();
                    }
                    else
                    {
                        ProductTitle = null;
                        MicroController = null;
                        ProductVersion = null;
                    }
                }
                catch (Exception ex)
                {
                    ProductTitle = null;
                    MicroController = null;
                    ProductVersion = null;
                }
                finally
                {
                    // ProductTitle and ProductVersion are raised whether or not the query
                    // succeeded; MicroController has no notification of its own and is not raised
                    // here.
                    OnPropertyChanged(() => ProductTitle);
                    OnPropertyChanged(() => ProductVersion);
                }

                try
                {
                    // The list is rebuilt from scratch. Files from FirmwareUpdater.GetFiles are
                    // added silently, so files for another device are dropped without messages.
                    Files.Clear();

                    var fws = FirmwareUpdater.GetFiles().ToList();
                    if (fws.Any())
                    {
                        double step = 1 / fws.Count;
                        double progress = 0;
                        for (int i = 0; i < fws.Count; i++)
                        {
                            AddFirmwareFile(fws[i]);
                            progress += step;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                IsBusy = false;
                IsActiveProgressRing = false;
            }
        }

        #endregion



        #region WriteFirmware command

        private bool WriteFirmwareCommandCanExecute(object arg)
        {
            if (!IsBusy)
            {
                // Needs a selected entry with a loaded model as well as an idle state.
                return Current?.Model != null;
            }
            return false;
        }

        /// <summary>
        /// Clears the written flag, then writes through UpdateFirmWare, stopping a running
        /// adaptation first if the user agrees. The finally block restores the idle state and
        /// publishes the version.
        /// </summary>
        private async void WriteFirmwareCommandExecute(object obj)
        {
            try
            {
                IsBusy = true;
                IsFirmwareWritten = false;

                // Cleared for the duration of the write and restored in the finally block.
                AppView.CanExit = false;
                ProgressValue = 0;

                // A running adaptation must be stopped before writing; answering No ends the
                // command without writing.
                if (AppView.Instance.IsAdaptationStarted)
                {
                    var result = System.Windows.MessageBox.Show(Strings.AskDisableAdaptation, Strings.AdaptationInProgress, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, MessageBoxOptions.ServiceNotification);
                    if (result == MessageBoxResult.No)
                    {
                        IsBusy = false;
                        IsFirmwareWritten = false;
                    }
                    else
                    {
                        // Any exception from stopping the adaptation or from the write itself in
                        // this branch is reported as a failure to stop adaptation, not by the
                        // outer handler.
                        try
                        {
                            EcuControlService.StopAdaptation();
                            Thread.Sleep(50);
                            UpdateFirmWare();
                            AppView.Instance.IsAdaptationStarted = false;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show(Strings.FailedToStopAdaptation, Strings.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
                }
                else
                {
                    UpdateFirmWare();
                }
            }
            catch (Exception ex)
            {
                // Errors from a write without a running adaptation land here, and the exception
                // text is shown to the user.
                LogService.WriteErrorLog(ex);
                IsFirmwareWritten = false;
                await NotificationService.ShowMessage(ex.Message, Strings.FailedWritingFirmware);

            }
            finally
            {
                IsBusy = false;

                AppView.CanExit = true;
                ProgressValue = 0;
                // ProductVersion has no notifying setter, so the version read back after writing
                // is published here.
                OnPropertyChanged(() => ProductVersion);
            }
        }

        private void UpdateFirmWare()
        {
            // Injectors are switched off before writing unless the reported version is "0.00"; a
            // 50 ms pause follows, as after StopAdaptation.
            if (ProductVersion != "0.00")
            {
                EcuControlService.SwitchInjectors(false);
                Thread.Sleep(50);
            }
            var updater = new FirmwareUpdater(Current.Model);
            updater.IsSingleBaudRate = DontChangeBaudRate;
            // The bar's maximum becomes the number of items in the file, and ProgressValue is read
            // against that count.
            ProgressMaximum = updater.File.Count();
            updater.ProgressChanged += updater_ProgressChanged;
            updater.WriteFirmware();

            updater.ProgressChanged -= updater_ProgressChanged;

            // The version is read from the service's connection after writing; with no connection
            // it becomes null.
            ProductVersion = EcuControlService.Connection?.FirmwareVersion.ToVersionString();
            // Success is marked before returning; the caller's finally block also clears IsBusy.
            IsBusy = false;
            IsFirmwareWritten = true;
            UpdateHardWareInfo?.Invoke();
        }

        #endregion

        #region BrowseFirmware command

        private bool BrowseFirmwareCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        private async void BrowseFirmwareCommandExecute(object obj)
        {
            try
            {
                // Firmware files are kept in an "fw" folder under the application's base
                // directory, and the dialog opens there.
                string currentPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fw");

                var openFileDialog = new OpenFileDialog
                {
                    InitialDirectory = currentPath,
                    Filter = "Firmware file (*.bin) | *.bin"
                };

                var result = openFileDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    FirmwareFile firmwareFile = new FirmwareFile(openFileDialog.FileName);
                    try
                    {
                        // A file picked outside that folder is copied into it and reloaded from
                        // the copy. With no device connected (ProductTitle null) the user is asked
                        // first and can cancel.
                        if (!openFileDialog.FileName.Contains(currentPath))
                        {
                            if (ProductTitle == null)
                            {
                                var copy = await NotificationService.ShowAskMessage(Strings.AskForCopying, Strings.FirmwareTitle, MessageDialogStyle.AffirmativeAndNegative);
                                if (copy == MessageDialogResult.Negative)
                                {
                                    return;
                                }
                            }
                            var filename = Path.GetFileName(openFileDialog.FileName);
                            var path = Path.Combine(currentPath, filename);
                            // An existing file with the same name is not overwritten; the user is
                            // told and nothing is added.
                            if (!File.Exists(path))
                            {
                                File.Copy(openFileDialog.FileName, path);
                                firmwareFile = new FirmwareFile(path);
                            }
                            else
                            {
                                await NotificationService.ShowMessage(Strings.FileExists);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a copy failure the file is still added from its original location.
                        LogService.WriteErrorLog(ex);
                        await NotificationService.ShowMessage(Strings.UnableToCopyFwFile);
                    }

                    // Not silent, so duplicate, microcontroller and product rejections are shown
                    // to the user.
                    AddFirmwareFile(firmwareFile, silent: false);
                }
            }
            catch (Exception ex)
            {
                // Covers failures in constructing a FirmwareFile from the chosen path.
                LogService.WriteErrorLog(ex);
                await NotificationService.ShowMessage(Strings.UnableToAddFirmwareFile);
            }
        }

        #endregion

        #region ChangeIsBusy

        private bool ChangeIsBusyCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Always available, even while busy; it only clears IsBusy and does not stop any running
        /// work.
        /// </summary>
        private void ChangeIsBusyCommandExecute(object obj)
        {
            IsBusy = false;
        }

        #endregion

        public ICommand WriteFirmwareCommand { get; private set; }

        public ICommand BrowseFirmwareCommand { get; private set; }

        public ICommand InitializeCommand { get; private set; }

        public ICommand HardResetCommand { get; private set; }

        /// <summary>
        /// Unlike the other commands, this one has a public setter.
        /// </summary>
        public ICommand ChangeIsBusyCommand { get; set; }
    }
}
