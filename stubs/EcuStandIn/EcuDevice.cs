// Stand-in for the ECU: the device state and the answer to each command. Every reply is computed
// from the state and the request; the parameter blocks come from pdsvarst.db (ParameterTable).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EcuStandIn
{
    internal sealed partial class EcuDevice
    {
        // Fault codes: the RequestError values of Aura.Core (Common/Interfaces/Ecu.cs).
        private const byte BadCrc = 0x02;
        private const byte UnknownDataType = 0x03;
        private const byte UnknownPayload = 0x04;
        private const byte UnknownDataLength = 0x05;
        private const byte FlashWriteError = 0x0A;
        private const byte BadFlashCrc = 0x0B;
        private const byte BadRowNr = 0x0C;

        private const byte Done = 0xFE;
        private const byte FaultType = 0xF0;
        private const byte WarningType = 0xF6;
        private const byte FunctionVersion = 5;

        // Working modes (Aura.Core WorkingMode).
        private const byte Petrol = 1;
        private const byte Automatic = 2;
        private const byte Gas = 3;

        private static readonly byte[] EchoCommands = { 0x19, 0x1A, 0x1B, 0x1F, 0x20, 0x21 };
        private static readonly byte[] LiveCommands = { 0x03, 0x05, 0x18 };

        // DiagnosticError names by code (Aura.Core Models/DiagnosticError.cs): the keys of the error rows.
        private static readonly string[] ErrorNames =
        {
            "fakeerror", "gasleakage", "eeprom", "mapconnection", "pultconnection", "lowreducerpressure",
            "lowreducertemp", "rpmover", "badconditions2gas", "gasoffpermanently", "lowvoltage",
            "highreducerpressure", "servicetimesoon", "lowgastemperature", "servicetime"
        };

        private readonly ParameterTable _table;
        private readonly Action<string> _log;
        private readonly DateTime _start = DateTime.Now;
        private readonly byte[] _uniqueId = { 0x53, 0x54, 0x59, 0x58, 0x00, 0x01, 0x23, 0x45 };
        private readonly byte[] _vehicleInfo = new byte[18];
        private readonly SortedDictionary<byte, byte> _activeErrors = new SortedDictionary<byte, byte>();
        private readonly Dictionary<byte, byte[]> _freezeFrames = new Dictionary<byte, byte[]>();

        private byte _currentMode;
        private byte _setMode;
        private DateTime _modeSwitchAt;
        private byte _valves;
        private ushort _warnings;
        private DateTime _lastSecond = DateTime.Now;
        private int? _pendingBaudRate;

        public EcuDevice(ParameterTable table, Action<string> log)
        {
            _table = table;
            _log = log;
            _flashVersion = new byte[] { 1, 5 };
            ResetToDefaults();
        }

        /// <summary>
        /// The answer to one request, or null for none.
        /// </summary>
        public Frame Handle(Frame request)
        {
            try
            {
                return Answer(request.DataType, request.Payload);
            }
            catch (Exception ex)
            {
                _log("cannot answer: " + ex.Message);
                return Fault(UnknownPayload);
            }
        }

        /// <summary>
        /// The baud rate to switch the port to after the last reply went out, once.
        /// </summary>
        public int? TakeBaudRate()
        {
            var baudRate = _pendingBaudRate;
            _pendingBaudRate = null;
            return baudRate;
        }

        /// <summary>
        /// Time-driven state: the mode follows the set mode, the tank time counts on gas, a running
        /// adaptation collects points, a running engine the line's points.
        /// </summary>
        public void Tick()
        {
            var now = DateTime.Now;
            if (_currentMode != _setMode && now >= _modeSwitchAt)
            {
                _currentMode = _setMode;
                _log($"working mode is now {_currentMode}");
            }

            if ((now - _lastSecond).TotalSeconds >= 1)
            {
                _lastSecond = now;
                if (IsGasMode(_currentMode) && !InLoader)
                {
                    AddTime("GasTankCurrentTime", 1);
                }

                AdvanceAdaptation();
                CollectLinePoint();
            }
        }

        private Frame Answer(byte command, byte[] payload)
        {
            if (InLoader && command != 0x02 && command != 0xB0)
            {
                return Fault(UnknownDataType);
            }

            switch (command)
            {
                case 0x00:
                    return payload.Length == 0 ? Reply(command, _uniqueId) : Fault(UnknownDataLength);
                case 0x01:
                    return Challenge(payload);
                case 0x02:
                    return payload.Length == 0 ? Reply(command, Info()) : Fault(UnknownDataLength);
                case 0x04:
                    return WorkingMode(payload);
                case 0x06:
                    return Injectors(payload);
                case 0x0D:
                case 0x0E:
                    return ReadOrClear(command, payload, () => ImageOf(command), () => Fill(_table.Block(command), 0xFF));
                case 0x11:
                    return ResetOrRestart(payload);
                case 0x12:
                    return WorkingTimes(payload);
                case 0x15:
                    return VehicleInfo(payload);
                case 0x17:
                    return payload.Length == 1 && payload[0] == 0x01
                        ? Reply(command, 0x01, 0x00, FunctionVersion)
                        : Fault(UnknownPayload);
                case 0x1C:
                    return CorrectionControl(payload);
                case 0x23:
                    return AdaptationStatus(payload);
                case 0xB0:
                    return Bootloader(payload);
                case 0xC0:
                    return StartCalibration(payload);
                case 0xC1:
                    return StopCalibration(payload);
                case 0xC2:
                    return CalibrationStatus(payload);
                case 0xF1:
                    return ReadOrClear(command, payload, ActiveErrorCodes, ClearErrors);
                case 0xF3:
                    return ReadOrClear(command, payload, ErrorStatuses, ClearErrors);
                case 0xF4:
                case 0xF5:
                    return ReadOrClear(command, payload, () => ImageOf(command), () => _table.Block(command)?.Reset());
                case 0xF7:
                    return FreezeFrame(payload);
                case WarningType:
                    return payload.Length == 0 ? Reply(command, (byte)(_warnings >> 8), (byte)_warnings) : Fault(UnknownDataLength);
                case 0xFA:
                    return payload.Length == 0 ? Reply(command, 1, 0, 2, 3, 1, 0) : Fault(UnknownDataLength);
                case 0xFC:
                    return payload.Length == 0 ? Reply(command, 1, 1, 1, 4, 1, 0) : Fault(UnknownDataLength);
                default:
                    return Block(command, payload);
            }
        }

        private static Frame Reply(byte command, params byte[] payload)
        {
            return new Frame(command, payload);
        }

        private static Frame Fault(byte code)
        {
            return new Frame(FaultType, code);
        }

        private static bool IsGasMode(byte mode)
        {
            return mode == Automatic || mode == Gas;
        }

        private static uint BigEndian(byte[] bytes, int start, int count)
        {
            uint value = 0;
            for (var i = 0; i < count; i++)
            {
                value = (value << 8) | bytes[start + i];
            }

            return value;
        }

        private static void Fill(ParameterBlock block, byte value)
        {
            if (block != null)
            {
                for (var i = 0; i < block.Image.Length; i++)
                {
                    block.Image[i] = value;
                }
            }
        }

        /// <summary>
        /// Everything back to the state of a new device: the db defaults, one active error.
        /// </summary>
        private void ResetToDefaults()
        {
            _table.ResetAll();
            Array.Clear(_vehicleInfo, 0, _vehicleInfo.Length);
            var name = new byte[] { 0x41, 0x42, 0x31, 0x32, 0x33, 0x43, 0x44, 0x45 };
            Array.Copy(name, _vehicleInfo, name.Length);
            var mileage = BitConverter.GetBytes(123456u).Reverse().ToArray();
            Array.Copy(mileage, 0, _vehicleInfo, 8, 4);
            _vehicleInfo[12] = 2020 >> 8;
            _vehicleInfo[13] = 2020 & 0xFF;
            _vehicleInfo[14] = 6;
            _vehicleInfo[15] = 15;
            _vehicleInfo[16] = 0x46;
            _vehicleInfo[17] = 0x47;

            ClearErrors();
            Restart();
            RaiseError(0x0A, 0x03); // lowvoltage, warning
        }

        /// <summary>
        /// What a restart clears: the running mode, the injectors, a calibration run, warnings.
        /// </summary>
        private void Restart()
        {
            _currentMode = Petrol;
            _setMode = Petrol;
            _valves = 0;
            _warnings = 0;
            _calibrationRunning = false;
        }

        private byte[] Info()
        {
            // Product Styx (1), microcontroller STM32F072RBT6 (2), hardware 1.0, firmware, boot 1.0.
            return new byte[] { 0x00, 0x01, 0x00, 0x02, 1, 0, _flashVersion[0], _flashVersion[1], 1, 0 };
        }

        /// <summary>
        /// 12 bytes b0 b1 b2 cLo b3..b9 cHi with c = CRC16(b0..b9); answered b0 cLo b1..b9 cHi.
        /// </summary>
        private Frame Challenge(byte[] payload)
        {
            if (payload.Length != 12)
            {
                return Fault(UnknownDataLength);
            }

            var bytes = payload.Where((x, i) => i != 3 && i != 11).ToArray();
            var crc = Crc16.Compute(bytes);
            if (payload[3] != (byte)(crc & 0xFF) || payload[11] != (byte)(crc >> 8))
            {
                return Fault(BadCrc);
            }

            var answer = new List<byte> { bytes[0], payload[3] };
            answer.AddRange(bytes.Skip(1));
            answer.Add(payload[11]);
            return Reply(0x01, answer.ToArray());
        }

        /// <summary>
        /// [00] reads [current mode, set mode, injector bits]; [1|2|3] sets the mode.
        /// </summary>
        private Frame WorkingMode(byte[] payload)
        {
            if (payload.Length != 1)
            {
                return Fault(UnknownDataLength);
            }

            var mode = payload[0];
            if (mode == 0)
            {
                return Reply(0x04, _currentMode, _setMode, _valves);
            }

            if (mode > Gas)
            {
                return Fault(UnknownPayload);
            }

            _setMode = mode;
            _modeSwitchAt = DateTime.Now.AddSeconds(1);
            _valves = IsGasMode(mode) ? (byte)0xFF : (byte)0x00;
            return Reply(0x04, mode);
        }

        /// <summary>
        /// [AA] all on, [00] all off, [n1] injector n on, [n0] injector n off (n = 1..8).
        /// </summary>
        private Frame Injectors(byte[] payload)
        {
            if (payload.Length != 1)
            {
                return Fault(UnknownDataLength);
            }

            var value = payload[0];
            var injector = value >> 4;
            var state = value & 0x0F;
            if (value == 0xAA)
            {
                _valves = 0xFF;
            }
            else if (value == 0x00)
            {
                _valves = 0;
            }
            else if (injector >= 1 && injector <= 8 && state <= 1)
            {
                var bit = (byte)(1 << (injector - 1));
                _valves = state == 1 ? (byte)(_valves | bit) : (byte)(_valves & ~bit);
            }
            else
            {
                return Fault(UnknownPayload);
            }

            return Reply(0x06, value);
        }

        /// <summary>
        /// [] resets everything to the defaults (reply exactly [FE]); [DD DD] restarts.
        /// </summary>
        private Frame ResetOrRestart(byte[] payload)
        {
            if (payload.Length == 0)
            {
                Thread.Sleep(500);
                ResetToDefaults();
                return Reply(0x11, Done);
            }

            if (payload.Length == 2 && payload[0] == 0xDD && payload[1] == 0xDD)
            {
                Restart();
                return Reply(0x11, Done);
            }

            return Fault(UnknownPayload);
        }

        /// <summary>
        /// [01] reads the times block; [05 s3..s0] reference tank time, [06 s3..s0] current tank
        /// time.
        /// </summary>
        private Frame WorkingTimes(byte[] payload)
        {
            if (payload.Length == 0 || (payload.Length == 1 && payload[0] == 0x01))
            {
                return Block(0x12, new byte[0]);
            }

            switch (payload[0])
            {
                case 0x05 when payload.Length == 5:
                    SetTime("GasTankEtalonTime", BigEndian(payload, 1, 4));
                    return Reply(0x12, Done);
                case 0x06 when payload.Length == 5:
                    SetTime("GasTankCurrentTime", BigEndian(payload, 1, 4));
                    return Reply(0x12, Done);
                case 0x05:
                case 0x06:
                    return Fault(UnknownDataLength);
                default:
                    return Fault(UnknownPayload);
            }
        }

        private void SetTime(string key, long seconds)
        {
            var block = _table.Block(0x12);
            var row = block?.Find(key);
            if (row != null)
            {
                block.Set(row, seconds);
            }
        }

        private void AddTime(string key, long seconds)
        {
            var block = _table.Block(0x12);
            var row = block?.Find(key);
            if (row != null)
            {
                block.Set(row, block.Get(row) + seconds);
            }
        }

        /// <summary>
        /// [] reads 18 bytes: 8 name bytes, mileage u32, year u16, month, day, name bytes 9-10.
        /// A write of 16 (older layout) or 18 bytes stores it.
        /// </summary>
        private Frame VehicleInfo(byte[] payload)
        {
            if (payload.Length == 0)
            {
                return Reply(0x15, _vehicleInfo);
            }

            if (payload.Length != 16 && payload.Length != 18)
            {
                return Fault(UnknownDataLength);
            }

            Array.Clear(_vehicleInfo, 0, _vehicleInfo.Length);
            Array.Copy(payload, _vehicleInfo, payload.Length);
            return Reply(0x15, Done);
        }

        /// <summary>
        /// [] reads [correction control]; [cc] sets it (0..3, Aura.Core CorrectionControl).
        /// </summary>
        private Frame CorrectionControl(byte[] payload)
        {
            var block = _table.Block(0x1C);
            var row = block?.Find("correction_control");
            if (payload.Length == 0)
            {
                return Reply(0x1C, row != null ? (byte)block.Get(row) : (byte)0);
            }

            if (payload.Length != 1)
            {
                return Fault(UnknownDataLength);
            }

            if (payload[0] > 3)
            {
                return Fault(UnknownPayload);
            }

            if (row != null)
            {
                block.Set(row, payload[0]);
            }

            return Reply(0x1C, Done);
        }

        /// <summary>
        /// Model-map status (0x23): [] reads the block; [sub, value] writes a setting and the reply
        /// is the status block again (sub 07 = adaptation progress, e.g. [07 01] stops it, [07 02]
        /// starts it; 03..06 = a collection time).
        /// </summary>
        private Frame AdaptationStatus(byte[] payload)
        {
            var block = _table.Block(0x23);
            if (block == null)
            {
                return Fault(UnknownDataType);
            }

            if (payload.Length == 2)
            {
                var progress = block.Find("adaptation_progress_status");
                if (payload[0] == 0x07 && progress != null)
                {
                    block.Set(progress, payload[1]);
                }
                else
                {
                    SetCollectionTime(payload[0], payload[1]);
                }
            }
            else if (payload.Length == block.WriteLength && payload.Length > 1)
            {
                block.Write(payload, 0);
            }
            else if (payload.Length > 1)
            {
                return Fault(UnknownDataLength);
            }

            return Reply(0x23, block.Image);
        }

        /// <summary>
        /// [] or [00] reads, [01] clears (reply [FE]); a longer payload is a write of the block.
        /// </summary>
        private Frame ReadOrClear(byte command, byte[] payload, Func<byte[]> read, Action clear)
        {
            if (payload.Length == 0 || (payload.Length == 1 && payload[0] == 0x00))
            {
                var data = read();
                return data != null ? Reply(command, data) : Fault(UnknownDataType);
            }

            if (payload.Length == 1 && payload[0] == 0x01)
            {
                clear();
                return Reply(command, Done);
            }

            return payload.Length == 1 ? Fault(UnknownPayload) : Block(command, payload);
        }

        private byte[] ImageOf(byte command)
        {
            return _table.Block(command)?.Image;
        }

        /// <summary>
        /// An error becomes active with its status, its counter (0xF4) counts it, and its freeze
        /// frame (0xF7) keeps the live values of this moment.
        /// </summary>
        private void RaiseError(byte code, byte status)
        {
            _activeErrors[code] = status;
            var counters = _table.Block(0xF4);
            var row = code < ErrorNames.Length ? counters?.Find(ErrorNames[code]) : null;
            if (row != null)
            {
                counters.Set(row, Math.Min(counters.Get(row) + 1, 255));
            }

            var frame = _table.Block(0xF7);
            if (frame != null)
            {
                var image = new byte[frame.Image.Length];
                var sources = new[] { _table.Block(0x03), _table.Block(0x18) }.Where(x => x != null).ToList();
                sources.ForEach(RefreshLive);
                foreach (var frameRow in frame.Rows)
                {
                    var source = sources.Select(x => new { Block = x, Row = x.Find(frameRow.Key) }).FirstOrDefault(x => x.Row != null);
                    var value = string.Equals(frameRow.Key, "error_code", StringComparison.OrdinalIgnoreCase) ? code
                        : source != null ? source.Block.Get(source.Row) : frameRow.Value;
                    frame.Set(frameRow, value, image);
                }

                _freezeFrames[code] = image;
            }
        }

        /// <summary>
        /// 0xF1 / 0xF3 [01]: no error is active any more and their freeze frames are gone; the
        /// counters (0xF4) and actions (0xF5) stay.
        /// </summary>
        private void ClearErrors()
        {
            _activeErrors.Clear();
            _freezeFrames.Clear();
        }

        /// <summary>
        /// 0xF7 [code]: the freeze frame of that error; two bytes [code, 00] when it has none.
        /// </summary>
        private Frame FreezeFrame(byte[] payload)
        {
            if (payload.Length > 1)
            {
                return Fault(UnknownDataLength);
            }

            var code = payload.Length == 1 ? payload[0] : (byte)0;
            return _freezeFrames.TryGetValue(code, out var frame) ? Reply(0xF7, frame) : Reply(0xF7, code, 0x00);
        }

        /// <summary>
        /// 0xF1: one byte per active error code ([00] when none is active).
        /// </summary>
        private byte[] ActiveErrorCodes()
        {
            return _activeErrors.Count > 0 ? _activeErrors.Keys.ToArray() : new byte[] { 0x00 };
        }

        /// <summary>
        /// 0xF3: one ErrorStatus byte per error row: the status of an active error, else the stored one.
        /// </summary>
        private byte[] ErrorStatuses()
        {
            var block = _table.Block(0xF3);
            if (block == null)
            {
                return null;
            }

            var statuses = (byte[])block.Image.Clone();
            foreach (var error in _activeErrors)
            {
                var row = error.Key < ErrorNames.Length ? block.Find(ErrorNames[error.Key]) : null;
                if (row != null)
                {
                    block.Set(row, error.Value, statuses);
                }
            }

            return statuses;
        }

        /// <summary>
        /// A parameter read of any other command: the block image (page n of a paged command),
        /// and a write that stores the values. One payload byte is a read (e.g. [18] of 0x05)
        /// unless the block's write is one byte (0x1E).
        /// </summary>
        private Frame Block(byte command, byte[] payload)
        {
            if (!_table.Has(command))
            {
                return Fault(UnknownDataType);
            }

            if (_table.IsPaged(command))
            {
                return Page(command, payload);
            }

            var block = _table.Block(command);
            if (payload.Length == 0 || (payload.Length == 1 && block.WriteLength > 1))
            {
                if (LiveCommands.Contains(command))
                {
                    RefreshLive(block);
                }

                return Reply(command, block.Image);
            }

            if (LiveCommands.Contains(command))
            {
                return Fault(UnknownPayload);
            }

            if (payload.Length != block.WriteLength)
            {
                return Fault(UnknownDataLength);
            }

            block.Write(payload, 0);
            return WriteReply(command, payload);
        }

        /// <summary>
        /// [n] reads page n (1..16, [] = page 1), [00] resets all pages, [n]+values writes page n.
        /// </summary>
        private Frame Page(byte command, byte[] payload)
        {
            if (payload.Length == 1 && payload[0] == 0x00)
            {
                foreach (var page in _table.Blocks(command))
                {
                    page.Reset();
                }

                return Reply(command, Done);
            }

            var block = _table.Block(command, payload.Length == 0 ? 1 : payload[0]);
            if (block == null)
            {
                return Fault(BadRowNr);
            }

            if (payload.Length <= 1)
            {
                return Reply(command, block.Image);
            }

            if (payload.Length - 1 != block.WriteLength)
            {
                return Fault(UnknownDataLength);
            }

            block.Write(payload, 1);
            return WriteReply(command, payload);
        }

        private static Frame WriteReply(byte command, byte[] payload)
        {
            return EchoCommands.Contains(command) ? Reply(command, payload) : Reply(command, Done);
        }
    }
}
