/*
 * Carries one snapshot of an automatic calibration run, as built by AutoCalibrationService for
 * progress reports and the completion event, where a stopped run has CurrentStep 0.
 */
namespace Aura.Comm.Models.Calibration
{
    using System;

    public class AutoCalibrationProgressEventArgs : EventArgs
    {
        public uint ProcessId { get; set; }

        public byte StepCount { get; set; }

        public byte CurrentStep { get; set; }

        public string StatusText { get; set; }

        public string[] ParameterError { get; set; }

        public bool IsFinished { get; set; }

        public bool IsStopped { get; set; }

        public string TemporaryText { get; set; }

        public int TemporaryTextTime { get; set; }
    }
}
