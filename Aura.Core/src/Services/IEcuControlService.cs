/*
 * The main ECU control surface. It connects and disconnects over one IEcuConnection, reads and
 * writes parameter lists by command byte with an optional payload, and clears errors and points.
 * It also sets working and correction modes, service times and vehicle info, and returns device,
 * map and Pult versions. Most parameter methods return void and take the IList they work on.
 * GetDiagnosticErrorCodes and GetDiagnosticCodes take an error collection and return one.
 */
namespace Aura.Core.Services
{
    using System;
    using System.Windows.Media;

    using Aura.Core.Common;
    using Aura.Core.Extensions;
    using Aura.Core.Models;
    using Aura.Core.Common.Interfaces;

    using System.Collections.Generic;

    public interface IEcuControlService
    {
        IEcuConnection Connection { get; }

        bool CanDisconnect { get; }
        bool CanQuery { get; }
        bool CanConnect { get; }
        bool IsConnected { get; }
        bool IsConnectionLost { get; }
        bool IsDisabledTimer { get; }

        IEnumerable<IEcuParameter> GetCurrentSettings();

        /// <summary>
        /// Returns a nullable mode, so callers must handle null.
        /// </summary>
        CorrectionControl? GetCorrectionControl();
        void SetCorrectionControl(CorrectionControl correctionControl);

        void ClearFuelPoints();
        void ClearElementErrors();
        void ResetActions();
        void ClearErrorStatus(IList<IEcuParameter> parameters, MtObservableCollection<DiagnosticErrorParamter> errors);

        #region Section Unit Information

        VehicleInfo GetVehicleInfo();

        void SetVehicleInfo(string vehicleNumber, uint mileage, DateTime installDate);

        void ClearGasPoints();

        void Connect();

        void Disconnect();

        /// <summary>
        /// Takes a port name directly rather than using the connection's SerialPort, and reports
        /// success as a bool.
        /// </summary>
        bool HardReset(string serialPort);

        WorkingModeInfo GetWorkingMode();

        /// <summary>
        /// Returns object, so callers must know the runtime type to use the result.
        /// </summary>
        object DoValvesTest(params byte[] payload);

        SolidColorBrush GetCheckEngineColor(IList<IEcuParameter> errorStatusParameters);

        #endregion

        #region SetParameters

        void SetWorkingMode(WorkingMode mode);

        void SwitchInjectors(bool state, int? injector = null);

        void SetParameters(byte command, IEnumerable<IEcuParameter> parameters, params byte[] payload);

        void ResetByCommand(byte command, params byte[] payload);

        void SetAdaptationProgress(byte command, IList<IEcuParameter> parameters, params byte[] payload);

        void StopAdaptation();

        #endregion

        #region GetParameters

        void GetCommandParameters(byte command, IList<IEcuParameter> parameters, params byte[] payload);

        void GetParameters(byte command, IList<IEcuParameter> parameters, params byte[] payload);

        /// <summary>
        /// showFreezeFrameGrid is passed by ref, so the implementation can change the caller's
        /// variable in place to report whether the freeze-frame grid should be shown.
        /// </summary>
        void GetFrameParameters(byte command, IList<IEcuParameter> parameters, ref bool showFreezeFrameGrid, params byte[] payload);

        MtObservableCollection<DiagnosticErrorParamter> GetDiagnosticErrorCodes(byte command, IList<IEcuParameter> parameters, MtObservableCollection<DiagnosticErrorParamter> errors, params byte[] payload);

        MtObservableCollection<DiagnosticErrorParamter> GetDiagnosticCodes(byte command, IList<IEcuParameter> parameters, MtObservableCollection<DiagnosticErrorParamter> errors, params byte[] payload);

        #endregion

        #region Section Unit Service Function

        void ResetCurrentTime();

        void ResetEtalonTime(int seconds);

        void SetServiceTime(long serviceLeft, bool gasSupply);

        #endregion

        IDevice GetDeviceInfo();

        IDeviceVersion GetMapInfo();

        IDeviceVersion GetPultInfo();

        GasInjector GetInjectorModel();

        int GetFunctionVersion();
    }
}
