// Stand-in for the ECU: the bootloader (command 0xB0) and the hard reset ('U' flood). The flash holds
// an application whose version is the first two bytes of its image; 0.0 means no application.
using System.Collections.Generic;
using System.Linq;

namespace EcuStandIn
{
    internal sealed partial class EcuDevice
    {
        private const byte ToLoader = 1;
        private const byte ToApplication = 2;

        private readonly Dictionary<int, byte[]> _records = new Dictionary<int, byte[]>();
        private byte[] _flashVersion;
        private bool _inLoader;
        private int _lastRecord;

        private bool HasApplication => _flashVersion[0] != 0 || _flashVersion[1] != 0;

        private bool InLoader => _inLoader || !HasApplication;

        /// <summary>
        /// The 'U' flood: the device restarts into the bootloader with an erased flash, at 9600
        /// baud, and says so with an unasked 0x02 frame.
        /// </summary>
        public Frame HardReset()
        {
            _log("hard reset: bootloader, flash erased, 9600 baud");
            EraseFlash();
            Restart();
            _pendingBaudRate = 9600;
            return Reply(0x02, Info());
        }

        private void EraseFlash()
        {
            _records.Clear();
            _lastRecord = 0;
            _flashVersion = new byte[] { 0, 0 };
            _inLoader = true;
        }

        private Frame Bootloader(byte[] payload)
        {
            if (payload.Length == 0)
            {
                return Fault(UnknownDataLength);
            }

            var sub = payload[0];
            if (!InLoader)
            {
                // The application knows only the way into the loader (so [EE] is 0x03, not 0x0A).
                if (sub != 0xEB || payload.Length != 1)
                {
                    return Fault(UnknownDataType);
                }

                _inLoader = true;
                Restart();
                _log("entered the bootloader");
                return Reply(0xB0, 0xEB, ToLoader);
            }

            switch (sub)
            {
                case 0xEB when payload.Length == 1:
                    return ToggleToApplication();
                case 0x20 when payload.Length == 2 && payload[1] == 0x04:
                    _pendingBaudRate = 57600;
                    return Reply(0xB0, 0x20, Done);
                case 0x04 when payload.Length == 1:
                    EraseFlash();
                    _log("flash erased");
                    return Reply(0xB0, 0x04, Done);
                case 0x03 when payload.Length >= 4:
                    return WriteRecord(payload);
                case 0x06 when payload.Length == 1:
                    // Last byte 1: ready for (more) records, so the program may write again.
                    var ready = HasApplication ? (byte)0 : (byte)1;
                    return Reply(0xB0, 0x06, (byte)(_lastRecord >> 8), (byte)_lastRecord, ready);
                case 0x05 when payload.Length == 5:
                    return ConfirmWrite(payload);
                case 0xEE:
                    // No configuration write in the loader: the program takes 0x0A as "a loader".
                    return Fault(FlashWriteError);
                case 0xEB:
                case 0x20:
                case 0x04:
                case 0x03:
                case 0x06:
                case 0x05:
                    return Fault(UnknownDataLength);
                default:
                    return Fault(UnknownPayload);
            }
        }

        private Frame ToggleToApplication()
        {
            if (!HasApplication)
            {
                return Reply(0xB0, 0xEB, ToLoader);
            }

            _inLoader = false;
            _log($"back in the application {_flashVersion[0]}.{_flashVersion[1]}");
            return Reply(0xB0, 0xEB, ToApplication);
        }

        /// <summary>
        /// [03 idxHi idxLo data...]: stores record idx (1-based) of the new image.
        /// </summary>
        private Frame WriteRecord(byte[] payload)
        {
            var index = (payload[1] << 8) | payload[2];
            if (index == 0)
            {
                return Fault(UnknownPayload);
            }

            if (HasApplication)
            {
                return Fault(FlashWriteError);
            }

            _records[index] = payload.Skip(3).ToArray();
            _lastRecord = index;
            return Reply(0xB0, 0x03, payload[1], payload[2], Done);
        }

        /// <summary>
        /// [05 idxHi idxLo crcHi crcLo]: the image is records 1..idx in order; when its CRC16 fits,
        /// the flash holds an application of version image[0].image[1]. The loader then goes back to
        /// 9600 baud.
        /// </summary>
        private Frame ConfirmWrite(byte[] payload)
        {
            var last = (payload[1] << 8) | payload[2];
            var crc = (payload[3] << 8) | payload[4];
            var image = new List<byte>();
            for (var index = 1; index <= last; index++)
            {
                if (!_records.TryGetValue(index, out var record))
                {
                    _log($"confirm: record {index} is missing");
                    return Fault(BadFlashCrc);
                }

                image.AddRange(record);
            }

            var imageCrc = Crc16.Compute(image);
            if (image.Count < 2 || imageCrc != crc)
            {
                _log($"confirm: image CRC {imageCrc:X4}, expected {crc:X4}");
                return Fault(BadFlashCrc);
            }

            _flashVersion = new[] { image[0], image[1] };
            _pendingBaudRate = 9600;
            _log($"flash holds application {image[0]}.{image[1]} ({image.Count} bytes)");
            return Reply(0xB0, 0x05, Done);
        }
    }
}
