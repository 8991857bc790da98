/*
 * Loads a list of ECU parameters for the calibration results screen when InitializeCommand runs.
 * If EcuControlService.CanQuery is true, the values come from the auto-calibration result;
 * otherwise they are the AirConsumption command parameters, filled in from the driver profile.
 * Either way, a derived difference between the pressvap and presscol values is appended, and then
 * everything is added to ModelCollection. Items exposes that collection through a
 * CollectionViewSource, so bindings see each addition. IsBusy is set while a run is in progress
 * and blocks the command from starting again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Aura.Comm.Models.Calibration;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Installation.Models;
using CommonServiceLocator;
using Microsoft.Practices.Prism;
using Aura.Core.Common;
using Aura.Comm.Models.ECU;
using System.Collections.ObjectModel;

namespace Aura.Installation.ViewModels
{
    class CalibrationResultsViewModel : AuraViewModel
    {
        private CollectionViewSource _collectionViewSource;
      
        public CalibrationResultsViewModel(IEcuControlService ecuControlService, IEcuParameterService ecuParameter)
        {
            EcuControlService = ecuControlService;
            EcuParameterService = ecuParameter;
            ModelCollection = new ThreadSafeObservableCollection<IEcuParameter>();
            // The view is created once over the same collection, so later AddRange calls appear
            // through Items without any rebinding.
            _collectionViewSource = new CollectionViewSource() { Source = ModelCollection };
            this.InitializeCommand = new AsyncCommand(InitializeCommandExecute, InitializeCommandCanExecute);
        }       

        private ObservableCollection<IEcuParameter> ModelCollection { get; }


        public IEcuControlService EcuControlService { get; }

        public IEcuParameterService EcuParameterService { get; }

        public ICollectionView Items
        {
            get { return this._collectionViewSource.View; }
        }

        private bool InitializeCommandCanExecute(object arg)
        {
            // Stops a second run from starting while one is in progress; InitializeCommandExecute
            // sets IsBusy and clears it in its finally block.
            return !this.IsBusy;
        }

        private void InitializeCommandExecute(object obj)
        {
            try
            {   
                this.IsBusy = true;

                // Entries are appended, not replaced: ModelCollection is never cleared here, so
                // running the command twice lists the parameters twice.
                if (EcuControlService.CanQuery)
                {
                    var diagnosticDataValues = new AutoCalibrationService().GetCalibrationResult();

                    // A null result leaves the collection unchanged, and no differential is added.
                    if (diagnosticDataValues != null)
                    {
                        List<IEcuParameter> modelCollection = diagnosticDataValues.ToList();
                        
                        //add differential parameters
                        AddDifferentialParameter(modelCollection);

                        ModelCollection.AddRange(modelCollection);
                    }
                }
                else
                {
                    // When the ECU can't be queried, the AirConsumption parameter list is used
                    // instead, with its values loaded from the stored driver profile.
                    var parameters = ServiceLocator.Current.GetInstance<IEcuParameterService>().GetCommandParameters(EcuCommand.AirConsumption).ToList();
                    DriverProfileService.LoadProfileParameters(parameters);

                    //add differential parameters
                    AddDifferentialParameter(parameters);

                    ModelCollection.AddRange(parameters);
                }

            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the finally block still clears IsBusy so the
                // command can run again.
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public ICommand InitializeCommand { get; private set; }

        /// <summary>
        /// Adds a differential pressure parameter (pressvap - presscol) to the list
        /// when both source parameters are present.
        /// </summary>
        /// <param name="parameters"></param>
        private void AddDifferentialParameter(List<IEcuParameter> parameters)
        {
            // Find returns the first match, so with duplicate keys the earliest entry is used; a
            // missing key gives null, and no differential is added.
            var pressVap = parameters.Find(x => x.Key == "pressvap");
            var presCol = parameters.Find(x => x.Key == "presscol");

            if (pressVap == null || presCol == null)
                return;

            // ValueDivided is the plain difference of the two source values, e.g. pressvap 2.50
            // and presscol 1.20 give diffpress 1.30, shown as 1.30 by the N2 format.
            var diffPreassParameter = new EcuParameter {
                Key = "diffpress",
                Id = -100,
                Title = "label.supportpress",
                StringFormat = "N2",
                Divider = 1000,
                ValueDivided = pressVap.ValueDivided - presCol.ValueDivided
            };

            parameters.Add(diffPreassParameter);
        }
    }
}
