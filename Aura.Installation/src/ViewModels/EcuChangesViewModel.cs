/*
 * Lists the differences between a driver profile and the connected controller and lets the user
 * choose, parameter by parameter, which side to keep. The constructor loads (profile, controller)
 * pairs from the profile service and adjusts them in place by shifting two temperatures,
 * regrouping some keys and dropping some entries. It then builds a tree of
 * DifferenceParameterViewModel rows and wires linked checkbox rules between related keys. Write
 * groups the selected rows by command, reads each command's full parameter set from the
 * controller, overlays the chosen values and sends them back. Cancel copies the controller values
 * into the profile. Both clear the list and raise Close.
 */
namespace Aura.Installation.ViewModels
{
    #region

    using Aura.Diagnostic.ViewModels;

    #endregion

    #region

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using Aura.Core;
    using Aura.Core.Common;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Extensions;
    using Aura.Core.MVVM;
    using Aura.Core.Models;
    using Aura.Core.Services;
    using Aura.Installation.Models;
    using Aura.Installation.Resources;
    using Aura.Installation.Views;

    using Microsoft.Practices.Prism.Regions;
    using CommonServiceLocator;

    #endregion

    /// <summary>
    /// Rows live in ViewModelCollection, and Items exposes them grouped and sorted for the view.
    /// The same pair objects from _changes are shared by the rows, the two adjusting methods and
    /// the cancel path, so value edits made in one place are seen by the others.
    /// </summary>
    public class EcuChangesViewModel : AuraViewModel
    {
        #region Fields

        /// <summary>
        /// Used to read command parameters from the controller and to write them back, and to
        /// report whether the controller can be queried.
        /// </summary>
        private readonly IEcuControlService _controlService;

        private readonly IDriverProfileService _profileService;

        /// <summary>
        /// Holds the (profile, controller) pairs. It is null when the profile service is null or
        /// returns null; every method that touches it checks for that first.
        /// </summary>
        private readonly List<Tuple<IEcuParameter, IEcuParameter>> _changes;

        /// <summary>
        /// Searched once per row for the "valve_type" and "valve_version" entries, which are handed
        /// to every DifferenceParameterViewModel.
        /// </summary>
        private readonly IList<IEcuParameter> _savedParameters;

        /// <summary>
        /// Wraps ViewModelCollection so that the view gets grouping and sorting without the
        /// collection itself being reordered.
        /// </summary>
        private CollectionViewSource _collectionViewSource;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Order matters: the pairs must be adjusted before rows are built, and the rows must be
        /// fully nested before the later passes look up top-level rows by key, because those passes
        /// only see top-level rows.
        /// </summary>
        public EcuChangesViewModel(IEcuControlService controlService, IDriverProfileService profileService)
        {
            _controlService = controlService;
            _profileService = profileService;
            // Pairs are (profile value, controller value). The list is adjusted in place right
            // after loading, before any view model is built from it.
            this._changes = this._profileService?.GetChanges()?.ToList();
            // The temperature shift, regrouping and removal happen here, so the rows below already
            // show shifted values and new group texts, and never include dropped pairs.
            this.ValidateParametersExeceptions();
            this._savedParameters = this._profileService?.GetSavedParameters()?.ToList();

            this.ViewModelCollection = new ThreadSafeObservableCollection<DifferenceParameterViewModel>();

            if (this._changes != null && this._changes.Count > 0)
            {
                // Pairs are ordered by the controller-side Parentid, so rows with a null parent id
                // come first and then rows with smaller ids. A parent row with parent id 0 is
                // therefore usually in the collection before any child that names it, for example
                // 5. Null sorts before every value under the default comparer.
                foreach (var changes in this._changes.OrderBy(x => x.Item2.Parentid))
                {
                    var parameterViewModel = new DifferenceParameterViewModel(
                        changes.Item1,
                        changes.Item2,
                        this._savedParameters.FirstOrDefault(y => y.Key == "valve_type"),
                        this._savedParameters.FirstOrDefault(y => y.Key == "valve_version"));

                    // Nesting has three steps. A row whose parent id matches a top-level row's
                    // EcuModel.Id becomes a visible child of that row. Failing that, it becomes a
                    // hidden child of a top-level sibling that has the same parent id. For parent
                    // id 26 only, it becomes a hidden child of the "valve_type" row. A row that
                    // matches none of these falls through and is added at the top level.
                    if (parameterViewModel.Parentid != null && parameterViewModel.Parentid != 0)
                    {
                        var pvm = this.ViewModelCollection.FirstOrDefault(z => z.EcuModel.Id == parameterViewModel.Parentid);
                        if (pvm != null)
                        {
                            pvm.Children.Add(parameterViewModel);
                            // The continue skips the checkbox wiring below, so nested rows never
                            // get a ChangeSelection callback.
                            continue;
                        }

                        // Only top-level rows are searched, so the first row for a given parent id
                        // that found no parent stays at the top level. Later rows with the same
                        // parent id are hidden under it.
                        pvm = this.ViewModelCollection.FirstOrDefault(z => z.Parentid == parameterViewModel.Parentid);
                        if (pvm != null)
                        {
                            parameterViewModel.IsVisible = false;
                            pvm.Children.Add(parameterViewModel);
                            continue;
                        }

                        if (parameterViewModel.Parentid == 26)
                        {
                            pvm = this.ViewModelCollection.FirstOrDefault(z => z.Key == "valve_type");
                            if (pvm != null)
                            {
                                parameterViewModel.IsVisible = false;
                                pvm.Children.Add(parameterViewModel);
                                continue;
                            }
                        }
                    }

                    // Every top-level row with command 28 gets the callback.
                    // ChangeCheckBoxSelection only acts when the row's key is one of the three
                    // keys it handles.
                    if (parameterViewModel.EcuModel.Command == 28)
                    {
                        parameterViewModel.ChangeSelection = this.ChangeCheckBoxSelection;
                    }

                    // The callback for a level sensor type change is wired only when both types
                    // are found in GasLevelSensorTypes by Id and their Sensor_param values differ.
                    // They must also differ in the bit that IsBitSet(1) tests. If either type is
                    // missing, the row stays independent.
                    if (parameterViewModel.EcuModel.Command == 10 &&
                        parameterViewModel.EcuModel.Key == "level_sensor_type" &&
                        parameterViewModel.EcuModel.Value != parameterViewModel.Model.Value)
                    {
                        var gasLevelSensorType = ParameterTypeService.GasLevelSensorTypes.FirstOrDefault(a => a.Id == parameterViewModel.EcuModel.Value);
                        var sensorParam = ParameterTypeService.GasLevelSensorTypes.FirstOrDefault(a => a.Id == parameterViewModel.Model.Value);
                        if (sensorParam != null && gasLevelSensorType != null &&
                            gasLevelSensorType.Sensor_param != sensorParam.Sensor_param)
                        {
                            if (gasLevelSensorType.Sensor_param.Value.IsBitSet(1) !=
                                sensorParam.Sensor_param.Value.IsBitSet(1))
                            {
                                parameterViewModel.ChangeSelection = this.ChangeCheckBoxSelection;
                            }
                        }
                    }

                    this.ViewModelCollection.Add(parameterViewModel);
                }
            }

            // When a correction_control row exists, every top-level command-12 row gets a disabled
            // checkbox. Its selection then changes only through ChangeCheckBoxSelection, or
            // through the select-all command.
            if (this.ViewModelCollection.Any(x => x.Key == "correction_control"))
            {
                this.ViewModelCollection.Where(x => x.EcuModel.Command == 12).ForEach(
                    x =>
                        {
                            x.IsEnabledCheckBox = false;
                        });
            }

            if (this.ViewModelCollection.Any(x => x.Key == "level_sensor_type"))
            {
                // The five gas level rows are locked only when the level_sensor_type row received
                // a callback above. If the sensor types differ in nothing that the bit test sees,
                // those rows can still be picked one by one.
                if (this.ViewModelCollection.FirstOrDefault(x => x.Key == "level_sensor_type")?.ChangeSelection != null)
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hh")
                        .ForEach(
                        x =>
                            {
                                x.IsEnabledCheckBox = false;
                            });
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hm")
                        .ForEach(
                        x =>
                            {
                                x.IsEnabledCheckBox = false;
                            });
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_mm")
                        .ForEach(
                        x =>
                            {
                                x.IsEnabledCheckBox = false;
                            });

                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ml")
                        .ForEach(
                        x =>
                            {
                                x.IsEnabledCheckBox = false;
                            });
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ll")
                        .ForEach(
                        x =>
                            {
                                x.IsEnabledCheckBox = false;
                            });
                }
            }

            if (this.ViewModelCollection.Any(x => x.Key == "extra_impuls"))
            {
                var extra_impuls = this.ViewModelCollection.FirstOrDefault(x => x.Key == "extra_impuls");
                if (extra_impuls != null)
                {
                    // The link applies when either the row's Value or its controller-side value is
                    // 1, and only if an extra_influence row exists to follow it. Without one,
                    // extra_impuls keeps no callback.
                    if (extra_impuls.Value == 1 || extra_impuls.EcuModel.Value == 1)
                    {
                        if (this.ViewModelCollection.Any(x => x.Key == "extra_influence"))
                        {
                            extra_impuls.ChangeSelection = this.ChangeCheckBoxSelection;
                            this.ViewModelCollection.Where(x => x.EcuModel.Command == 8 && x.EcuModel.Key == "extra_influence").ForEach(
                                x =>
                                    {
                                        x.IsEnabledCheckBox = false;
                                    });
                        }
                    }
                }
            }


            // The view groups rows by GroupName and sorts the groups in ascending order. The
            // suffixed group texts set in ValidateParametersExeceptions therefore appear in the
            // view as their own groups.
            this._collectionViewSource = new CollectionViewSource
                                             {
                                                 Source = this.ViewModelCollection
                                             };
            this._collectionViewSource.GroupDescriptions.Add(
                new PropertyGroupDescription("GroupName"));
            this._collectionViewSource.SortDescriptions.Add(
                new SortDescription("GroupName", ListSortDirection.Ascending));

            // The commands are created last. Their CanExecute checks read IsBusy and
            // ViewModelCollection, which are ready by this point.
            this.WriteCommand = new AsyncCommand(this.WriteCommandExecute, this.WriteCommandCanExecute);
            this.CancelCommand = new AsyncCommand(this.CancelCommandExecute, this.CancelCommandCanExecute);
            this.SelectAllParametersCommand = new AsyncCommand(
                this.SelectAllParametersCommandExecute,
                this.SelectAllParametersCommandCanExecute);
        }

        /// <summary>
        /// Rows invoke this with their own key after their selection changes. It finds the
        /// top-level row with that key and copies its state to the dependent rows. A selected row
        /// sets IsSelected on its dependents, and an unselected row sets IsDeSelected on them. Keys
        /// other than the three handled here cause no change.
        /// </summary>
        private void ChangeCheckBoxSelection(string key)
        {
            var parameter = this.ViewModelCollection.FirstOrDefault(x => x.Key == key);
            if (parameter.Key == "correction_control")
            {
                if (parameter.IsSelected)
                {
                    // Dependents are found among top-level rows by command, and by key where a key
                    // is given. Nested children are not reached.
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 12).ForEach(x => x.IsSelected = true);
                }
                else
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 12).ForEach(x => x.IsDeSelected = true);
                }
            }
            else if (parameter.Key == "level_sensor_type")
            {
                if (parameter.IsSelected)
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hh").ForEach(x => x.IsSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hm").ForEach(x => x.IsSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_mm").ForEach(x => x.IsSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ml").ForEach(x => x.IsSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ll").ForEach(x => x.IsSelected = true);
                }
                else
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hh").ForEach(x => x.IsDeSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_hm").ForEach(x => x.IsDeSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_mm").ForEach(x => x.IsDeSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ml").ForEach(x => x.IsDeSelected = true);
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 10 && x.EcuModel.Key == "gas_level_ll").ForEach(x => x.IsDeSelected = true);
                }
            }
            else if (parameter.Key == "extra_impuls")
            {
                if (parameter.IsSelected)
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 8 && x.EcuModel.Key == "extra_influence").ForEach(x => x.IsSelected = true);
                }
                else
                {
                    this.ViewModelCollection.Where(x => x.EcuModel.Command == 8 && x.EcuModel.Key == "extra_influence").ForEach(x => x.IsDeSelected = true);
                }
            }
        }

        /// <summary>
        /// Must run once, right after the pairs are loaded, because the subtraction is not repeated
        /// or checked. Any exception stops the remaining steps without notice and leaves the
        /// earlier edits in place.
        /// </summary>
        private void ValidateParametersExeceptions()
        {
            if (_changes != null)
            {
                try
                {
                    // Both sides are shifted so that the displayed values and their comparison use
                    // the same scale. For example, a stored 150 is shown as 22. Only the first
                    // pair with this key is adjusted.
                    if (this._changes.Any(x => x.Item1.Key == "reducer_temperature"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "reducer_temperature");
                        parametr.Item1.Value = parametr.Item1.Value - 128;
                        parametr.Item2.Value = parametr.Item2.Value - 128;
                    }

                    if (this._changes.Any(x => x.Item1.Key == "low_gas_temp"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "low_gas_temp");
                        // This applies the same shift of 128 as for reducer_temperature.
                        // ReverseValidateParametersExeceptions adds 128 back to the profile-side
                        // value (the one written) before its command's parameters are written.
                        parametr.Item1.Value = parametr.Item1.Value - 128;
                        parametr.Item2.Value = parametr.Item2.Value - 128;
                    }

                    // The Contains check prevents a second suffix when the group already carries
                    // the text. Item2 receives the same group so that both sides of the pair fall
                    // under one heading.
                    if (this._changes.Any(x => x.Item1.Key == "fuel_enrich_rmp_under"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "fuel_enrich_rmp_under");
                        if (!parametr.Item1.Group.Contains(Strings.FuelEnrichment))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.FuelEnrichment})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    if (this._changes.Any(x => x.Item1.Key == "fuel_enrich_pulse_over_ms"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "fuel_enrich_pulse_over_ms");
                        if (!parametr.Item1.Group.Contains(Strings.FuelEnrichment))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.FuelEnrichment})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    if (this._changes.Any(x => x.Item1.Key == "fuel_enrich_addition_time_us"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "fuel_enrich_addition_time_us");
                        if (!parametr.Item1.Group.Contains(Strings.FuelEnrichment))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.FuelEnrichment})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    if (this._changes.Any(x => x.Item1.Key == "fuel_enrich_rpm_over"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "fuel_enrich_rpm_over");
                        if (!parametr.Item1.Group.Contains(Strings.FuelEnrichment))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.FuelEnrichment})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    if (this._changes.Any(x => x.Item1.Key == "g2p2g_rpm_over"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "g2p2g_rpm_over");
                        if (!parametr.Item1.Group.Contains(Strings.Gas2P2GasGroupTitle))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.Gas2P2GasGroupTitle})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    if (this._changes.Any(x => x.Item1.Key == "g2p2g_rpm_under"))
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "g2p2g_rpm_under");
                        if (!parametr.Item1.Group.Contains(Strings.Gas2P2GasGroupTitle))
                        {
                            parametr.Item1.Group = $"{TranslationResource.GetValue(parametr.Item1.Group)}  ({Strings.Gas2P2GasGroupTitle})";
                            parametr.Item2.Group = parametr.Item1.Group;
                        }
                    }

                    // Removals are collected first and applied after the loop, because removing
                    // from _changes while it is being enumerated by foreach would throw an
                    // InvalidOperationException.
                    var parametersToRemove = new List<Tuple<IEcuParameter, IEcuParameter>>();
                    foreach (var profileParameter in this._changes)
                    {
                        // For mixer, injector and cold-enrichment commands, profile values of 0
                        // are dropped from the list, except gas_type and engine_type. Command-30
                        // entries are dropped except reducer_temperature.
                        if (profileParameter.Item1.Command == (byte)EcuCommand.WriteMixerParameters ||
                            profileParameter.Item1.Command == (byte)EcuCommand.WriteInjectorParameters ||
                            profileParameter.Item1.Command == (byte)EcuCommand.WriteColdEnrichment)
                        {
                            // For example, a mixer pair whose profile value is 0 is removed, but a
                            // 0 for gas_type or engine_type stays.
                            if (profileParameter.Item1.Key != "gas_type" && profileParameter.Item1.Key != "engine_type" &&
                            profileParameter.Item1.Value == 0)
                            {
                                parametersToRemove.Add(profileParameter);
                            }
                        }
                        else if (profileParameter.Item1.Command == 30
                            && profileParameter.Item1.Key != "reducer_temperature")
                        {
                            parametersToRemove.Add(profileParameter);
                        }
                    }

                    if (parametersToRemove.Count > 0)
                    {
                        parametersToRemove.ForEach(x => _changes.Remove(x));
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Called from the write loop before the parameters of an injector or emergency-mode
        /// command are read and overlaid. Each command is one group in that loop, so each call runs
        /// at most once per command per write. Only Item1 is changed here, and the controller-side
        /// values stay shifted.
        /// </summary>
        private void ReverseValidateParametersExeceptions(byte command)
        {
            if (_changes != null)
            {
                try
                {
                    if (command == (byte)EcuCommand.WriteInjectorParameters)
                    {
                        if (this._changes.Any(x => x.Item1.Key == "low_gas_temp"))
                        {
                            var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "low_gas_temp");
                            // This restores the profile-side value to its stored form before
                            // injector parameters are written. Running it twice would add 128
                            // twice, so it must run at most once per write.
                            parametr.Item1.Value = parametr.Item1.Value + 128;
                        }
                    }

                    // For example, a reducer_temperature shown as 22 goes back to 150 before
                    // emergency-mode parameters are written.
                    if (command == (byte)EcuCommand.EmergencyMode)
                    {
                        var parametr = this._changes.FirstOrDefault(x => x.Item1.Key == "reducer_temperature");
                        if (parametr != null)
                        {
                            parametr.Item1.Value = parametr.Item1.Value + 128;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised after a successful write or cancel so that the host can close the dialog. It is
        /// not raised when the write finds the controller unavailable or fails part way.
        /// </summary>
        public event EventHandler Close;

        #endregion

        #region Public Properties

        public ICommand WriteCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand SelectAllParametersCommand { get; private set; }

        /// <summary>
        /// Holds only top-level rows. Nested rows are in each row's Children, and most checks here
        /// look at the top level only.
        /// </summary>
        public ThreadSafeObservableCollection<DifferenceParameterViewModel> ViewModelCollection { get; }

        /// <summary>
        /// Reads the view of the source created in the constructor, so it is never null after
        /// construction.
        /// </summary>
        public ICollectionView Items
        {
            get
            {
                return _collectionViewSource.View;
            }
        }

        #endregion

        #region Methods

        private void OnClose()
        {
            this.Close?.Invoke(this, EventArgs.Empty);
        }

        #region Cancel Command

        /// <summary>
        /// Disabled while busy and after the list has been cleared by a write or cancel.
        /// </summary>
        private bool CancelCommandCanExecute(object obj)
        {
            return !this.IsBusy && this.ViewModelCollection.Count > 0;
        }

        /// <summary>
        /// IsBusy is set first so that both commands report that they cannot run while the profile
        /// is being updated.
        /// </summary>
        private async void CancelCommandExecute(object obj)
        {
            try
            {
                this.IsBusy = true;
                // On cancel, the profile is overwritten with the controller-side values of every
                // pair, including any rows the user selected; the two temperatures shown 128 lower
                // go back as the controller holds them.
                _changes.Where(x => x.Item2.Key == "reducer_temperature" || x.Item2.Key == "low_gas_temp").ForEach(x => x.Item2.Value = x.Item2.Value + 128);
                // Uses the static DriverProfileService rather than the injected _profileService.
                // Pairs dropped at load are not included, so their profile values are left
                // unchanged.
                DriverProfileService.UpdateProfileParameters(_changes.Select(x => x.Item2));
                // Clearing the list disables both commands, because their CanExecute checks need
                // rows.
                this.ViewModelCollection.Clear();
                this.OnClose();
            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion

        #region Write Command

        /// <summary>
        /// Writing is allowed while the connection is lost so that the button stays enabled. The
        /// execute method only writes when the controller can be queried, though. At least one
        /// top-level row must be selected, and selected children alone do not enable the command.
        /// </summary>
        private bool WriteCommandCanExecute(object arg)
        {
            if (!this.IsBusy && (this._controlService.CanQuery || this._controlService.IsConnectionLost))
            {
                return this.ViewModelCollection.Any(x => x.IsSelected);
            }

            return false;
        }

        private async void WriteCommandExecute(object obj)
        {
            try
            {
                this.IsBusy = true;
                // When the controller cannot be queried, nothing is written and the dialog stays
                // open. The finally block below still refreshes the step view and sets the dirty
                // flag.
                if (this._controlService.CanQuery)
                {
                    // Top-level rows plus one level of children are included. The query is
                    // deferred, so the models and values are read when the grouping runs.
                    var selectedParameters =
                        this.ViewModelCollection.Concat(
                            this.ViewModelCollection.SelectMany(x => x.Children))
                            .Where(x => x.IsSelected)
                            .Select(x => x.Model);
                    var parameterService = ServiceLocator.Current.GetInstance<IEcuParameterService>();

                    // Selected parameters of these two commands are skipped entirely, so they are
                    // neither sent nor written to the profile here.
                    var gasmanBytesCommand = new byte[]
                                                 {
                                                     (byte)EcuCommand.Gasman1Bytes,
                                                     (byte)EcuCommand.Gasman2Bytes
                                                 };
                    // These commands get the 128 added back to their profile-side temperature
                    // values before the overlay, through ReverseValidateParametersExeceptions.
                    var invertedBitsCommands = new byte[] { (byte)EcuCommand.WriteInjectorParameters, (byte)EcuCommand.EmergencyMode };

                    foreach (var commandGroup in selectedParameters.GroupBy(x => x.Command))
                    {
                        var currentCommand = ((EcuCommand)commandGroup.Key);

                        if (!gasmanBytesCommand.Contains(commandGroup.Key))
                        {
                            if (invertedBitsCommands.Contains(commandGroup.Key))
                            {
                                this.ReverseValidateParametersExeceptions(commandGroup.Key);
                            }

                            // The full parameter set for the command is needed because the
                            // controller is written a whole command at a time. The set is first
                            // filled from the controller, and then only the selected keys are
                            // replaced.
                            var parameters = parameterService.GetCommandParameters(currentCommand).ToList();

                            bool needToUpdate = false;
                            // These two commands are read in 16 blocks with sub-indexes 1 to 16.
                            // The list is sorted by Id first so that the block reads and the later
                            // block writes refer to the same positions.
                            if (currentCommand == EcuCommand.Gasman3Bytes || currentCommand == EcuCommand.WriteCurveTo2KPaSensors)
                            {
                                parameters.Sort(
                                    (x, y) => x.Id.CompareTo(y.Id));
                                for (int i = 0; i < 16; i++)
                                {
                                    _controlService.GetCommandParameters((byte)currentCommand, parameters, (byte)(i + 1));
                                }
                            }
                            else
                            {
                                _controlService.GetCommandParameters((byte)currentCommand, parameters);
                            }

                            // Values are matched by Key. A selected key that is not in the
                            // command's parameter set is ignored, and if none match, nothing is
                            // written for this command.
                            foreach (var changedParameter in commandGroup)
                            {
                                var existingParameter =
                                    parameters.FirstOrDefault(x => x.Key == changedParameter.Key);
                                if (existingParameter != null)
                                {
                                    existingParameter.Value = changedParameter.Value;
                                    needToUpdate = true;
                                }
                            }

                            if (needToUpdate)
                            {
                                if (currentCommand == EcuCommand.Gasman3Bytes)
                                {
                                    parameters.Sort(
                                        (x, y) => x.Id.CompareTo(y.Id));
                                    // Block i is sent with sub-index i + 1 and carries the sorted
                                    // positions 16·i to 16·i+15. For example, i = 2 sends
                                    // positions 32 to 47 as block 3. A shorter list gives short or
                                    // empty blocks.
                                    for (int i = 0; i < 16; i++)
                                    {
                                        var range = parameters.Skip(16 * i).Take(16);
                                        _controlService.SetParameters((byte)EcuCommand.Gasman3Bytes, range.ToList(), (byte)(i + 1));
                                    }

                                }
                                else if (currentCommand == EcuCommand.WriteManagementStateParameters)
                                {
                                    // For this command, only correction_control is sent, through
                                    // SetCorrectionControl. Other changed values of the command
                                    // reach the profile at the update below but are not written to
                                    // the controller here.
                                    if (parameters.Any(x => x.Key == "correction_control"))
                                    {
                                        var correction_control = parameters.FirstOrDefault(x => x.Key == "correction_control");
                                        if (correction_control != null)
                                        {
                                            this._controlService.SetCorrectionControl((CorrectionControl)correction_control.Value);
                                        }
                                    }                                    
                                }
                                else if (currentCommand == EcuCommand.WriteCurveTo2KPaSensors)
                                {
                                    // This write relies on the sort by Id made before reading,
                                    // because nothing has reordered the list since then.
                                    for (int i = 0; i < 16; i++)
                                    {
                                        var range = parameters.Skip(16 * i).Take(16);
                                        _controlService.SetParameters((byte)EcuCommand.WriteCurveTo2KPaSensors, range.ToList(), (byte)(i + 1));
                                    }
                                }
                                else
                                {
                                    _controlService.SetParameters((byte)currentCommand, parameters);
                                }

                                // The profile receives the full parameter set, including the
                                // values just read from the controller, and not only the selected
                                // ones.
                                DriverProfileService.UpdateProfileParameters(parameters);
                            }
                        }
                    }

                    // The list is cleared and Close is raised only after every command group has
                    // been handled. An exception part way logs the error, keeps the rows and
                    // leaves the dialog open. Groups already written stay written.
                    this.ViewModelCollection.Clear();
                    this.OnClose();
                }
            }
            catch (FluentValidation.ValidationException)
            {
            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);
            }
            finally
            {
                // The refresh runs on the UI thread through the dispatcher, and this method waits
                // for it to finish. It runs whether the write succeeded, failed or was skipped.
                Task.Factory.StartNew(() => {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // The InstallationView in the main region is found by type. Its
                            // selected tab content is expected to be a StepView whose DataContext
                            // is a StepViewModel, and any other shape ends in the empty catch.
                            InstallationView installationView = ServiceLocator.Current.GetInstance<IRegionManager>().Regions[RegionNames.MainRegion].Views.FirstOrDefault(x => x is InstallationView) as InstallationView;
                            if (installationView != null)
                            {
                                (((installationView.TabControl.SelectedContent as StepView).DataContext) as StepViewModel).Update();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }));
                }).Wait();
                // The shared static flag is set after every write attempt, including attempts that
                // wrote nothing.
                DiagnosticBaseViewModel.InjectorsIsDirty = true;
                this.IsBusy = false;
            }
        }

        #endregion

        #region SelectAll Command

        /// <summary>
        /// Always enabled, even while busy or when the list is empty.
        /// </summary>
        private bool SelectAllParametersCommandCanExecute(object obj)
        {
            return true;
        }

        private void SelectAllParametersCommandExecute(object obj)
        {
            // The command parameter is matched by its text: "NewRadioButton" selects every
            // top-level row and "OldRadioButton" deselects every top-level row. A null or any
            // other value does nothing. Children change only through each row's own handling of
            // its selection.
            if (obj != null && obj.ToString() == "NewRadioButton")
            {
                this.ViewModelCollection.ForEach(x => x.IsSelected = true);
            }

            if (obj != null && obj.ToString() == "OldRadioButton")
            {
                this.ViewModelCollection.ForEach(x => x.IsDeSelected = true);
            }
        }

        #endregion

        #endregion
    }
}
