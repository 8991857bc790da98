using System;
using System.Collections.Generic;
using System.Globalization;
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
using SQLite;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The diagnostic module's stores: the widget layout file and the oscillograph's recording.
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

        [Fact]
        public void ARecordingExportedAsCsvImportsBackUnderItsKeys()
        {
            var file = Path.GetTempFileName();
            var log = new DiagnosticLog { Comment = "timestamp;rpm;lambda" };
            log.AddPoint(new[] { 812m, 0.45m }, 0.31);
            log.AddPoint(new[] { 830m, 0.9m }, 0.62);
            log.Save(file);

            var imported = new DiagnosticLog();
            imported.Load(file);
            // As the oscillograph's import: the header names the columns, each entry its values.
            var keys = imported.Comment.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();
            var lambda = imported.Data.Select(x => decimal.Parse(x.Data.Split(';')[keys.IndexOf("lambda")], CultureInfo.InvariantCulture));

            Assert.Equal(new[] { 0.31, 0.62 }, imported.Data.Select(x => x.Index));
            Assert.Equal(new[] { 0.45m, 0.9m }, lambda);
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
            using (var db = new SQLiteConnection(Databases.ReferencePath))
            {
                var code = (byte)command;
                return db.Table<EcuParameter>().Where(x => x.Command == code).ToList().Cast<IEcuParameter>().ToList();
            }
        }

        /// <summary>
        /// Sends the poll's request and puts each row's value in place, as EcuControlService.GetParameters does.
        /// </summary>
        private static Dictionary<string, decimal> Poll(EcuConnection connection, EcuCommand command, List<IEcuParameter> rows, params byte[] payload)
        {
            var response = EcuStandInFixture.Send(connection, (byte)command, payload);
            foreach (var row in rows.Where(x => response.CanGetValue(x.Index, x.Size)))
            {
                row.Value = response.GetValue(row.Index, row.Size);
            }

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
                var firstCorrection = Poll(connection, EcuCommand.GetCorrection, corrections)["voltage"];
                Thread.Sleep(1500);
                var second = Poll(connection, EcuCommand.GetStatusData, status);
                var secondCorrection = Poll(connection, EcuCommand.GetCorrection, corrections)["voltage"];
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
                Assert.NotEqual(firstCorrection, secondCorrection);
                Assert.True(Enum.IsDefined(typeof(WorkingMode), mode.CurrentWorkingMode));
                Assert.All(errorStatuses.Values, x => Assert.True(Enum.IsDefined(typeof(ErrorStatus), (int)x)));
            }
        }
    }
}
