using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Installation.Models.Correction;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The correction maps' chart, through the models the correction step uses (the tilting and
    /// the support-pressure calculation work on CorrectionViewModel, which does not load under
    /// Mono).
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
        public void TheChartPairsEachAxisCellWithItsCorrection()
        {
            // The pressure table: BAR (Divider 100) over % (whole numbers).
            var axis = Row((byte)EcuCommand.Temperature, 0, 80, 100, 150, 200);
            var correction = Row((byte)EcuCommand.Temperature, 16, 10, 0, -5, -12);
            var points = new MapRowDataPointCollection(new[] { axis, correction }).ToList();

            Assert.Equal(new[] { 0.8, 1.0, 1.5, 2.0 }, points.Select(x => x.X));
            Assert.Equal(new[] { 10.0, 0, -5, -12 }, points.Select(x => x.Y));
            Assert.Same(axis, correction.Cells[0].Row.Parent.XRow);
        }
    }
}
