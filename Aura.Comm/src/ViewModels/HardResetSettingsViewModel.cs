/*
 * Takes a snapshot of the serial port names present when it is built and preselects one. It picks
 * the first name, or, when the control service has a connection, the name equal to that
 * connection's port.
 */
using System;
using System.IO.Ports;
using System.Linq;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Core.Services;

namespace Aura.Comm.ViewModels
{
    public class HardResetSettingsViewModel : AuraViewModel
    {
        private string _serialPort;

        public HardResetSettingsViewModel(IEcuControlService ecuControlService)
        {
            SerialPorts = System.IO.Ports.SerialPort.GetPortNames();

            SerialPort = SerialPorts.FirstOrDefault();
            if (ecuControlService.Connection != null) {
                // If the connected port is not among the listed names, the selection becomes null
                // rather than the first name. With no ports at all it is null either way.
                SerialPort = SerialPorts.FirstOrDefault(x => x == ecuControlService.Connection.SerialPort);
            }
        }

        public String[] SerialPorts { get; set; }

        public String SerialPort {
            get {
                return _serialPort;
            }
            set {
                _serialPort = value;
                OnPropertyChanged(() => SerialPort);
            }
        }
    }
}
