namespace Aura.Comm.Models.SerialPort.ECU
{
    using System.Collections.Generic;

    /// <summary>
    /// A frame to the unit: 0xAA, data type, payload length, payload, then the CRC16 of type,
    /// length and payload, low byte first.
    /// </summary>
    internal class TgStreamOutputPacket : IPacketOut
    {
        public const byte StartByte = 0xAA;

        private TgStreamOutputPacket(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        /// <summary>
        /// A null payload is sent as an empty one.
        /// </summary>
        public static TgStreamOutputPacket Create(byte dataType, params byte[] payload)
        {
            payload = payload ?? new byte[0];
            var body = new List<byte> { dataType, (byte)payload.Length };
            body.AddRange(payload);
            var crc = ChecksumCalculation.Crc16(body.ToArray());
            body.Insert(0, StartByte);
            body.Add((byte)crc);
            body.Add((byte)(crc >> 8));
            return new TgStreamOutputPacket(body.ToArray());
        }
    }
}
