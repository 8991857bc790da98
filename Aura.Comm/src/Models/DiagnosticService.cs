/*
 * Polls the ECU on two timers started by the constructor and reports through the Prism event
 * aggregator and two static delegates. The 300 ms tick, adjustable through Interval, reads status
 * and correction parameters and the working mode, raises signal quality to 5 when lower, derives
 * engine state from the "rpm" value and publishes DiagnosticEvent. A failing tick closes the
 * connection only once signal quality has reached 0. The 10 s tick reads error status and hands a
 * check-engine brush to SetEngineColor. Both ticks do nothing while the control service's
 * IsDisabledTimer is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Models;
using Aura.Core.Services;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Strings = Aura.Comm.Resources.Strings;
using EcuWorkingMode = Aura.Core.Services.WorkingMode;

namespace Aura.Comm.Models
{
    public class DiagnosticService : IDiagnosticService
    {
        /// <summary>
        /// Static, so shared by every instance; each must be assigned before the first tick, since
        /// invoking an unassigned one throws inside the tick's try block. Their return values are
        /// ignored.
        /// </summary>
        public static Func<string, string> SetCommunicationWorkingMode;
        public static Func<SolidColorBrush, bool> SetEngineColor;

        private readonly IEventAggregator _eventAggregator;
        private readonly DiagnosticTimer _diagnosticTimer;
        private readonly DiagnosticTimer _checkEngineTimer;

        /// <summary>
        /// A field initializer runs before the constructor body, so building this service needs a
        /// running WPF Application with an "AccentColorBrush4" resource.
        /// </summary>
        private SolidColorBrush _engineColor = (SolidColorBrush)Application.Current.Resources["AccentColorBrush4"];

        public DiagnosticService(ILogService logService, IEcuControlService ecuControlService, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Cast to the concrete EcuControlService; any other IEcuControlService implementation
            // throws InvalidCastException here.
            EcuControlService = (EcuControlService)ecuControlService;
            LogService = logService;

            DiagnosticParameters = Enumerable.Empty<IEcuParameter>().ToList();
            EcuParameterService = ServiceLocator.Current.GetInstance<IEcuParameterService>();

            // Each parameter list is fetched once, by command, and reused on every tick.
            DiagnosticParameters = EcuParameterService.GetCommandParameters(EcuCommand.GetStatusData).ToList();
            ErrorStatusParameters = EcuParameterService.GetCommandParameters(EcuCommand.GetErrorsStatus).ToList();
            CorrectionParameters = EcuParameterService.GetCommandParameters(EcuCommand.GetCorrection).ToList();

            // Polling starts as soon as the service is constructed.
            _diagnosticTimer = new DiagnosticTimer {Interval = 300};
            _diagnosticTimer.Elapsed += DiagnosticElapsed;
            _diagnosticTimer.Start();

            _checkEngineTimer = new DiagnosticTimer { Interval = 10000 };
            _checkEngineTimer.Elapsed += CheckEngineTimerElapsed;
            _checkEngineTimer.Start();
        }

        private IEcuParameterService EcuParameterService { get; }

        private ILogService LogService { get; }
        private EcuControlService EcuControlService { get; }
        public IList<IEcuParameter> DiagnosticParameters { get; }
        public IList<IEcuParameter> ErrorStatusParameters { get; }
        public IList<IEcuParameter> CorrectionParameters { get; }

        public SolidColorBrush EngineColor
        {
            get { return _engineColor; }
            set { _engineColor = value; }
        }

        public double Interval
        {
            get { return _diagnosticTimer.Interval; }
            set { _diagnosticTimer.Interval = value; }
        }

        public string WorkingMode
        {
            get
            {
                // Null until a tick has read a working mode, and reset to null whenever a tick
                // finds the device cannot be queried.
                if (WorkingModeInfo == null)
                {
                    return null;
                }
                return GetModeTitle();
            }
        }

        public WorkingModeInfo WorkingModeInfo { get; private set; }

        /// <summary>
        /// Restores the constructor's 300 ms poll interval.
        /// </summary>
        public void ResetInterval()
        {
            Interval = 300;
        }

        private void FireOnDiagnosticElapsed(bool success)
        {
            _eventAggregator.GetEvent<DiagnosticEvent>().Publish(success);
        }

        private void DiagnosticElapsed(object sender, EventArgs eventArgs)
        {
            try
            {
                if (EcuControlService.IsDisabledTimer)
                {
                    return;
                }

                if (EcuControlService.CanQuery)
                {
                    if (DiagnosticParameters != null && DiagnosticParameters.Any())
                    {
                        EcuControlService.GetParameters((byte)EcuCommand.GetStatusData, DiagnosticParameters, new byte[0]);
                    }
                    if (CorrectionParameters != null && CorrectionParameters.Any())
                    {
                        EcuControlService.GetParameters((byte)EcuCommand.GetCorrection, CorrectionParameters, new byte[0]);
                    }

                    var data = EcuControlService.GetWorkingMode();
                    if (data != null)
                    {
                        WorkingModeInfo = data;
                        SetCommunicationWorkingMode(WorkingMode);
                    }

                    // A successful query lifts signal quality back to 5 and publishes the change.
                    if (EcuControlService.SignalQuality < 5)
                    {
                        EcuControlService.SignalQuality = 5;
                        OnConnectionStateChanged();
                    }

                    // True only when an "rpm" parameter exists and its value is above zero; a null
                    // EngineState, as on the first tick, always leads to a publish.
                    var state = DiagnosticParameters?.FirstOrDefault(x => x.Key == "rpm") != null &&
                                DiagnosticParameters.FirstOrDefault(x => x.Key == "rpm").Value > 0;
                    if (EcuControlService.EngineState == null || state != EcuControlService.EngineState)
                    {
                        EcuControlService.EngineState = state;
                        OnConnectionStateChanged();
                    }

                    FireOnDiagnosticElapsed(true);
                }
                else
                {
                    WorkingModeInfo = null;
                    FireOnDiagnosticElapsed(false);
                }
            }
            catch (Exception)
            {
                // Every exception from the tick lands here; the connection is closed and its loss
                // announced only when signal quality is 0 and the connection is open, otherwise
                // the failure is dropped. Errors while disconnecting are logged.
                try
                {
                    if (EcuControlService.SignalQuality == 0 &&
                        EcuControlService.Connection.State == System.Data.ConnectionState.Open)
                    {
                        EcuControlService.Connection.Close();
                        EcuControlService.IsConnectionLost = true;
                        OnDisconnected();
                        OnConnectionStateChanged();
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            }
        }

        private void CheckEngineTimerElapsed(object sender, EventArgs eventArgs)
        {
            try
            {
                if (EcuControlService.IsDisabledTimer)
                {
                    return;
                }

                if (EcuControlService.CanQuery)
                {
                    if (ErrorStatusParameters != null && ErrorStatusParameters.Any())
                    {
                        // Error status is requested with a one-byte zero payload, unlike the empty
                        // payloads of the status queries.
                        EcuControlService.GetParameters((byte)EcuCommand.GetErrorsStatus, ErrorStatusParameters, new byte[1]);
                    }

                    // The brush is pushed even when no error parameters exist; exceptions from
                    // this tick are swallowed without logging.
                    SetEngineColor(EcuControlService.GetCheckEngineColor(ErrorStatusParameters));
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnDisconnected()
        {
            _eventAggregator.GetEvent<EcuDisconnecedEvent>().Publish(null);
        }

        /// <summary>
        /// With function version 5 or later, a Petrol/Automatic mismatch between current and set
        /// mode gives a switching title, e.g. current Petrol and set Automatic yields
        /// SwitchingToAutomaticMode; otherwise the set mode is named. Older versions name the
        /// current mode, and any other mode gives null.
        /// </summary>
        private string GetModeTitle()
        {
            if (WorkingModeInfo != null && EcuControlService.GetFunctionVersion() >= 5)
            {
                if (WorkingModeInfo.CurrentWorkingMode == EcuWorkingMode.Petrol &&
                    WorkingModeInfo.SetWorkingMode == EcuWorkingMode.Automatic)
                {
                    return Strings.SwitchingToAutomaticMode;
                }
                if (WorkingModeInfo.CurrentWorkingMode == EcuWorkingMode.Automatic &&
                    WorkingModeInfo.SetWorkingMode == EcuWorkingMode.Petrol)
                {
                    return Strings.SwitchingToPetrolMode;
                }

                if (WorkingModeInfo.SetWorkingMode == EcuWorkingMode.Petrol)
                {
                    return Strings.Petrol;
                }
                if (WorkingModeInfo.SetWorkingMode == EcuWorkingMode.Automatic)
                {
                    return Strings.Automatic;
                }
                if (WorkingModeInfo.SetWorkingMode == EcuWorkingMode.Gas)
                {
                    return Strings.Gas;
                }
            }
            else
            {
                if (WorkingModeInfo.CurrentWorkingMode == EcuWorkingMode.Petrol)
                {
                    return Strings.Petrol;
                }
                if (WorkingModeInfo.CurrentWorkingMode == EcuWorkingMode.Automatic)
                {
                    return Strings.Automatic;
                }
                if (WorkingModeInfo.CurrentWorkingMode == EcuWorkingMode.Gas)
                {
                    return Strings.Gas;
                }
            }
            return null;
        }

        /// <summary>
        /// Publishes a snapshot of connection, engine state, signal quality and working-mode title;
        /// called on each signal-quality or engine-state change and on disconnect.
        /// </summary>
        internal void OnConnectionStateChanged()
        {
            var arg = new EcuConnectionStateArgs
            {
                Connection = EcuControlService.Connection,
                EngineState = EcuControlService.EngineState,
                SignalQuality = EcuControlService.SignalQuality,
                WorkingMode = WorkingMode
            };
            _eventAggregator.GetEvent<EcuConnectionStateEvent>().Publish(arg);
        }
    }
}
