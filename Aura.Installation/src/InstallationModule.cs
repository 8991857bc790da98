using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Aura.Comm.Views;
using Aura.Core;
using Aura.Core.Attached;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Diagnostic.Views;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using Aura.Installation.Views;
using CommonServiceLocator;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using Unity.Lifetime;

namespace Aura.Installation
{
    /// <summary>
    /// Prism module of the installation: the driver profile service that the steps, the
    /// oscillograph and the device information go through, the installation wizard
    /// (navigation button and Window menu), and the driver profiles: the profile screen, the
    /// profile loaded when a unit connects, its differences from the unit, and the configuration
    /// files of the File menu.
    /// </summary>
    public class InstallationModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly ILogService _logService;
        private readonly IUnityContainer _container;

        public InstallationModule(IRegionManager regionManager, ILogService logService, IUnityContainer container)
        {
            _regionManager = regionManager;
            _logService = logService;
            _container = container;
        }

        private LoadProfileTask _loadProfileTask;

        public ICommand ShowInstallationViewCommand { get; private set; }

        public ICommand ShowDriverProfileViewCommand { get; private set; }

        public void Initialize()
        {
            _container.RegisterType<IDriverProfileService, DriverProfileService>(new ContainerControlledLifetimeManager());
            // Built now: its constructor sets DriverProfileService.Instance, which the steps' profile
            // calls use, and loads driver.tdp.
            _container.Resolve<IDriverProfileService>();

            // The configuration step talks to CorrectionViewModel.Instance; a view resolving the
            // correction step from the container gets that same object (built on first use).
            _container.RegisterFactory<CorrectionViewModel>(x => CorrectionViewModel.Instance);

            // A click on a gauge of the auto calibration step opens the diagnostic screen.
            Views.Steps.AutoCalibrationView.ShowDiagnoseView = () => ShowInMainRegion<DiagnosticView>() != null;

            ShowInstallationViewCommand = new DelegateCommand(x => ShowInMainRegion<InstallationView>());
            var installationButton = new Button
            {
                Command = ShowInstallationViewCommand,
                Content = Strings.Installation,
                ToolTip = Strings.InstallationTooltip
            };
            ControlImage.SetImage(installationButton, BitmapFrame.Create(new Uri("pack://application:,,,/Aura.Installation;component/Resources/Images/installation_icon.png", UriKind.RelativeOrAbsolute)));
            _regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, () => installationButton);

            // Code 11 opens the wizard, 12 its correction step. Both tags are left out of the
            // settings screen's "first loaded window" choices (AURA WindowsList).
            var windowMenu = ServiceLocator.Current.GetInstance<IMenuService>().GetMenuItem(Strings.Window);
            windowMenu.Items.Add(new MenuItem { Header = Strings.Installation, CommandParameter = "11", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "installation" });
            windowMenu.Items.Add(new MenuItem { Header = Strings.CorrectionStep, CommandParameter = "12", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "correction" });

            InitializeDriverProfiles();
        }

        private void SwitchWindowCommandExecute(object obj)
        {
            int i;
            if (obj == null || !int.TryParse(obj.ToString(), out i))
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var view = ShowInMainRegion<InstallationView>();
                if (i == 12 && view != null)
                {
                    var step = view.TabControl.Items.OfType<TabItem>().FirstOrDefault(x => Equals(x.Header, Strings.CorrectionStep));
                    if (step != null)
                    {
                        view.TabControl.SelectedItem = step;
                    }
                }
            }));
        }

        #region Driver profiles

        /// <summary>
        /// The profile screen (navigation button, Window entry 13, a "first loaded window" choice),
        /// the device menu of the profile screen, the File menu's configuration items, and the
        /// profile task: it runs once now (a .tdp file given on the command line is opened when no
        /// unit answers) and whenever a unit connects (its profile is found, loaded or created);
        /// when the loaded profile differs from the unit, the changes window opens.
        /// </summary>
        private void InitializeDriverProfiles()
        {
            DriverProfileEditView.ShowDiagnoseView = () => ShowInMainRegion<DiagnosticView>() != null;
            DriverProfileEditView.ShowFirmareUpdateView = () => ShowInMainRegion<FirmwareUpdateView>() != null;
            DriverProfileEditView.ShowLineMapView = ShowLineMapView;

            ShowDriverProfileViewCommand = new DelegateCommand(x => ShowInMainRegion<DriverProfileView>());
            var profileButton = new Button
            {
                Command = ShowDriverProfileViewCommand,
                Content = Strings.DriverProfile,
                ToolTip = Strings.DriverProfileTooltip
            };
            ControlImage.SetImage(profileButton, BitmapFrame.Create(new Uri("pack://application:,,,/Aura.Installation;component/Resources/Images/driverprofile_icon.png", UriKind.RelativeOrAbsolute)));
            _regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, () => profileButton);

            var menuService = ServiceLocator.Current.GetInstance<IMenuService>();
            menuService.GetMenuItem(Strings.Window).Items.Add(new MenuItem { Header = Strings.DriverProfile, CommandParameter = "13", Command = new AsyncCommand(SwitchProfileWindowCommandExecute, x => true, null), Tag = "driverprofile" });

            // File menu: the configuration items go above the shell's Exit.
            var fileMenu = menuService.GetMenuItem(Strings.FileMenu);
            fileMenu.Items.Insert(0, new MenuItem { Header = Strings.LoadConfigMenu, ToolTip = Strings.LoadConfigTooltip, Command = new DelegateCommand(LoadConfigCommandExecute) });
            fileMenu.Items.Insert(1, new MenuItem { Header = Strings.SaveConfigMenu, ToolTip = Strings.SaveConfigTooltip, Command = new DelegateCommand(SaveConfigCommandExecute) });
            fileMenu.Items.Insert(2, new MenuItem { Header = Strings.LoadTemplateConfigMenu, ToolTip = Strings.LoadTemplateConfigTooltip, Command = new DelegateCommand(LoadTemplateConfigCommandExecute) });
            fileMenu.Items.Insert(3, new MenuItem { Header = Strings.OpenContainingFolderMenu, Command = new DelegateCommand(OpenContainingFolderCommandExecute) });
            fileMenu.Items.Insert(4, new Separator());

            _loadProfileTask = new LoadProfileTask(_container.Resolve<IDriverProfileService>(), _container.Resolve<IEcuControlService>());
            _loadProfileTask.Finished += (sender, args) => ShowEcuChanges();
            _container.Resolve<IEventAggregator>().GetEvent<EcuConnectedEvent>().Subscribe(x => _loadProfileTask.Execute(), true);
            _loadProfileTask.Execute();

            SwitchProfileWindowCommandExecute(CustomSettings.GetValue<string>("default_window", null));
        }

        /// <summary>
        /// Adds a screen of type T to the main region, or shows the one already there; returns it.
        /// </summary>
        private T ShowInMainRegion<T>() where T : class
        {
            try
            {
                var region = _regionManager.Regions[RegionNames.MainRegion];
                var view = region.Views.OfType<T>().FirstOrDefault();
                if (view == null)
                {
                    view = ServiceLocator.Current.GetInstance<T>();
                    _regionManager.AddToRegion(RegionNames.MainRegion, view);
                }

                region.Activate(view);
                return view;
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
                return null;
            }
        }

        /// <summary>
        /// The wizard at its calibration strategy step (the step of the calibration line).
        /// </summary>
        private bool ShowLineMapView()
        {
            var view = ShowInMainRegion<InstallationView>();
            if (view == null)
            {
                return false;
            }

            var step = view.TabControl.Items.OfType<TabItem>().FirstOrDefault(x => Equals(x.Header, Strings.CalibrationStrategy));
            if (step != null)
            {
                view.TabControl.SelectedItem = step;
            }

            return true;
        }

        private void SwitchProfileWindowCommandExecute(object obj)
        {
            if (obj == null || obj.ToString() != "13")
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() => ShowInMainRegion<DriverProfileView>()));
        }

        /// <summary>
        /// Opens the changes window when the current profile differs from the unit.
        /// </summary>
        private void ShowEcuChanges()
        {
            var profileService = _container.Resolve<IDriverProfileService>();
            if (!profileService.HasChanges)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var view = new EcuChangesView { Owner = Application.Current.MainWindow };
                    view.ShowDialog();
                }
                catch (Exception ex)
                {
                    _logService.WriteErrorLog(ex);
                }
            }));
        }

        /// <summary>
        /// Opens a configuration file: its parameters go into the current profile (the
        /// differences from the unit are then shown), or, with no unit, it is shown as the profile.
        /// </summary>
        private void LoadConfigCommandExecute(object obj)
        {
            var dialog = new OpenFileDialog { Filter = "*.tdp|*.tdp", DefaultExt = ".tdp" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var profileService = _container.Resolve<IDriverProfileService>();
            ChangeProfile(() => profileService.Load(dialog.FileName, true), Strings.LoadingDriverProfile, Strings.UnableToLoadProfile);
        }

        /// <summary>
        /// Saves the current profile, and copies it to the file chosen.
        /// </summary>
        private void SaveConfigCommandExecute(object obj)
        {
            var profileService = _container.Resolve<IDriverProfileService>();
            var dialog = new SaveFileDialog { Filter = "*.tdp|*.tdp", DefaultExt = ".tdp", FileName = profileService.DriverProfile?.GetFilename(false) };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            RunWithProgress(() => profileService.Save(dialog.FileName), Strings.DriverProfileSaving, Strings.UnableToSaveProfile);
        }

        /// <summary>
        /// The reference values of pdsvarst.db become the profile's parameters; the differences
        /// from the unit are then shown.
        /// </summary>
        private async void LoadTemplateConfigCommandExecute(object obj)
        {
            var profileService = _container.Resolve<IDriverProfileService>();
            if (await RunWithProgress(() =>
            {
                DriverProfileService.Instance.SaveDefaultParameters();
                profileService.ValidateChanges();
                _container.Resolve<IEventAggregator>().GetEvent<DriverProfileChanged>().Publish(profileService.DriverProfile);
            }, Strings.LoadingDriverProfile, Strings.UnableToLoadProfile))
            {
                ShowEcuChanges();
            }
        }

        private void OpenContainingFolderCommandExecute(object obj)
        {
            try
            {
                var filepath = _container.Resolve<IDriverProfileService>().Filepath;
                if (!string.IsNullOrEmpty(filepath))
                {
                    Process.Start(Path.GetDirectoryName(filepath));
                }
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs a change of the profile, then shows its differences from the unit, or the profile
        /// screen when no unit answers.
        /// </summary>
        private async void ChangeProfile(Action change, string progressText, string errorText)
        {
            if (!await RunWithProgress(change, progressText, errorText))
            {
                return;
            }

            if (_container.Resolve<IEcuControlService>().CanQuery)
            {
                ShowEcuChanges();
            }
            else
            {
                ShowInMainRegion<DriverProfileView>();
            }
        }

        /// <summary>
        /// Runs the work off the UI thread under a progress window; a failure is logged and shown.
        /// </summary>
        private async Task<bool> RunWithProgress(Action work, string progressText, string errorText)
        {
            var notificationService = ServiceLocator.Current.GetInstance<INotificationService>();
            var progress = await notificationService.ShowProgress(progressText, Strings.DriverProfile);
            try
            {
                await Task.Run(work);
                return true;
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
                notificationService.CloseProgress(progress);
                progress = null;
                await notificationService.ShowMessage(errorText, Strings.DriverProfile);
                return false;
            }
            finally
            {
                notificationService.CloseProgress(progress);
            }
        }

        #endregion
    }
}
