using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Aura.Comm.Models.ECU;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Installation.Models.Correction;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The correction maps' chart and the line's average points, through the models the
    /// correction and line steps use (the tilting and the support-pressure calculation work on
    /// CorrectionViewModel, which does not load under Mono).
    /// </summary>
    public class CorrectionMapTests
    {
        private static MapRow Row(byte command, int skip, params long[] values)
        {
            var rows = Databases.Rows(command).Skip(skip).Take(values.Length).ToList();
            for (var i = 0; i < values.Length; i++)
            {
                rows[i].Value = values[i];
            }

            return new MapRow(rows.Cast<IEcuParameter>().ToArray());
        }

        [Fact]
        public void TheChartPairsEachAxisCellWithItsCorrectionAndTheAverageLineTakesNearPoints()
        {
            // The pressure table: BAR (Divider 100) over % (whole numbers).
            var axis = Row((byte)EcuCommand.Temperature, 0, 80, 100, 150, 200);
            var correction = Row((byte)EcuCommand.Temperature, 16, 10, 0, -5, -12);
            var points = new MapRowDataPointCollection(new[] { axis, correction }).ToList();

            Assert.Equal(new[] { 0.8, 1.0, 1.5, 2.0 }, points.Select(x => x.X));
            Assert.Equal(new[] { 10.0, 0, -5, -12 }, points.Select(x => x.Y));
            Assert.Same(axis, correction.Cells[0].Row.Parent.XRow);

            axis.SetHighlight(1.2M);
            Assert.Equal(new[] { false, false, true, false }, axis.Cells.Select(x => x.IsHighlited));

            // Near is within 2 on a tenfold grid, the distance cut to whole tenths.
            var line = new AverageLineCollection { new OxyPlot.DataPoint(1.0, 1.0) };
            Assert.True(line.Contains(new OxyPlot.DataPoint(1.25, 1.0)));
            Assert.True(line.Contains(new OxyPlot.DataPoint(1.1, 1.2)));
            Assert.False(line.Contains(new OxyPlot.DataPoint(1.3, 1.0)));
        }
    }

    /// <summary>
    /// The calibration blocks and the adaptation collection of the stand-in, read and written as
    /// the calibration steps send them and parsed through the program's parameter rows.
    /// </summary>
    [Collection("ECU")]
    public class CalibrationBlockTests
    {
        private readonly EcuStandInFixture _ecu;

        public CalibrationBlockTests(EcuStandInFixture ecu)
        {
            _ecu = ecu;
        }

        private static List<EcuParameter> Read(EcuConnection connection, byte command, params byte[] payload)
        {
            var rows = Databases.Rows(command);
            var response = EcuStandInFixture.Send(connection, command, payload);
            EcuStandInFixture.Fill(response, rows);

            return rows;
        }

        /// <summary>
        /// Page n (1..16) of a paged block: its 16 rows in Id order.
        /// </summary>
        private static List<EcuParameter> ReadPage(EcuConnection connection, byte command, int page)
        {
            var rows = Databases.Rows(command).OrderBy(x => x.Id).Skip((page - 1) * 16).Take(16).ToList();
            var response = EcuStandInFixture.Send(connection, command, (byte)page);
            EcuStandInFixture.Fill(response, rows);

            return rows;
        }

        private static List<long> PetrolPoints(EcuConnection connection)
        {
            return Enumerable.Range(1, 16).SelectMany(x => ReadPage(connection, (byte)EcuCommand.Read_Collected_Petrol_Points, x)).Select(x => x.Value).ToList();
        }

        /// <summary>
        /// A write as EcuControlService.SetParameters sends it: the prefix, then each row in Index
        /// order, big-endian.
        /// </summary>
        private static byte[] Payload(IEnumerable<EcuParameter> rows, params byte[] prefix)
        {
            var bytes = new List<byte>(prefix);
            foreach (var row in rows.OrderBy(x => x.Index))
            {
                bytes.AddRange(BitConverter.GetBytes((int)row.Value).Take(row.Size).Reverse());
            }

            return bytes.ToArray();
        }

        [Fact]
        public void TheLineAndAMapPageWrittenByTheCalibrationStepsReadBack()
        {
            using (var connection = new EcuConnection(_ecu.PortName, 9600))
            {
                connection.Open();

                // The line of a new unit: gas time = petrol time, from X 0 (Y at least 0.4) to 20 ms.
                var line = Read(connection, (byte)EcuCommand.MapCurve);
                Assert.Equal(0M, line.Parameter("curve_x1").ValueDivided);
                Assert.Equal(0.4M, line.Parameter("curve_y1").ValueDivided);
                Assert.Equal(20M, line.Parameter("curve_x10").ValueDivided);

                var y5 = line.Parameter("curve_y5");
                var original = y5.Value;
                y5.ValueDivided += 0.5M;
                Assert.Equal(new byte[] { 0xFE }, EcuStandInFixture.Send(connection, (byte)EcuCommand.MapCurve, Payload(line)).Data);
                Assert.Equal(8.5M, Read(connection, (byte)EcuCommand.MapCurve).Parameter("curve_y5").ValueDivided);
                y5.Value = original;
                EcuStandInFixture.Send(connection, (byte)EcuCommand.MapCurve, Payload(line));

                // Map page 3 (cells map74..map89): the write is echoed, a negative cell reads signed.
                var page = ReadPage(connection, (byte)EcuCommand.MapTable, 3);
                Assert.Equal("map76", page[2].Key);
                page[2].Value = -7;
                var write = Payload(page, 3);
                Assert.Equal(write, EcuStandInFixture.Send(connection, (byte)EcuCommand.MapTable, write).Data);
                Assert.Equal(-7, EcuStandInFixture.Send(connection, (byte)EcuCommand.MapTable, 3).GetValue(2, 1));
                page[2].Value = 0;
                EcuStandInFixture.Send(connection, (byte)EcuCommand.MapTable, Payload(page, 3));
            }
        }

        [Fact]
        public void ARunningAdaptationCollectsPetrolPointsAtTheOperatingPointUntilStopped()
        {
            using (var connection = new EcuConnection(_ecu.PortName, 9600))
            {
                connection.Open();
                EcuStandInFixture.Send(connection, (byte)EcuCommand.Mode, (byte)Aura.Core.Services.WorkingMode.Petrol);
                Thread.Sleep(1200);
                Assert.Equal(new byte[] { 0xFE }, EcuStandInFixture.Send(connection, (byte)EcuCommand.Reset_Collected_Petrol_Points, 0x00).Data);
                var before = Read(connection, (byte)EcuCommand.ModelMapStatus).Parameter("time_on_petrol").Value;

                // [07 02] starts (MMAdaptivityProgress.Start), [07 01] stops; the reply is the status block.
                var started = EcuStandInFixture.Send(connection, (byte)EcuCommand.ModelMapStatus, (byte)MMAdaptationEnableOption.Start, (byte)MMAdaptivityProgress.Start);
                Assert.Equal((long)MMAdaptivityProgress.Start, started.GetValue(0, 1));
                Thread.Sleep(3500);
                EcuStandInFixture.Send(connection, (byte)EcuCommand.ModelMapStatus, (byte)MMAdaptationEnableOption.Start, (byte)MMAdaptivityProgress.Stopped);
                var seconds = Read(connection, (byte)EcuCommand.ModelMapStatus).Parameter("time_on_petrol").Value - before;
                var cells = PetrolPoints(connection);

                // One reading a second at idle (about 800 rpm, the first column): the time in
                // microseconds, the number of readings in the low 3 bits.
                Assert.InRange(seconds, 2, 5);
                var collected = cells.Select((x, i) => new { Value = x, Column = i % 16 }).Where(x => x.Value != 0).ToList();
                Assert.NotEmpty(collected);
                Assert.All(collected, x => Assert.Equal(0, x.Column));
                Assert.Equal(seconds, collected.Sum(x => x.Value & 7));
                Assert.All(collected, x => Assert.InRange(x.Value >> 3, 1, 50000 >> 3));

                // Stopped, nothing more is collected; [00] clears the points.
                Thread.Sleep(1200);
                Assert.Equal(cells, PetrolPoints(connection));
                Assert.Equal(new byte[] { 0xFE }, EcuStandInFixture.Send(connection, (byte)EcuCommand.Reset_Collected_Petrol_Points, 0x00).Data);
                Assert.All(PetrolPoints(connection), x => Assert.Equal(0, x));
            }
        }
    }
}
