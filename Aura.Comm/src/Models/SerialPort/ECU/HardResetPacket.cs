namespace Aura.Comm.Models.SerialPort.ECU
{
    using System.Text;

    /// <summary>
    /// The raw bytes that force the unit into its bootloader (the reset_packet setting, "U"),
    /// sent without a frame.
    /// </summary>
    internal class HardResetPacket : IPacketOut
    {
        private HardResetPacket(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        public static HardResetPacket Create(string packet)
        {
            return new HardResetPacket(Encoding.ASCII.GetBytes(packet));
        }
    }
}
