namespace Aura.Comm.Models.SerialPort
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// Packet exchange over a serial port. A receive waits at most the packet's ReceiveTimeout and
    /// gives null when no valid packet came.
    /// </summary>
    internal static class SerialPortExtensions
    {
        public static T SendAndReceivePacket<T>(this System.IO.Ports.SerialPort serialPort, IPacketOut packet) where T : IPacketIn
        {
            serialPort.DiscardInBuffer();
            serialPort.SendPacket(packet);
            return serialPort.ReceivePacket<T>();
        }

        public static void SendPacket(this System.IO.Ports.SerialPort serialPort, IPacketOut packet)
        {
            serialPort.Write(packet.Data, 0, packet.Data.Length);
        }

        /// <summary>
        /// Reads what has arrived until a whole packet passes its check. A packet that fails the
        /// check (bad checksum) is dropped and the wait goes on.
        /// </summary>
        public static T ReceivePacket<T>(this System.IO.Ports.SerialPort serialPort) where T : IPacketIn
        {
            var packet = Activator.CreateInstance<T>();
            var watch = Stopwatch.StartNew();
            var pending = new byte[0];
            while (watch.ElapsedMilliseconds < packet.ReceiveTimeout)
            {
                var count = serialPort.BytesToRead;
                if (count == 0 && pending.Length == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }

                var buffer = new byte[pending.Length + count];
                Array.Copy(pending, buffer, pending.Length);
                if (count > 0)
                {
                    // Read may return fewer bytes than BytesToRead announced.
                    Array.Resize(ref buffer, pending.Length + serialPort.Read(buffer, pending.Length, count));
                }

                var used = packet.AppendData(buffer);
                pending = new byte[buffer.Length - used];
                Array.Copy(buffer, used, pending, 0, pending.Length);

                if (packet.IsFinished)
                {
                    if (packet.Validate())
                    {
                        return packet;
                    }

                    packet = Activator.CreateInstance<T>();
                }
                else if (pending.Length == 0)
                {
                    Thread.Sleep(1);
                }
            }

            return default(T);
        }
    }
}
