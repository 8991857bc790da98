namespace Aura.Comm.Models.SerialPort
{
    using System.Collections.Generic;

    /// <summary>
    /// An incoming packet is built from chunks through AppendData until IsFinished, then checked
    /// with Validate.
    /// </summary>
    internal interface IPacketIn
    {
        /// <summary>
        /// Gets the length of the timeout been waited for a packet.
        /// </summary>
        /// <value>Timeout in milliseconds.</value>
        int ReceiveTimeout { get; }

        /// <summary>
        /// Gets a value indicating whether packet is finished.
        /// </summary>
        /// <value><c>true</c> if packet is finished; otherwise, <c>false</c>.</value>
        bool IsFinished { get; }

        /// <summary>
        /// Gets the data bytes of packet.
        /// </summary>
        /// <value>The data bytes of packet.</value>
        IEnumerable<byte> Data { get; }

        /// <summary>
        /// Validates the incoming packet.
        /// </summary>
        /// <returns>true if validation successful; otherwise, false.</returns>
        bool Validate();

        /// <summary>
        /// Appends the specified data to incoming packet.
        /// </summary>
        /// <param name="data">The part of data.</param>
        int AppendData(byte[] data);
    }
}
