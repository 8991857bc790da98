using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aura.Comm.Models.ECU;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.Services;
using Aura.Diagnostic.ViewModels;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The diagnostic module's widget layout file.
    /// </summary>
    public class DiagnosticTests
    {
        [Fact]
        public void WidgetSettingsWrittenToWsXmlReadBackPerScreen()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ws.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var settings = new ThreadSafeObservableCollection<WidgetSetting>
            {
                new WidgetSetting { Type = "DiagnosticViewModel", Key = "presscol", IsVisible = false, Order = 1 },
                new WidgetSetting { Type = "DiagnosticViewModel", Key = "volt", IsVisible = true, Order = 0 },
                new WidgetSetting { Type = null, Key = "rpm", IsVisible = true, Order = 2 },
                new WidgetSetting { Type = "OscillographViewModel", Key = "gasavg", IsVisible = false }
            };

            settings.SerializeObjectToFile(file);
            var loaded = (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), file);

            Assert.Contains("type=\"DiagnosticViewModel\"", File.ReadAllText(file));
            Assert.Equal(
                settings.Select(x => string.Join("|", x.Type, x.Key, x.IsVisible, x.Order)),
                loaded.Select(x => string.Join("|", x.Type, x.Key, x.IsVisible, x.Order)));
            Assert.Equal(new[] { "presscol", "volt" }, loaded.Where(x => x.Type == "DiagnosticViewModel").Select(x => x.Key));
            Assert.Null(loaded.Single(x => x.Key == "rpm").Type);
        }
    }

    [Collection("ECU")]
    public class DiagnosticPollTests
    {
        private readonly EcuStandInFixture _ecu;

        public DiagnosticPollTests(EcuStandInFixture ecu)
        {
            _ecu = ecu;
        }

        private static List<IEcuParameter> Rows(EcuCommand command)
        {
            return Databases.Rows((byte)command).Cast<IEcuParameter>().ToList();
        }

        /// <summary>
        /// Sends the poll's request and puts each row's value in place, as EcuControlService.GetParameters does.
        /// </summary>
        private static Dictionary<string, decimal> Poll(EcuConnection connection, EcuCommand command, List<IEcuParameter> rows, params byte[] payload)
        {
            var response = EcuStandInFixture.Send(connection, (byte)command, payload);
            EcuStandInFixture.Fill(response, rows);

            return rows.ToDictionary(x => x.Key, x => x.ValueDivided);
        }

        [Fact]
        public void TheLivePollParsesIntoTheDashboardsKeysAndMoves()
        {
            using (var connection = new EcuConnection(_ecu.PortName, 9600))
            {
                connection.Open();
                var status = Rows(EcuCommand.GetStatusData);
                var corrections = Rows(EcuCommand.GetCorrection);
                var errors = Rows(EcuCommand.GetErrorsStatus);

                var first = Poll(connection, EcuCommand.GetStatusData, status);
                Thread.Sleep(1500);
                var second = Poll(connection, EcuCommand.GetStatusData, status);
                var correction = Poll(connection, EcuCommand.GetCorrection, corrections);
                var request = connection.CreateRequest();
                request.Command = (byte)EcuCommand.Mode;
                var mode = new WorkingModeInfo(request.SendRequest(0x00));
                var errorStatuses = Poll(connection, EcuCommand.GetErrorsStatus, errors, 0x00);

                // The gauge (rpm) and the sensor widgets of the dashboard, each within its range.
                var dashboard = new[] { "rpm", "presscol", "pressvap", "volt", "tempvap", "tempgas", "lambda" };
                foreach (var key in dashboard)
                {
                    var row = status.Parameter(key);
                    Assert.InRange(second[key], row.Minimum, row.Maximum);
                }

                Assert.Contains(dashboard, x => first[x] != second[x]);
                Assert.Contains("voltage", correction.Keys);
                Assert.True(Enum.IsDefined(typeof(WorkingMode), mode.CurrentWorkingMode));
                Assert.All(errorStatuses.Values, x => Assert.True(Enum.IsDefined(typeof(ErrorStatus), (int)x)));
            }
        }
    }
}
