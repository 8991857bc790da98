namespace Aura.Comm.Models.SerialPort
{
    /// <summary>
    /// An outgoing packet as its complete byte sequence, ready to write.
    /// </summary>
    internal interface IPacketOut
    {
        /// <summary>
        /// Gets the packet bytes.
        /// </summary>
        /// <value>The packet bytes.</value>
        byte[] Data { get; }
    }
}
