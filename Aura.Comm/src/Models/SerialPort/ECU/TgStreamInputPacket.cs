namespace Aura.Comm.Models.SerialPort.ECU
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A frame from the unit, in the layout of TgStreamOutputPacket. Bytes before the start byte
    /// are skipped. Data type 0xF0 is a fault whose first payload byte is the error code.
    /// </summary>
    internal class TgStreamInputPacket : IPacketIn
    {
        private readonly List<byte> _frame = new List<byte>();

        /// <summary>
        /// Wait for a packet in milliseconds, shared by all packets: short while a port is probed,
        /// longer for slow commands.
        /// </summary>
        public static int Timeout { get; set; } = 600;

        public TgStreamInputPacket()
        {
            Payload = new List<byte>();
        }

        public byte DataType { get; private set; }

        public List<byte> Payload { get; private set; }

        public bool IsFault
        {
            get { return DataType == 0xF0; }
        }

        public int ReceiveTimeout
        {
            get { return Timeout; }
        }

        public bool IsFinished
        {
            get { return _frame.Count >= 3 && _frame.Count == _frame[2] + 5; }
        }

        public IEnumerable<byte> Data
        {
            get { return _frame; }
        }

        /// <summary>
        /// Takes bytes until the frame is complete and returns how many it used.
        /// </summary>
        public int AppendData(byte[] data)
        {
            var used = 0;
            while (used < data.Length && !IsFinished)
            {
                if (_frame.Count > 0 || data[used] == TgStreamOutputPacket.StartByte)
                {
                    _frame.Add(data[used]);
                }

                used++;
            }

            return used;
        }

        public bool Validate()
        {
            if (!IsFinished)
            {
                return false;
            }

            var body = _frame.Skip(1).Take(_frame.Count - 3).ToArray();
            var crc = ChecksumCalculation.Crc16(body);
            if (_frame[_frame.Count - 2] != (byte)crc || _frame[_frame.Count - 1] != (byte)(crc >> 8))
            {
                return false;
            }

            DataType = body[0];
            Payload = body.Skip(2).ToList();
            return true;
        }
    }
}
