/*
 * Drives EcuConnection over serial ports served by EcuStandInFixture. Opening a connection reads
 * the unit's identity. A block read gives back the values that pdsvarst.db holds for the command.
 * A fault reply becomes the response's request error, and a frame with a spoiled last byte is
 * dropped. A change of working mode first shows as set and, after a pause, as current. Most tests
 * open their own connection through Open and dispose it in a using block; the checksum test opens
 * the raw ports itself.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using Aura.Comm.Models.ECU;
using Aura.Comm.Models.SerialPort;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.Services;
using Xunit;

namespace Aura.Tests
{
    [Collection("ECU")]
    public class ConnectionTests
    {
        private readonly EcuStandInFixture _ecu;

        public ConnectionTests(EcuStandInFixture ecu)
        {
            _ecu = ecu;
        }

        private EcuConnection Open()
        {
            // Opens at 9600 baud on the fixture's port. The caller owns the returned connection
            // and disposes it.
            var connection = new EcuConnection(_ecu.PortName, 9600);
            connection.Open();
            return connection;
        }

        [Fact]
        public void OpenReadsTheUnitsIdentityAndPassesItsChallenge()
        {
            using (var connection = Open())
            {
                Assert.Equal(ConnectionState.Open, connection.State);
                Assert.False(connection.IsBootLoader);
                Assert.Equal(Product.Styx, connection.ProductId);
                Assert.Equal(Microcontroller.STM32F072RBT6, connection.MicroController);
                Assert.Equal(new Version(1, 5), connection.FirmwareVersion);
                Assert.Equal(5, connection.FunctionVersion);
                Assert.Equal(16, connection.UniqueNumber.Length);
            }
        }

        [Fact]
        public void APortWithoutAUnitEndsInConnectionException()
        {
            // The test discards the other end of this pair, so nothing answers on it. Open must
            // therefore end in ConnectionException, and so must an empty port name.
            var silentPort = _ecu.OpenPtyPair("silent", out _);

            Assert.Throws<ConnectionException>(() => new EcuConnection(silentPort, 9600).Open());
            Assert.Throws<ConnectionException>(() => new EcuConnection(string.Empty, 9600).Open());
        }

        [Fact]
        public void ABlockReadGivesTheUnitsValuesUnderTheirKeys()
        {
            using (var connection = Open())
            {
                var rows = Databases.Rows(0x08);
                var request = connection.CreateRequest();
                request.Command = 0x08;
                var response = request.SendRequestRetry(3);
                foreach (var row in rows)
                {
                    // Each row is read from the response at the row's own Index and Size, so the
                    // reply must follow the table's layout for command 0x08 byte for byte.
                    Assert.Equal(row.Value, response.GetValue(row.Index, row.Size));
                }
            }
        }

        [Fact]
        public void AFaultReplySurfacesAsTheRequestError()
        {
            using (var connection = Open())
            {
                var request = connection.CreateRequest();
                request.Command = 0x33;
                var response = request.SendRequest();

                Assert.Equal(RequestError.UnknownDataType, response.Error);
                var error = Assert.Throws<EcuResponseValidationException>(() => response.Validate());
                Assert.Equal("0x03", error.ErrorCode);
            }
        }

        [Fact]
        public void AFrameWithABadChecksumIsNotTaken()
        {
            var port = _ecu.OpenPtyPair("noise", out var otherEnd);
            using (var program = new System.IO.Ports.SerialPort(port, 9600))
            using (var unit = new System.IO.Ports.SerialPort(otherEnd, 9600))
            {
                program.Open();
                unit.Open();
                // Both ends exchange raw frames here: one is built with TgStreamOutputPacket and
                // read as TgStreamInputPacket. XOR with 0xFF flips every bit of the last byte, so
                // the copy no longer matches its frame.
                var good = TgStreamOutputPacket.Create(0x02, 1, 2).Data;
                var bad = (byte[])good.Clone();
                bad[bad.Length - 1] ^= 0xFF;

                unit.Write(bad, 0, bad.Length);
                // A lone spoiled frame makes ReceivePacket give null, not throw.
                Assert.Null(program.ReceivePacket<TgStreamInputPacket>());

                // A spoiled frame followed by a good one: the reader has to get past the spoiled
                // bytes and still return the good frame's payload, 1 and 2.
                unit.Write(bad, 0, bad.Length);
                unit.Write(good, 0, good.Length);
                Assert.Equal(new byte[] { 1, 2 }, program.ReceivePacket<TgStreamInputPacket>().Payload);
            }
        }

        [Fact]
        public void ASwitchToGasIsReportedAsSetFirstAndAsRunningOnceTheUnitFollows()
        {
            using (var connection = Open())
            {
                var request = connection.CreateRequest();
                request.Command = 0x04;
                // As this test uses command 0x04, the argument 0x00 reads the working mode and a
                // mode byte sets it. The unit must start in Petrol.
                Assert.Equal(WorkingMode.Petrol, new WorkingModeInfo(request.SendRequest(0x00)).CurrentWorkingMode);

                request.SendRequest((byte)WorkingMode.Automatic).Validate();
                var switching = new WorkingModeInfo(request.SendRequest(0x00));
                Thread.Sleep(1500);
                var switched = new WorkingModeInfo(request.SendRequest(0x00));

                Assert.Equal(WorkingMode.Automatic, switching.SetWorkingMode);
                Assert.Equal(WorkingMode.Petrol, switching.CurrentWorkingMode);
                Assert.Equal(WorkingMode.Automatic, switched.CurrentWorkingMode);
                Assert.True(switched.IsEnabledValve(0) && WorkingModeInfo.IsEnabledValveStatic(7));
                // Puts the unit back in Petrol, because the fixture is shared and this test
                // expects Petrol at its start.
                request.SendRequest((byte)WorkingMode.Petrol);
            }
        }
    }
}
