/*
 * A disposable link to an ECU over a serial port. It opens and closes, reports its ConnectionState
 * and baud rate, exposes the device's identity and versions, and creates IEcuRequest objects whose
 * Connection is this link.
 */
namespace Aura.Core.Common.Interfaces
{
    using System;
    using System.Data;

    public interface IEcuConnection : IDisposable
    {
        IEcuRequest CreateRequest();
        void Open();
        void Close();
        string SerialPort { get; set; }
        ConnectionState State { get; }
        Version BootVersion { get; }
        Version FirmwareVersion { get; }
        Version HardwareVersion { get; }
        Microcontroller? MicroController { get; }
        Product? ProductId { get; }
        bool IsBootLoader { get; set; }
        void SetBaudRate(int baudRate);
        int BaudRate { get; }
        string UniqueNumber { get; }
        ushort FunctionVersion { get; }
    }
}
