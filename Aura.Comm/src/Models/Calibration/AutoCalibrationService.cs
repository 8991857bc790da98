/*
 * Drives an automatic calibration on the device through request and reply exchanges over the ECU
 * connection. It reports the run in two ways: progress snapshots through the inherited Progress<T>
 * reporting, and a CalibrationCompleted event when a run stops or ends. StartCalibration sends
 * command 0xc0 and stores the step count from the reply. GetCalibrationStatus is then polled with
 * command 0xc2, and each reply becomes a snapshot whose ids are looked up in the
 * CalibrationTypesService tables. A reply with command 0xc1 to either call means the run has
 * ended, and StopCalibration sends 0xc1 itself. IsCalibrationStarted, IsStopping and StepCount are
 * state shared by these calls.
 */
namespace Aura.Comm.Models.Calibration
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Aura.Comm.Models.ECU;
    using Aura.Comm.Resources;
    using Aura.Core.Common;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Models;
    using Aura.Core.Services;

    using CommonServiceLocator;

    public class AutoCalibrationService : Progress<AutoCalibrationProgressEventArgs>
    {
        /// <summary>
        /// Raised through OnComplete with the final snapshot when a start, status or stop reply
        /// ends the run; it is invoked on the calling thread, while progress reports go through the
        /// context that Progress&lt;T&gt; captured.
        /// </summary>
        public event EventHandler<AutoCalibrationProgressEventArgs> CalibrationCompleted;
        /// <summary>
        /// Both services come from the global service locator, so the locator must be configured
        /// before the first instance is created; base() captures the current synchronization
        /// context for progress reports.
        /// </summary>
        public AutoCalibrationService()
            : base()
        {
            this.ControlService = ServiceLocator.Current.GetInstance<IEcuControlService>();
            this.NotificationService = ServiceLocator.Current.GetInstance<INotificationService>();
        }
        /// <summary>
        /// Number of steps from the last successful start reply, 0 on a new instance; it is copied
        /// into every snapshot.
        /// </summary>
        public byte StepCount { get; private set; }

        /// <summary>
        /// Set true when a start or status reply shows a run in progress, and false when a stop
        /// reply arrives.
        /// </summary>
        public bool IsCalibrationStarted { get; set; }

        /// <summary>
        /// Served from the static tables that CalibrationTypesService loads once; the sequence is
        /// empty if that load failed.
        /// </summary>
        public IEnumerable<CalibrationMethod> CalibrationMethods
        {
            get
            {
                return CalibrationTypesService.CalibrationMethods;
            }
        }

        /// <summary>
        /// Keeps StopCalibration from sending a second stop; it is set after a stop reply and
        /// cleared when StartCalibration begins a new run.
        /// </summary>
        public bool IsStopping { get; set; }

        private IEcuControlService ControlService { get; }

        private INotificationService NotificationService { get; }

        /// <summary>
        /// Polls the device with command 0xc2. A 0xc1 reply means the run has ended: it resolves
        /// the reason byte, sends a stop unless the reason is 0xfe, raises CalibrationCompleted and
        /// returns a stopped snapshot. Any other reply must carry five bytes, which become the
        /// current step, the process id and an optional temporary text. A null reply, an error
        /// reply or a wrong length throws.
        /// </summary>
        public AutoCalibrationProgressEventArgs GetCalibrationStatus(bool isOnConnection = false)
        {
            AutoCalibrationProgressEventArgs calibrationStatus = new AutoCalibrationProgressEventArgs();
            EcuRequest request = (EcuRequest)this.ControlService.Connection.CreateRequest();
            request.Command = 0xc2;
            IEcuResponse response = request.SendRequest();
            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableGetCalibrationStatus + " " + response.Error);
                }

                if (response.Command == 0xc1)
                {
                    // With isOnConnection set, a stopped device yields null, leaving state
                    // untouched and raising no event.
                    if (isOnConnection)
                    {
                        return null;
                    }
                    this.IsCalibrationStarted = false;
                    string statusText = null;
                    // Only a one-byte payload carries a reason; with any other length, StatusText
                    // stays null and no stop is sent.
                    if (response.Data.Count == 1)
                    {
                        byte textId = response.Data[0];

                        if (textId == 0x13)
                        {
                            // Reason 0x13 is not looked up in the table; the device is asked for
                            // details instead, so StatusText stays null and IsFinished stays
                            // false.
                            NotifyAbout19StopReason();
                        }
                        else
                        {
                            // Reason 0xfe is the only id that sets IsFinished, and with it the
                            // stop below is skipped.
                            calibrationStatus.IsFinished = textId == 0xfe;
                            var reason = CalibrationTypesService.CalibrationStopReasons.FirstOrDefault(x => x.id == textId);
                            if (reason != null)
                            {
                                statusText = reason.title;
                                if (reason.parameterkey != null)
                                {
                                    // parameterkey holds semicolon-separated keys; for example,
                                    // "a;;b" yields ["a", "b"] because empty entries are dropped.
                                    calibrationStatus.ParameterError = reason.parameterkey.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                                }
                            }
                        }

                        if (!calibrationStatus.IsFinished)
                        {
                            // A stop is sent for every unfinished end, and failures are swallowed
                            // so the stopped snapshot is still returned; if the stop is answered,
                            // StopCalibration raises CalibrationCompleted as well, before the call
                            // below.
                            try
                            {
                                this.StopCalibration();
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }

                    calibrationStatus.StepCount = this.StepCount;
                    calibrationStatus.CurrentStep = 0; // unsuccessful end of calibration
                    calibrationStatus.StatusText = statusText;
                    calibrationStatus.IsStopped = true;
                    this.OnComplete(calibrationStatus);
                    return calibrationStatus;
                }

                // A running status must carry exactly five bytes: the step index, the process id
                // as high then low byte, and the temporary text id as high then low byte.
                if (response.Data.Count != 5)
                {
                    throw new Exception(Strings.UnableGetCalibrationStatus);
                }

                this.IsCalibrationStarted = true;
                calibrationStatus.StepCount = this.StepCount;
                // Data[0] is shifted by one, so a reply step of 2 becomes CurrentStep 3.
                calibrationStatus.CurrentStep = (byte)(response.Data[0] + 1);
                // The bytes are passed low byte first, so BitConverter on a little-endian machine
                // reads Data[1] as the high byte: Data[1]=0x01 and Data[2]=0x2C give ProcessId
                // 300.
                calibrationStatus.ProcessId = System.BitConverter.ToUInt16(
                        new[]
                            {
                                response.Data[2],
                                response.Data[1]
                            },
                        0);
                CalibrationStep process = CalibrationTypesService.CalibrationSteps.FirstOrDefault(x => x.id == calibrationStatus.ProcessId);
                // An id missing from the step table falls back to a generic unknown-step text.
                calibrationStatus.StatusText = process != null ? process.title : Strings.CalibrationStepUnknown;
                ushort tempId = System.BitConverter.ToUInt16(
                        new[]
                            {
                                response.Data[4],
                                response.Data[3]
                            },
                        0);
                // A temporary text id of 0 means no text; an unknown id shows a generic text with
                // time 1000, and a known id uses the table's title and timing.
                if (tempId > 0)
                {
                    CalibrationTempText temp = CalibrationTypesService.CalibrationTempTexts.FirstOrDefault(x => x.id == tempId);
                    if (temp == null)
                    {
                        calibrationStatus.TemporaryText = Strings.CalibrationTempTextUnknown;
                        calibrationStatus.TemporaryTextTime = 1000;
                    }
                    else
                    {
                        calibrationStatus.TemporaryText = temp?.title;
                        calibrationStatus.TemporaryTextTime = temp?.timing ?? 0;
                    }
                }

                return calibrationStatus;
            }

            // Reached only when SendRequest returned null.
            throw new Exception(Strings.UnableGetCalibrationStatus);
        }

        /// <summary>
        /// Fetches the parameter definitions for the AutoCalibrationResult command and passes them,
        /// with that command byte, to ControlService.GetParameters, then returns the same list; any
        /// failure is rethrown as one exception that keeps the original as its inner exception.
        /// </summary>
        public IEnumerable<IEcuParameter> GetCalibrationResult()
        {
            IList<IEcuParameter> parameters = null;
            try
            {
                parameters = ServiceLocator.Current.GetInstance<IEcuParameterService>().GetCommandParameters(EcuCommand.AutoCalibrationResult).ToList();
                this.ControlService.GetParameters((byte)EcuCommand.AutoCalibrationResult, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(Strings.UnableGetCalibrationResult, ex);
            }

            return parameters;
        }

        /// <summary>
        /// Sends command 0xc1 and raises CalibrationCompleted with a stopped snapshot whose
        /// StatusText comes from the reply's first byte. It does nothing while IsStopping is set or
        /// when there is no open connection, and it throws on an error reply or a null reply.
        /// </summary>
        public void StopCalibration()
        {
            if (this.IsStopping)
            {
                return;
            }

            if (this.ControlService.Connection == null || this.ControlService.Connection.State != ConnectionState.Open)
            {
                return;
            }

            EcuRequest request = (EcuRequest)this.ControlService.Connection.CreateRequest();
            request.Command = 0xc1;
            IEcuResponse response = request.SendRequest();

            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableStopCalibration + " " + response.Error);
                }

                // Set only after a reply without error, so a failed stop can be retried.
                this.IsStopping = true;
                this.IsCalibrationStarted = false;
                AutoCalibrationProgressEventArgs e = new AutoCalibrationProgressEventArgs { StepCount = this.StepCount, CurrentStep = 0 };
                // The first payload byte is read as a stop reason id; an unknown id leaves
                // StatusText null.
                byte textId = response.Data[0];
                var reason = CalibrationTypesService.CalibrationStopReasons.FirstOrDefault(x => x.id == textId);
                if (reason != null)
                {
                    e.StatusText = reason.title;
                }

                e.IsStopped = true;
                this.OnComplete(e);
                return;
            }

            throw new Exception(Strings.UnableStopCalibration);
        }

        private void OnComplete(AutoCalibrationProgressEventArgs calibrationStatus)
        {
            CalibrationCompleted?.Invoke(this, calibrationStatus);
        }

        /// <summary>
        /// StopCalibration returns quietly when there is no open connection, but starting a run
        /// requires one and throws DeviceNotFound.
        /// </summary>
        private void ValidateWorkingState()
        {
            if (this.ControlService.Connection == null || this.ControlService.Connection.State != ConnectionState.Open)
            {
                throw new Exception(Strings.DeviceNotFound);
            }
        }

        /// <summary>
        /// Sends command 0xc0 with the method id and curve, adding Item2 of engineLoadStep as a
        /// third byte when it is given; method.id is cast to byte, so ids above 255 wrap. A 0xc1
        /// reply is handled like a stopped status, with unknown reason ids mapped to a translated
        /// text. Otherwise Data[0] becomes StepCount. A null reply or an error reply throws.
        /// </summary>
        public void StartCalibration(CalibrationMethod method, byte calibrationCurve, Tuple<bool, byte> engineLoadStep = null)
        {
            AutoCalibrationProgressEventArgs stoppedArgs = new AutoCalibrationProgressEventArgs();
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            // Cleared first so that a stop from an earlier run no longer blocks StopCalibration.
            this.IsStopping = false;

            this.ValidateWorkingState();
            // Reports a placeholder snapshot of step 1 of 100 before the request is sent; the real
            // count is reported once the reply arrives.
            this.OnReport(new AutoCalibrationProgressEventArgs { StepCount = 100, CurrentStep = 1, StatusText = null });
            EcuRequest request = (EcuRequest)this.ControlService.Connection.CreateRequest();
            request.Command = 0xc0;
            IEcuResponse response = null;
            if (engineLoadStep == null)
            {
                response = request.SendRequest((byte)method.id, calibrationCurve);
            }
            else
            {
                response = request.SendRequest((byte)method.id, calibrationCurve, engineLoadStep.Item2);
            }

            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableStartCalibration + " " + response.Error);
                }

                if (response.Command == 0xc1)
                {
                    this.IsCalibrationStarted = false;
                    string statusText = null;
                    if (response.Data.Count == 1)
                    {
                        byte textId = response.Data[0];

                        if (textId == 0x13)
                        {
                            NotifyAbout19StopReason();
                        }
                        else
                        {
                            stoppedArgs.IsFinished = textId == 0xfe;
                            var reason = CalibrationTypesService.CalibrationStopReasons.FirstOrDefault(x => x.id == textId);
                            if (reason != null)
                            {
                                statusText = reason.title;
                                if (reason.parameterkey != null)
                                {
                                    stoppedArgs.ParameterError = reason.parameterkey.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                                }
                            }
                            else
                            {
                                statusText = TranslationResource.GetValue("stop.reasonunknown");
                            }
                        }
                    }

                    stoppedArgs.StepCount = this.StepCount;
                    stoppedArgs.CurrentStep = 0; // unsuccessful end of calibration
                    stoppedArgs.StatusText = statusText;
                    stoppedArgs.IsStopped = true;
                    this.OnComplete(stoppedArgs);
                    return;
                }

                this.IsCalibrationStarted = true;
                // The step count is stored as sent but reported one higher, so 7 is stored and 8
                // is reported; the byte cast wraps 255 to 0.
                this.StepCount = response.Data[0];
                this.OnReport(new AutoCalibrationProgressEventArgs { StepCount = (byte)(this.StepCount + 1) });
                return;
            }

            throw new Exception(Strings.UnableStartCalibration);
        }

        /// <summary>
        /// Asks the device for details with command 0xf6 and no payload. Validate throws for an
        /// error reply or any set warning bit, and that message is shown through the notification
        /// service together with the CalibrationStopReason19 string. A null reply, or one with no
        /// bits set, shows nothing.
        /// </summary>
        private void NotifyAbout19StopReason()
        {
            try
            {
                IEcuRequest request = this.ControlService.Connection.CreateRequest();
                request.Command = 0xf6;
                IEcuResponse response = request.SendRequest(null);
                response?.Validate();
            }
            catch (Exception ex)
            {
                NotificationService.ShowMessage(ex.Message, Strings.CalibrationStopReason19);
            }
        }
    }
}
