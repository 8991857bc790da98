using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The configuration and sensors steps' choices and an injector's catalogue data, read from
    /// pdsvarst.db through ParameterTypeService as the steps read them.
    /// </summary>
    public class ConfigurationLookupTests
    {
        private static long Default(string key)
        {
            return Databases.Rows(0x08).Concat(Databases.Rows(0x09)).Concat(Databases.Rows(0x0A)).Cast<IEcuParameter>().ToList().Parameter(key).Value;
        }

        [Fact]
        public void EveryChoiceListHasTheRowOfItsParametersDefault()
        {
            // Matched as the steps match them: on Id (gas, engine, level sensor, lambda) or Value.
            Assert.Contains(ParameterTypeService.GasTypes, x => x.Id == Default("gas_type"));
            Assert.Contains(ParameterTypeService.EngineTypes, x => x.Id == Default("engine_type"));
            Assert.Contains(ParameterTypeService.GasLevelSensorTypes, x => x.Id == Default("level_sensor_type"));
            Assert.Contains(ParameterTypeService.LambdaTypes, x => x.Id == Default("lambda_type"));
            Assert.Contains(ParameterTypeService.MapTypes, x => x.Value == Default("map_type"));
            Assert.Contains(ParameterTypeService.RpmDivisorTypes, x => x.Value == Default("rpm_divisor"));
            Assert.Contains(ParameterTypeService.SignalWireTypes, x => x.Value == Default("signal_wire"));
            Assert.NotEmpty(ParameterTypeService.InjectionTypes);

            // "Off" is the row with Id 1 of the lists the configuration step switches off.
            Assert.Contains(ParameterTypeService.ExtraImpulsTypes, x => x.Id == 1 && x.Value == Default("extra_impuls"));
            Assert.Contains(ParameterTypeService.ExtraInfluenceTypes, x => x.Value == Default("extra_influence"));
            Assert.Contains(ParameterTypeService.ConditionDelayTime, x => x.Id == 1 && x.Value == Default("condition_delay_time"));
            Assert.Contains(ParameterTypeService.DelayTimesAfterReductor, x => x.Id == 1 && x.Value == Default("delaytimeafterreducer"));
            Assert.Contains(ParameterTypeService.FuelOverlapCounter, x => x.Id == 1 && x.Value == Default("fueloverlap"));

            // The sensitivity search walks the table upwards; the default bytes have their row.
            var sensitivity = ParameterTypeService.RpmSensitivityTable.ToList();
            Assert.Equal(sensitivity.Select(x => x.Value).OrderBy(x => x), sensitivity.Select(x => x.Value));
            Assert.Contains(sensitivity, x => x.OldByte == Default("rpm_sensitivity") && x.NewByte == Default("RPM_Sensitivity2"));
            Assert.Contains(sensitivity, x => x.FwVersion == null);

            // The levels of every sensor type fall from HH to LL, as the sensors step validates.
            Assert.All(ParameterTypeService.GasLevelSensorTypes, x => Assert.True(
                x.ValueHH > x.ValueHM && x.ValueHM > x.ValueMM && x.ValueMM > x.ValueML && x.ValueML > x.ValueLL));
        }

        [Fact]
        public void AnInjectorsMapHeadersAndCorrectionFillTheParametersOfItsType()
        {
            var cells = Databases.Rows(0x1B);
            var columns = Databases.Rows(0x19);
            var rows = Databases.Rows(0x1A);
            var temperatures = Databases.Rows(0x0F);
            var injectors = ParameterTypeService.Injectors.ToList();
            Assert.NotEmpty(injectors);

            foreach (var injector in injectors)
            {
                // As ConfigurationViewModel.OnInjectorChanged: CellN by reflection into map{41 + N}.
                var map = ParameterTypeService.GetMap(injector.MapTableId);
                Assert.NotNull(map);
                for (var i = 1; i < 257; i++)
                {
                    var value = (int)map.GetType().GetProperties().Single(x => x.Name == "Cell" + i).GetValue(map, null);
                    Assert.Contains(cells, x => x.Key == "map" + (41 + i));
                    Assert.InRange(value, -50, 50);
                }

                var mc = ParameterTypeService.GetMapColumns(map);
                var headers = new[] { mc.Col1, mc.Col2, mc.Col3, mc.Col4, mc.Col5, mc.Col6, mc.Col7, mc.Col8, mc.Col9, mc.Col10, mc.Col11, mc.Col12, mc.Col13, mc.Col14, mc.Col15, mc.Col16 };
                Assert.Equal(Enumerable.Range(1, 16).Select(x => "map" + x), columns.Select(x => x.Key));
                Assert.All(headers, x => Assert.InRange(x * 100, 600, 9000));
                Assert.Equal(headers.OrderBy(x => x), headers);

                var mr = ParameterTypeService.GetMapRows(map);
                var times = new[] { mr.Row1, mr.Row2, mr.Row3, mr.Row4, mr.Row5, mr.Row6, mr.Row7, mr.Row8, mr.Row9, mr.Row10, mr.Row11, mr.Row12, mr.Row13, mr.Row14, mr.Row15, mr.Row16 };
                Assert.Equal(Enumerable.Range(17, 16).Select(x => "map" + x), rows.Select(x => x.Key));
                Assert.Equal(10, times[0]);
                Assert.Equal(times.Distinct().OrderBy(x => x), times);

                // Row Id 1 (the axis, Temp1..16) first, then the injector's own corrections.
                var correction = ParameterTypeService.GetCorrection(injector).ToList();
                Assert.Equal(new[] { 1, injector.CorrectionTableId }, correction.Select(x => x.Id));
                Assert.Contains(temperatures, x => x.Key == "Temp16");
                Assert.Contains(temperatures, x => x.Key == "Tempcorr16");
                Assert.InRange(correction[1].Col16, -50, 50);
            }

            Assert.Null(ParameterTypeService.GetMapColumns(null));
            Assert.Null(ParameterTypeService.GetMap(-1));
        }
    }

    /// <summary>
    /// The stand-in's errors, counters, actions and freeze frames, parsed through the program's
    /// parameter classes as the diagnostic errors step reads them.
    /// </summary>
    [Collection("ECU")]
    public class DiagnosticErrorTests
    {
        private const byte LowVoltage = (byte)DiagnosticError.lowvoltage;

        private readonly EcuStandInFixture _ecu;

        public DiagnosticErrorTests(EcuStandInFixture ecu)
        {
            _ecu = ecu;
        }

        /// <summary>
        /// The rows' values in the reply by key.
        /// </summary>
        private static Dictionary<string, decimal> Parse(IEcuResponse response, List<EcuParameter> rows)
        {
            EcuStandInFixture.Fill(response, rows);

            return rows.ToDictionary(x => x.Key, x => x.ValueDivided);
        }

        /// <summary>
        /// Back to the new unit's state: its one active error (low voltage, a warning).
        /// </summary>
        private static EcuConnection OpenFresh(string port)
        {
            var connection = new EcuConnection(port, 9600);
            connection.Open();
            TgStreamInputPacket.Timeout = 3000;
            try
            {
                EcuStandInFixture.Send(connection, 0x11);
            }
            finally
            {
                TgStreamInputPacket.Timeout = 600;
            }

            return connection;
        }

        [Fact]
        public void TheErrorListGivesEachErrorItsStatusCounterAndAction()
        {
            using (var connection = OpenFresh(_ecu.PortName))
            {
                var codes = EcuStandInFixture.Send(connection, (byte)EcuCommand.DiagnosticErrors, 0x00).Data.Where(x => x != 0).ToList();
                var statuses = Parse(EcuStandInFixture.Send(connection, (byte)EcuCommand.ErrorStatus, 0x00), Databases.Rows(0xF3));
                var counters = Parse(EcuStandInFixture.Send(connection, (byte)EcuCommand.CounterStatus, 0x00), Databases.Rows(0xF4));
                var actions = Parse(EcuStandInFixture.Send(connection, (byte)EcuCommand.DiagnosticCodeAction), Databases.Rows(0xF5));

                Assert.Equal(new[] { (int)DiagnosticError.lowvoltage }, codes.Select(x => (int)x));
                Assert.Equal((decimal)ErrorStatus.enstatuswarning, statuses["lowvoltage"]);
                Assert.Equal((decimal)ErrorStatus.enstatusok, statuses["gasleakage"]);
                Assert.Equal(1, counters["lowvoltage"]);
                Assert.All(actions.Values, x => Assert.Equal((decimal)ActionStatus.enActionNoAction, x));

                // An action written in the settings window reads back; [01] resets the actions.
                var rows = Databases.Rows(0xF5);
                rows.Parameter("lowvoltage").Value = (long)ActionStatus.enActionG2P_Once;
                Assert.Equal(new byte[] { 0xFE }, EcuStandInFixture.Send(connection, 0xF5, rows.Select(x => (byte)x.Value).ToArray()).Data);
                Assert.Equal((decimal)ActionStatus.enActionG2P_Once, Parse(EcuStandInFixture.Send(connection, 0xF5), Databases.Rows(0xF5))["lowvoltage"]);
                EcuStandInFixture.Send(connection, 0xF5, 0x01);
                Assert.Equal((decimal)ActionStatus.enActionNoAction, Parse(EcuStandInFixture.Send(connection, 0xF5), Databases.Rows(0xF5))["lowvoltage"]);
            }
        }

        [Fact]
        public void AnErrorsFreezeFrameParsesIntoTheLiveKeysAndGoesWithTheClearedErrors()
        {
            using (var connection = OpenFresh(_ecu.PortName))
            {
                var live = Databases.Rows(0x03);
                var frame = Parse(EcuStandInFixture.Send(connection, (byte)EcuCommand.FreezeFrame, LowVoltage), Databases.Rows(0xF7));

                Assert.Equal(LowVoltage, frame["error_code"]);
                foreach (var key in new[] { "rpm", "presscol", "pressvap", "volt", "tempgas", "tempvap" })
                {
                    var row = live.Parameter(key);
                    Assert.InRange(frame[key], row.Minimum, row.Maximum);
                }

                // No frame: a two-byte reply.
                Assert.Equal(2, EcuStandInFixture.Send(connection, (byte)EcuCommand.FreezeFrame, (byte)DiagnosticError.gasleakage).Data.Count);

                // Clearing the errors (0xF3 [01]) drops them and their frames; the counters stay.
                Assert.Equal(new byte[] { 0xFE }, EcuStandInFixture.Send(connection, (byte)EcuCommand.ErrorStatus, 0x01).Data);
                Assert.Equal(new byte[] { 0x00 }, EcuStandInFixture.Send(connection, (byte)EcuCommand.DiagnosticErrors, 0x00).Data);
                Assert.Equal(2, EcuStandInFixture.Send(connection, (byte)EcuCommand.FreezeFrame, LowVoltage).Data.Count);
                Assert.Equal(1, Parse(EcuStandInFixture.Send(connection, (byte)EcuCommand.CounterStatus, 0x00), Databases.Rows(0xF4))["lowvoltage"]);
            }
        }
    }
}
