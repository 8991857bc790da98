/*
 * Drives the calibration-selection step by keeping one ECU parameter, which holds the
 * correction-control mode, in step with the connected ECU, the driver profile and the static
 * CalibrationSelectionView switches. OnInitialize does a full pass once: it reads the mode from
 * the ECU, probes the fast-map pages to decide the map-button highlight, and switches the view.
 * Later calls only reconcile changes and refresh the curve or the map table. Connecting or
 * disconnecting clears the initialized flag, so the next pass is full again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Installation.Models;
using Aura.Installation.Views.Steps;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// ViewModel class for CalibrationSelectionView.xaml
    /// </summary>
    public class CalibrationSelectionViewModel : StepViewModel
    {
        #region Fields

        /// <summary>
        /// Last mode applied to the view; only SetCalibrationView writes it, from the parameter
        /// value.
        /// </summary>
        private CorrectionControl? _correctionControl;
        /// <summary>
        /// Fetched once in the constructor and reused, so the command, the ECU reads and the view
        /// switches all share this parameter object.
        /// </summary>
        private readonly IEcuParameter _correctionControlParameter;
        /// <summary>
        /// While false, the next OnInitialize performs the full first-time pass; connecting and
        /// disconnecting reset it.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Static hook called on a repeat visit when the view shows the map, in place of the curve
        /// update.
        /// </summary>
        public static Action RefreshMapTable;

        /// <summary>
        /// Static result of ColorMapButton: set true once any fast-map parameter reads non-zero.
        /// </summary>
        public static bool IsHighlightedMapButton;
        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor for <see cref="CalibrationSelectionViewModel"/> class.
        /// </summary>
        public CalibrationSelectionViewModel()
        {
            SaveCorrectionControlCommand = new AsyncCommand(
                SaveCorrectionControlCommandExecute,
                SaveCorrectionControlCommandCanExecute);
            _correctionControlParameter = EcuParameterService.Parameter("correction_control");
        }

        #endregion

        #region Methods

        /// <summary>
        /// <see cref="ICommand"/> is executable.
        /// </summary>
        /// <param name="arg">Parameters</param>
        /// <returns>True if command can be executed, otherwise return false.</returns>
        private bool SaveCorrectionControlCommandCanExecute(object arg)
        {
            // Enables the command only for a CorrectionControl argument, the type the execute
            // method casts to.
            return arg is CorrectionControl;
        }

        /// <summary>
        /// Execute save correction control command.
        /// </summary>
        /// <param name="obj"></param>
        private void SaveCorrectionControlCommandExecute(object obj)
        {
            try
            {
                var correctionControl = (CorrectionControl)obj;
                // The parameter is updated before the ECU write, so the profile update below
                // stores the new mode even when the ECU cannot be queried.
                _correctionControlParameter.Value = (long)correctionControl;
                if (EcuControlService.CanQuery)
                    EcuControlService.SetCorrectionControl(correctionControl);

                DriverProfileService.UpdateProfileParameters(new List<IEcuParameter> { _correctionControlParameter });
            }
            catch (Exception ex)
            {
                // A failure in the cast, the ECU write or the profile update is logged and
                // swallowed; steps that already ran stay applied.
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// <see cref="ICommand"/> for setting correction control.
        /// </summary>
        public ICommand SaveCorrectionControlCommand { get; private set; }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
        }

        /// <summary>
        /// Initialize step.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {

                // Repeat visit: reconcile with the ECU and refresh the display, then return
                // without the first-pass work.
                if (_isInitialized)
                {
                    if (EcuControlService.CanQuery)
                    {
                        var correctionControl = EcuControlService.GetCorrectionControl();
                        // Acts only when the ECU reports a mode different from the cached value,
                        // e.g. the ECU returns Multipliers while the parameter still holds Line;
                        // the parameter is then overwritten and the view switched with
                        // CanSetCorrectionControl set to true.
                        if (correctionControl.HasValue &&
                            (int)correctionControl.Value != _correctionControlParameter.Value)
                        {
                            _correctionControlParameter.Value = (long)(correctionControl.Value);
                            CalibrationSelectionView.CanSetCorrectionControl = true;
                            SetCalibrationView();
                        }
                    }

                    // Curve view: re-apply the mode with CanSetCorrectionControl held false only
                    // during the switch, then update the curve. Map view: call RefreshMapTable if
                    // anything is subscribed.
                    if (!CalibrationSelectionView.IsMapView)
                    {
                        CalibrationSelectionView.CanSetCorrectionControl = false;
                        SetCalibrationView();
                        CalibrationSelectionView.CanSetCorrectionControl = true;
                        if (CalibrationSelectionView.UpdateMapCurveCommand.CanExecute(null))
                            CalibrationSelectionView.UpdateMapCurveCommand.Execute(null);
                    }
                    else
                    {
                        if (RefreshMapTable != null)
                            RefreshMapTable();
                    }

                    return;
                }

                // First pass: take the ECU's mode when one is reported; otherwise the parameter
                // keeps the value it already had.
                if (EcuControlService.CanQuery)
                {
                    var correctionControl = EcuControlService.GetCorrectionControl();
                    if (correctionControl.HasValue)
                        _correctionControlParameter.Value = (long)(correctionControl.Value);
                }

                // The highlight state is computed only on this full pass, not on repeat visits.
                ColorMapButton();

                // CanSetCorrectionControl is false during the switch and restored to true
                // afterward, unlike the mismatch branch above, which switches with it true.
                CalibrationSelectionView.CanSetCorrectionControl = false;
                SetCalibrationView();
                CalibrationSelectionView.CanSetCorrectionControl = true;

                // Set last, so an exception earlier leaves the step uninitialized and the next
                // call retries the full pass.
                _isInitialized = true;
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Set the view.
        /// </summary>
        private void SetCalibrationView()
        {
            // The value is converted to the enum; the Dispatcher.Invoke below runs the switch
            // synchronously on the UI thread.
            _correctionControl = (CorrectionControl)_correctionControlParameter.Value;
            if (_correctionControl.HasValue)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Line kinds go to SwitchToLineCommand and multiplier kinds to
                    // SwitchToMultiplierCommand; the bool argument is true for the Factory
                    // variants and false otherwise. Any other value leaves the view unchanged.
                    switch (_correctionControl)
                    {
                        case CorrectionControl.Line:
                            if (CalibrationSelectionView.SwitchToLineCommand.CanExecute(false))
                                CalibrationSelectionView.SwitchToLineCommand.Execute(false);
                            break;
                        case CorrectionControl.LineFactory:
                            if (CalibrationSelectionView.SwitchToLineCommand.CanExecute(true))
                                CalibrationSelectionView.SwitchToLineCommand.Execute(true);
                            break;
                        case CorrectionControl.Multipliers:
                            if (CalibrationSelectionView.SwitchToMultiplierCommand.CanExecute(false))
                                CalibrationSelectionView.SwitchToMultiplierCommand.Execute(false);
                            break;
                        case CorrectionControl.MultipliersFactory:
                            if (CalibrationSelectionView.SwitchToMultiplierCommand.CanExecute(true))
                                CalibrationSelectionView.SwitchToMultiplierCommand.Execute(true);
                            break;
                    }
                }));
        }

        private void ColorMapButton()
        {
            try
            {
                // Sorting by Id lines each 16-item slice up with one page.
                var iecuParameters = EcuParameterService.GetCommandParameters(EcuCommand.ReadFastMap).OrderBy(x => x.Id).ToList();

                if (iecuParameters != null)
                {
                    // Reads up to 16 pages of 16 parameters; page i uses the slice starting at
                    // i*16 and the page byte i+1, e.g. i = 2 reads items 32–47 with byte 3.
                    for (int i = 0; i < 0x10; i++)
                    {
                        var resultList = iecuParameters.Skip(i * 0x10).Take(0x10).ToList();
                        GetParameters(0x1b, resultList, new byte[] { (byte)(i + 1) });
                        // The check covers the whole list, so a non-zero value from any page read
                        // so far sets the highlight and stops further reads.
                        if (iecuParameters.Any(x => x.Value != 0))
                        {
                            IsHighlightedMapButton = true;
                            break;
                        }
                        else IsHighlightedMapButton = false;     
                    }
                }
                else IsHighlightedMapButton = false;
            }
            catch (Exception)
            {
                // Any failure while reading turns the highlight off.
                IsHighlightedMapButton = false;
            }
        }

        /// <summary>
        /// Disconnected from the  ECU.
        /// </summary>
        protected override void OnDisconnected()
        {
            // Looked up again instead of using the field; it is saved to the profile only if the
            // service returns one.
            var correctionControlParameter = EcuParameterService.Parameter("correction_control");
            if (correctionControlParameter != null)
                DriverProfileService.UpdateProfileParameters(new List<IEcuParameter> { correctionControlParameter });
            // Forces the full first-time pass after disconnecting.
            _isInitialized = false;
            OnInitialize();
        }

        /// <summary>
        /// Connected with the  ECU.
        /// </summary>
        protected override void OnConnected()
        {
            // A new connection re-reads the mode and re-probes the fast map through the full pass.
            _isInitialized = false;
            OnInitialize();
        }

        /// <summary>
        /// Executes after each <see cref="StepViewModel.Diagnostic"/> timer event.
        /// </summary>
        protected override void OnDiagnosticElapsed()
        {
        }

        #endregion
    }
}
