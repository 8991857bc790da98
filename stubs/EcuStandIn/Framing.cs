// Stand-in for the ECU: the wire framing, written here on its own (not taken from the program) so
// that it checks the program's side.
//   AA | DataType | Len | Payload[Len] | CRC lo | CRC hi
// CRC-16/MODBUS (start 0xFFFF, reflected polynomial 0xA001, no final xor) over DataType, Len and
// Payload. Bytes before an AA are noise and skipped; a frame with a bad CRC is dropped.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcuStandIn
{
    internal static class Crc16
    {
        public static ushort Compute(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var value in data)
            {
                crc ^= value;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }

    internal sealed class Frame
    {
        public const byte StartByte = 0xAA;

        public Frame(byte dataType, params byte[] payload)
        {
            if (payload != null && payload.Length > 255)
            {
                throw new ArgumentException("A payload holds at most 255 bytes", nameof(payload));
            }

            DataType = dataType;
            Payload = payload ?? new byte[0];
        }

        public byte DataType { get; }

        public byte[] Payload { get; }

        public byte[] ToBytes()
        {
            var body = new List<byte> { DataType, (byte)Payload.Length };
            body.AddRange(Payload);
            var crc = Crc16.Compute(body);
            var bytes = new List<byte> { StartByte };
            bytes.AddRange(body);
            bytes.Add((byte)(crc & 0xFF));
            bytes.Add((byte)(crc >> 8));
            return bytes.ToArray();
        }

        public override string ToString()
        {
            return DataType.ToString("X2") + " [" + Hex(Payload) + "]";
        }

        public static string Hex(IEnumerable<byte> bytes)
        {
            return string.Join(" ", bytes.Select(x => x.ToString("X2")));
        }
    }

    /// <summary>
    /// Collects received bytes and cuts frames out of them. It also counts the raw 'U' (0x55) bytes
    /// that arrive as noise in a row: a run of them is the hard-reset flood.
    /// </summary>
    internal sealed class FrameReader
    {
        private const int FloodLength = 8;
        private const int StaleMilliseconds = 500;

        private readonly List<byte> _buffer = new List<byte>();
        private readonly Action<string> _log;
        private DateTime _lastReceived = DateTime.Now;
        private int _resetBytes;
        private bool _flood;

        public FrameReader(Action<string> log)
        {
            _log = log;
        }

        public void Append(byte[] data, int count)
        {
            for (var i = 0; i < count; i++)
            {
                _buffer.Add(data[i]);
            }

            _lastReceived = DateTime.Now;
        }

        /// <summary>
        /// True once after a run of 'U' bytes (the hard-reset flood) was skipped.
        /// </summary>
        public bool TakeFlood()
        {
            var flood = _flood;
            _flood = false;
            return flood;
        }

        /// <summary>
        /// The next whole frame with a good CRC, or null when none is complete yet.
        /// </summary>
        public Frame Next()
        {
            while (true)
            {
                SkipNoise();
                if (_buffer.Count < 3 || _buffer.Count < _buffer[2] + 5)
                {
                    if (DropIfStale())
                    {
                        continue;
                    }

                    return null;
                }

                var length = _buffer[2];

                var body = _buffer.GetRange(1, length + 2);
                var crc = Crc16.Compute(body);
                var received = _buffer[length + 3] | (_buffer[length + 4] << 8);
                if (crc != received)
                {
                    _log($"bad CRC, dropped: {Frame.Hex(_buffer.Take(length + 5))}");
                    _buffer.RemoveAt(0);
                    continue;
                }

                _buffer.RemoveRange(0, length + 5);
                _resetBytes = 0;
                return new Frame(body[0], body.Skip(2).ToArray());
            }
        }

        private void SkipNoise()
        {
            var skipped = 0;
            while (skipped < _buffer.Count && _buffer[skipped] != Frame.StartByte)
            {
                _resetBytes = _buffer[skipped] == 0x55 ? _resetBytes + 1 : 0;
                if (_resetBytes == FloodLength)
                {
                    _flood = true;
                }

                skipped++;
            }

            _buffer.RemoveRange(0, skipped);
        }

        /// <summary>
        /// A start byte whose frame never completes is dropped after a while, so that the reader
        /// looks for the next frame behind it.
        /// </summary>
        private bool DropIfStale()
        {
            if (_buffer.Count == 0 || (DateTime.Now - _lastReceived).TotalMilliseconds < StaleMilliseconds)
            {
                return false;
            }

            _log($"incomplete frame, start byte dropped: {Frame.Hex(_buffer)}");
            _buffer.RemoveAt(0);
            return true;
        }
    }
}
