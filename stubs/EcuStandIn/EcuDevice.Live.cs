// Stand-in for the ECU: live values (0x03 status, 0x05 sensors, 0x18 corrections) that change over
// time, and the auto-calibration run (0xC0 start, 0xC1 stop, 0xC2 status, 0xC3 result block, 0xC4
// idle start).
using System;
using System.Linq;

namespace EcuStandIn
{
    internal sealed partial class EcuDevice
    {
        private const byte CalibrationStopped = 0xC1;
        private const byte StoppedByUser = 0x01;

        private bool _calibrationRunning;
        private DateTime _calibrationStart;
        private int[] _calibrationSteps = new int[0];
        private byte _calibrationReason = StoppedByUser;

        /// <summary>
        /// Puts the live value of each row into the block.
        /// </summary>
        private void RefreshLive(ParameterBlock block)
        {
            var seconds = (DateTime.Now - _start).TotalSeconds;
            foreach (var row in block.Rows)
            {
                block.Set(row, LiveValue(block.Command, row, seconds));
            }
        }

        /// <summary>
        /// A slow sine between the row's Minimum and Maximum, in raw units (times Divider); a 0x18
        /// correction without a range swings around its stored value. Rows of
        /// 0x03 with Id 9..16 are the fuel injectors 1..8 and Id 17..24 the gas injectors 1..8:
        /// fuel ones run in petrol mode, a gas one in a gas mode while it is switched on.
        /// </summary>
        private long LiveValue(byte command, ParameterRow row, double seconds)
        {
            var wave = Wave(row, seconds);
            if (command == 0x03 && row.Id >= 9 && row.Id <= 24)
            {
                var isGas = row.Id >= 17;
                var injector = isGas ? row.Id - 16 : row.Id - 8;
                var isOn = isGas
                    ? IsGasMode(_currentMode) && ((_valves >> (injector - 1)) & 1) == 1
                    : _currentMode == Petrol;
                return isOn ? InjectorTime(row, wave) : 0;
            }

            if (string.Equals(row.Key, "rpm", StringComparison.OrdinalIgnoreCase))
            {
                var rpm = _calibrationRunning ? 2500 : 800;
                return Raw(row, rpm + 60 * (wave - 0.5));
            }

            if (row.Maximum > row.Minimum)
            {
                return Raw(row, row.Minimum + (row.Maximum - row.Minimum) * wave);
            }

            // A correction without a range swings 5 either side of its stored value (signed).
            if (command == 0x18)
            {
                return row.Value + Raw(row, 10 * (wave - 0.5));
            }

            return row.Value;
        }

        private static double Wave(ParameterRow row, double seconds)
        {
            return 0.5 + 0.5 * Math.Sin(2 * Math.PI * seconds / (10 + row.Id % 7 * 4) + row.Id);
        }

        /// <summary>
        /// The time of a running injector (raw).
        /// </summary>
        private static long InjectorTime(ParameterRow row, double wave)
        {
            var timing = row.Maximum > row.Minimum
                ? Raw(row, row.Minimum + (row.Maximum - row.Minimum) * (0.3 + 0.4 * wave))
                : Raw(row, 2.5 + 2 * wave);
            // An odd raw value marks enrichment / extra injection in the program: keep it even.
            return Math.Max(2, timing & ~1L);
        }

        private static long Raw(ParameterRow row, double value)
        {
            return (long)Math.Round(row.Divider != 0 ? value * row.Divider : value);
        }

        /// <summary>
        /// [method, curve(, load step)] starts a run; the reply is the step count. The steps are the
        /// method's rows of table CalibrationStep (ten numbered steps without that table).
        /// </summary>
        private Frame StartCalibration(byte[] payload)
        {
            if (payload.Length != 2 && payload.Length != 3)
            {
                return Fault(UnknownDataLength);
            }

            var method = payload[0];
            var steps = _table.CalibrationSteps.Where(x => x.calibrationmethodid == method).Select(x => x.id).ToArray();
            _calibrationSteps = steps.Length > 0 ? steps : Enumerable.Range(1, 10).ToArray();
            _calibrationRunning = true;
            _calibrationStart = DateTime.Now;
            _log($"calibration started: method {method}, curve {payload[1]}, {_calibrationSteps.Length} steps");
            return Reply(0xC0, (byte)_calibrationSteps.Length);
        }

        /// <summary>
        /// While running: [step, process id u16, temporary text id u16], about one step per second;
        /// the text is the step's row of table CalibrationTempText (same id), else 0.
        /// At the end, or when not running: a reply of type 0xC1 with the stop reason (FE = done).
        /// </summary>
        private Frame CalibrationStatus(byte[] payload)
        {
            if (payload.Length != 0)
            {
                return Fault(UnknownDataLength);
            }

            if (_calibrationRunning)
            {
                var step = (int)(DateTime.Now - _calibrationStart).TotalSeconds;
                if (step < _calibrationSteps.Length)
                {
                    var process = _calibrationSteps[step];
                    var text = _table.CalibrationTextIds.Contains(process) ? process : 0;
                    return Reply(0xC2, (byte)step, (byte)(process >> 8), (byte)process, (byte)(text >> 8), (byte)text);
                }

                FinishCalibration();
            }

            return Reply(CalibrationStopped, _calibrationReason);
        }

        /// <summary>
        /// [] stops a run; the reply carries the stop reason.
        /// </summary>
        private Frame StopCalibration(byte[] payload)
        {
            if (payload.Length != 0)
            {
                return Fault(UnknownDataLength);
            }

            if (_calibrationRunning)
            {
                _calibrationRunning = false;
                _calibrationReason = StoppedByUser;
                _log("calibration stopped");
            }

            return Reply(CalibrationStopped, _calibrationReason);
        }

        /// <summary>
        /// The result blocks (rows of 0xC3 and 0xC4) take the live values of the 0x03 rows with the
        /// same keys; fuelavg / gasavg (0xC3) the mean time of the fuel / gas injectors (Id 9..16 /
        /// 17..24) as they run, the run having measured on petrol and on gas.
        /// </summary>
        private void FinishCalibration()
        {
            _calibrationRunning = false;
            _calibrationReason = Done;
            var live = _table.Block(0x03);
            if (live != null)
            {
                RefreshLive(live);
                SetInjectorAverage(live, "fuelavg", 9);
                SetInjectorAverage(live, "gasavg", 17);
            }

            foreach (var result in new[] { _table.Block(0xC3), _table.Block(0xC4) }.Where(x => x != null && live != null))
            {
                foreach (var row in result.Rows)
                {
                    var source = live.Find(row.Key);
                    if (source != null)
                    {
                        result.Set(row, live.Get(source));
                    }
                }
            }

            _log("calibration finished");
        }

        /// <summary>
        /// The 0xC3 row of the key takes the mean time of the eight injectors from Id firstId on.
        /// </summary>
        private void SetInjectorAverage(ParameterBlock live, string key, int firstId)
        {
            var result = _table.Block(0xC3);
            var injectors = live.Rows.Where(x => x.Id >= firstId && x.Id < firstId + 8).ToList();
            var seconds = (DateTime.Now - _start).TotalSeconds;
            result.Set(result.Find(key), (long)injectors.Average(x => InjectorTime(x, Wave(x, seconds))));
        }
    }
}
