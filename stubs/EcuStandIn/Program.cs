// Stand-in for the ECU: plays the gas-injection ECU on a serial port so that the program (and its
// tests) have a device to talk to. Usage: EcuStandIn.exe <port> [<path to pdsvarst.db>]
// Each request and its reply are logged as one hex line on stdout.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace EcuStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: EcuStandIn.exe <port> [<path to pdsvarst.db>]");
                return 2;
            }

            var databasePath = args.Length > 1
                ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db");

            ParameterTable table;
            try
            {
                table = new ParameterTable(databasePath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"cannot read {databasePath}: {ex.Message}");
                return 1;
            }

            foreach (var command in table.Commands)
            {
                var blocks = table.Blocks(command);
                var length = blocks.Max(x => x.Image.Length);
                Log($"command {command:X2}: {blocks.Sum(x => x.Rows.Count)} rows, "
                    + (table.IsPaged(command) ? $"{blocks.Count} pages, " : "") + $"{length} bytes"
                    + (length > 255 ? " (too long for a frame)" : ""));
            }

            using (var port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One))
            {
                port.ReadTimeout = 100;
                port.WriteTimeout = 1000;
                try
                {
                    port.Open();
                }
                catch (Exception ex)
                {
                    // Under Mono a pseudo-terminal needs LD_PRELOAD=ptyshim.so (see ptyshim.c).
                    Console.Error.WriteLine($"cannot open {args[0]}: {ex.Message}");
                    return 1;
                }

                port.DiscardInBuffer();
                Log($"listening on {args[0]} at 9600 8N1, parameters from {databasePath}");
                Run(port, new EcuDevice(table, Log));
            }

            return 0;
        }

        private static void Run(SerialPort port, EcuDevice device)
        {
            var reader = new FrameReader(Log);
            var buffer = new byte[4096];
            while (true)
            {
                var available = port.BytesToRead;
                if (available > 0)
                {
                    var count = port.Read(buffer, 0, Math.Min(available, buffer.Length));
                    reader.Append(buffer, count);
                }

                Frame request;
                while ((request = reader.Next()) != null)
                {
                    var reply = device.Handle(request);
                    Log($"{request} -> " + (reply != null ? reply.ToString() : "no reply"));
                    Send(port, device, reply);
                }

                if (reader.TakeFlood())
                {
                    var announcement = device.HardReset();
                    Log($"'U' flood -> {announcement}");
                    Send(port, device, announcement);
                }

                device.Tick();
                if (available == 0)
                {
                    Thread.Sleep(2);
                }
            }
        }

        /// <summary>
        /// Writes the reply, then applies a baud-rate change that the reply announced.
        /// </summary>
        private static void Send(SerialPort port, EcuDevice device, Frame reply)
        {
            if (reply != null)
            {
                var bytes = reply.ToBytes();
                port.Write(bytes, 0, bytes.Length);
            }

            var baudRate = device.TakeBaudRate();
            if (baudRate != null && baudRate != port.BaudRate)
            {
                while (port.BytesToWrite > 0)
                {
                    Thread.Sleep(1);
                }

                Thread.Sleep(20);
                port.BaudRate = baudRate.Value;
                Log($"baud rate now {baudRate}");
            }
        }

        private static void Log(string text)
        {
            Console.Out.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");
            Console.Out.Flush();
        }
    }
}
