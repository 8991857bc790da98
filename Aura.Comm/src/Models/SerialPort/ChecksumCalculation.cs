namespace Aura.Comm.Models.SerialPort
{
    /// <summary>
    /// CRC-16/MODBUS (start 0xFFFF, reflected polynomial 0xA001): the checksum of every frame on
    /// the wire and of the connection challenge.
    /// </summary>
    internal static class ChecksumCalculation
    {
        public static ushort Crc16(byte[] data)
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
}
