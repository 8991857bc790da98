using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using FluentValidation;
using MahApps.Metro.Controls.Dialogs;

namespace Aura.Installation.ViewModels
{
    /// <summary>
    /// The driver profile screen: the vehicle (make, model and modification from the Car rows of
    /// pdsvarst.db) and driver data of the current profile. Edits only mark the screen dirty, also
    /// offline; writing saves the profile file and, with a unit connected, its vehicle number,
    /// mileage and install date.
    /// </summary>
    public class DriverProfileEditViewModel : StepViewModel
    {
        private readonly IDriverProfileService _driverProfileService;
        private DriverProfileViewModel _profile;
        private IEnumerable<string> _models = Enumerable.Empty<string>();
        private IEnumerable<Car> _modifications = Enumerable.Empty<Car>();
        private bool _loadPairPoints;
        private bool _isPressedLineMap;

        public DriverProfileEditViewModel(IDriverProfileService driverProfileService)
        {
            _driverProfileService = driverProfileService;

            // The profile is kept in a file, so its edits count offline too.
            IgnoreConnection = true;

            Makes = CarMakeService.GetMakes().ToList();

            LoadModelsCommand = new DelegateCommand(LoadModelsCommandExecute, x => x is string);
            LoadModificationsCommand = new DelegateCommand(LoadModificationsCommandExecute, x => x is string && Profile?.Make != null);

            // The view reads the profile when it loads, before the (asynchronous) initialisation.
            LoadProfile();
        }

        public DriverProfileViewModel Profile
        {
            get { return _profile; }
            private set
            {
                _profile = value;
                OnPropertyChanged(() => Profile);
            }
        }

        public IEnumerable<string> Makes { get; }

        /// <summary>
        /// The models of the selected make.
        /// </summary>
        public IEnumerable<string> Models
        {
            get { return _models; }
            private set
            {
                _models = value;
                OnPropertyChanged(() => Models);
            }
        }

        /// <summary>
        /// The modifications of the selected make and model.
        /// </summary>
        public IEnumerable<Car> Modifications
        {
            get { return _modifications; }
            private set
            {
                _modifications = value;
                OnPropertyChanged(() => Modifications);
            }
        }

        /// <summary>
        /// A flag the view sets: true while the screen is shown (loaded), false once unloaded.
        /// Nothing in this version reads it.
        /// </summary>
        public bool LoadPairPoints
        {
            get { return _loadPairPoints; }
            set
            {
                _loadPairPoints = value;
                OnPropertyChanged(() => LoadPairPoints);
            }
        }

        /// <summary>
        /// A flag the view sets: false when it is built, true when its line-map button is
        /// pressed. Nothing in this version reads it.
        /// </summary>
        public bool IsPressedLineMap
        {
            get { return _isPressedLineMap; }
            set
            {
                _isPressedLineMap = value;
                OnPropertyChanged(() => IsPressedLineMap);
            }
        }

        public ICommand LoadModelsCommand { get; private set; }

        public ICommand LoadModificationsCommand { get; private set; }

        /// <summary>
        /// Records one edit of the profile in the change list.
        /// </summary>
        public void NotifyParameterChanged(string title, string value, string oldValue, string group)
        {
            OnParameterChanged(title, value, oldValue, group);
        }

        protected override void OnInitialize()
        {
            LoadProfile();

            Profile.BeginEdit();
            BeginEdit();
        }

        /// <summary>
        /// The current profile of the service, with the models and modifications of its make.
        /// </summary>
        private void LoadProfile()
        {
            Profile = new DriverProfileViewModel(_driverProfileService.DriverProfile ?? (_driverProfileService.DriverProfile = new DriverProfile()), this);

            Models = Profile.Make != null ? CarMakeService.GetModels(Profile.Make).ToList() : Enumerable.Empty<string>();
            Modifications = Profile.Make != null && Profile.MakeModel != null
                ? CarMakeService.GetModifications(Profile.Make, Profile.MakeModel).ToList()
                : Enumerable.Empty<Car>();
        }

        protected override void OnDiagnosticElapsed()
        {
        }

        protected override void ParametersCancelling()
        {
            Profile.CancelEdit();
            Profile.BeginEdit();
        }

        protected override void ValidateWriteState()
        {
            var result = DriverProfileValidator.Instance.Validate(Profile);
            if (!result.IsValid)
            {
                throw new ValidationException(result.Errors);
            }
        }

        /// <summary>
        /// Offline as well: the profile lives in its file.
        /// </summary>
        protected override bool WriteParametersCommandCanExecute(object arg)
        {
            return !IsBusy && Profile != null && IsDirty;
        }

        protected override async void WriteParametersCommandExecute(object obj)
        {
            ProgressDialogController progress = null;
            try
            {
                IsBusy = true;
                ValidateWriteState();

                if (EcuControlService.CanQuery)
                {
                    EcuControlService.SetVehicleInfo(Profile.VehicleNumber, Profile.Mileage, Profile.InstallDate);
                }

                _driverProfileService.Save();

                Profile.EndEdit();
                Profile.BeginEdit();
                BeginEdit();
            }
            catch (ValidationException exception)
            {
                progress = await NotificationService.ShowProgress(string.Join(Environment.NewLine, exception.Errors), Strings.ValidationError);
                Thread.Sleep(3000);
            }
            catch (Exception exception)
            {
                LogService.WriteErrorLog(exception);
                progress = await NotificationService.ShowProgress(Strings.UnableToSaveProfile, Strings.DriverProfile);
                Thread.Sleep(3000);
            }
            finally
            {
                IsBusy = false;
                if (progress != null)
                {
                    NotificationService.CloseProgress(progress);
                }
            }
        }

        private void LoadModelsCommandExecute(object make)
        {
            Models = CarMakeService.GetModels((string)make).ToList();
            Modifications = Enumerable.Empty<Car>();
        }

        private void LoadModificationsCommandExecute(object model)
        {
            Modifications = CarMakeService.GetModifications(Profile.Make, (string)model).ToList();
        }
    }
}
