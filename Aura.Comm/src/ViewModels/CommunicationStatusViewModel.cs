/*
 * Keeps the status bar's bound properties in step with the unit. Each EcuConnectionStateEvent
 * rewrites them on the UI thread, and a closed or missing connection blanks them. The diagnostic
 * service pushes the working mode and the check-engine brush through static delegates that the
 * constructor assigns, and the static ColorAdaptationIcon lets other code flip the adaptation
 * flag, which is mirrored into AppView. Because these hooks are static, the last instance built
 * receives every call. Each setter raises its change notification even when the value is
 * unchanged.
 */
using System;
using System.Windows.Media;
using Aura.Comm.Models;
using Aura.Core.Common;
using Aura.Core.Events;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

namespace Aura.Comm.ViewModels
{
    /// <summary>
    /// The status bar: signal quality, port, unit number, firmware, engine state, working mode,
    /// check-engine colour and whether an adaptation runs. It is fed by the connection state
    /// event and by the diagnostic service's hooks, which it assigns.
    /// </summary>
    public class CommunicationStatusViewModel : AuraViewModel
    {
        /// <summary>
        /// true = no adaptation running, false = an adaptation runs.
        /// </summary>
        public static Action<bool> ColorAdaptationIcon;

        private int _signalQuality;
        private string _serialPort;
        private string _uniqueNumber;
        private string _firmware;
        private bool? _engineState;
        private string _workingMode;
        /// <summary>
        /// White is the colour shown with no unit connected; ConnectionStateChanged restores it
        /// when the link is not open.
        /// </summary>
        private Brush _checkEngineColor = Brushes.White;
        private bool _isAdaptationRunning;

        public CommunicationStatusViewModel(IEventAggregator eventAggregator)
        {
            // Prism's third argument keeps a strong reference to this subscriber, so the view
            // model stays alive while subscribed; UIThread delivery lets the setters update
            // bindings directly.
            eventAggregator.GetEvent<EcuConnectionStateEvent>().Subscribe(ConnectionStateChanged, ThreadOption.UIThread, true);
            DiagnosticService.SetCommunicationWorkingMode = mode => WorkingMode = mode;
            // The brush is stored exactly as given, and the hook always returns true.
            DiagnosticService.SetEngineColor = brush =>
            {
                CheckEngineColor = brush;
                return true;
            };
            // The argument is inverted: true means idle, so ColorAdaptationIcon(true) sets
            // IsAdaptationRunning to false.
            ColorAdaptationIcon = isIdle => IsAdaptationRunning = !isIdle;
            // Created here, after its hooks are set, so its polls run from the start.
            ServiceLocator.Current.GetInstance<IDiagnosticService>();
        }

        public int SignalQuality
        {
            get { return _signalQuality; }
            set
            {
                _signalQuality = value;
                OnPropertyChanged(() => SignalQuality);
            }
        }

        public string SerialPort
        {
            get { return _serialPort; }
            set
            {
                _serialPort = value;
                OnPropertyChanged(() => SerialPort);
            }
        }

        public string UniqueNumber
        {
            get { return _uniqueNumber; }
            set
            {
                _uniqueNumber = value;
                OnPropertyChanged(() => UniqueNumber);
            }
        }

        public string Firmware
        {
            get { return _firmware; }
            set
            {
                _firmware = value;
                OnPropertyChanged(() => Firmware);
            }
        }

        /// <summary>
        /// null while unknown, true while the engine runs.
        /// </summary>
        public bool? EngineState
        {
            get { return _engineState; }
            set
            {
                _engineState = value;
                OnPropertyChanged(() => EngineState);
            }
        }

        public string WorkingMode
        {
            get { return _workingMode; }
            set
            {
                _workingMode = value;
                OnPropertyChanged(() => WorkingMode);
            }
        }

        public Brush CheckEngineColor
        {
            get { return _checkEngineColor; }
            set
            {
                _checkEngineColor = value;
                OnPropertyChanged(() => CheckEngineColor);
            }
        }

        public bool IsAdaptationRunning
        {
            get { return _isAdaptationRunning; }
            set
            {
                _isAdaptationRunning = value;
                // AppView.Instance.IsAdaptationStarted is kept equal to this property, including
                // the reset to false when the link drops.
                AppView.Instance.IsAdaptationStarted = value;
                OnPropertyChanged(() => IsAdaptationRunning);
            }
        }

        private void ConnectionStateChanged(EcuConnectionStateArgs args)
        {
            // A connection counts as open only when it is non-null and its State is
            // ConnectionState.Open; any other state blanks the unit's values below.
            var isOpen = args.Connection != null && args.Connection.State == System.Data.ConnectionState.Open;
            SignalQuality = isOpen ? args.SignalQuality : 0;
            // The port is shown whenever a connection object exists, even one that is not open.
            SerialPort = args.Connection?.SerialPort;
            UniqueNumber = isOpen ? args.Connection.UniqueNumber : null;
            // A connection with no FirmwareVersion shows null rather than throwing.
            Firmware = isOpen ? args.Connection.FirmwareVersion?.ToVersionString() : null;
            EngineState = isOpen ? args.EngineState : null;
            // When the link is open and the event carries a null mode, the previous mode is kept;
            // for example, a mode set earlier through the diagnostic hook survives later events
            // that carry no mode. Only a link that is not open clears it to null.
            if (args.WorkingMode != null || !isOpen)
            {
                WorkingMode = args.WorkingMode;
            }

            if (!isOpen)
            {
                // Only a link that is not open resets the colour and the adaptation flag; while
                // the link is open, both are left to the diagnostic hooks.
                CheckEngineColor = Brushes.White;
                IsAdaptationRunning = false;
            }
        }
    }
}
