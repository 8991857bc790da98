// Stand-in for the ECU: the adaptation (model map) collection. While the adaptation runs (0x23
// adaptation_progress_status above 1) the unit counts the seconds on petrol and on gas and, once a
// second, collects the injection time at the operating point into the petrol (0x13) or gas (0x14)
// map: the cell of the adaptation column header (0x1F, RPM) and row header (0x20, BAR) nearest to
// the live rpm and manifold pressure; a cell holds the time in microseconds with the number of
// readings (up to 7) in its low 3 bits. Whenever the engine runs, the line calibration's points
// (0x0D petrol, 0x0E gas) are collected once a second as well.
using System;
using System.Linq;

namespace EcuStandIn
{
    internal sealed partial class EcuDevice
    {
        private const byte AdaptationStopped = 1;

        /// <summary>
        /// Sub-commands of a two-byte 0x23 write that set a collection time, and the key they set.
        /// </summary>
        private static readonly string[] CollectionTimeKeys =
        {
            null, null, null, "collect_time_on_petrol", "collect_time_on_gas", "map_collect_petrol_time", "map_collect_gas_time"
        };

        private bool IsAdaptationRunning
        {
            get
            {
                var block = _table.Block(0x23);
                var progress = block?.Find("adaptation_progress_status");
                return progress != null && block.Get(progress) > AdaptationStopped;
            }
        }

        /// <summary>
        /// [03..06, value] sets the petrol points, gas points, petrol map and gas map collection time.
        /// </summary>
        private void SetCollectionTime(byte type, byte value)
        {
            var block = _table.Block(0x23);
            var key = type < CollectionTimeKeys.Length ? CollectionTimeKeys[type] : null;
            var row = key != null ? block?.Find(key) : null;
            if (row != null)
            {
                block.Set(row, value);
            }
        }

        /// <summary>
        /// One second of a running adaptation.
        /// </summary>
        private void AdvanceAdaptation()
        {
            if (!IsAdaptationRunning || InLoader)
            {
                return;
            }

            var isGas = IsGasMode(_currentMode);
            var status = _table.Block(0x23);
            var seconds = status.Find(isGas ? "time_on_gas" : "time_on_petrol");
            if (seconds != null)
            {
                status.Set(seconds, status.Get(seconds) + 1);
            }

            var live = _table.Block(0x03);
            var columns = _table.Block(0x1F);
            var rows = _table.Block(0x20);
            if (live == null || columns == null || rows == null)
            {
                return;
            }

            RefreshLive(live);
            var rpm = Value(live, "rpm");
            var pressure = Value(live, "presscol");
            var time = Value(live, isGas ? "gas1" : "fuel1");
            if (rpm <= 0 || time <= 0)
            {
                return;
            }

            var column = Nearest(columns, rpm);
            var row = Nearest(rows, pressure);
            var page = _table.Block(isGas ? (byte)0x14 : (byte)0x13, row + 1);
            if (page == null || column >= page.Rows.Count)
            {
                return;
            }

            var cell = page.Rows[column];
            var count = Math.Min((page.Get(cell) & 7) + 1, 7);
            var microseconds = (long)Math.Round(time * 1000);
            page.Set(cell, (microseconds & ~7L) | count);
        }

        /// <summary>
        /// Once a second while the engine runs: injector 1's time and the manifold pressure into
        /// the petrol (0x0D, petrol mode) or gas (0x0E, gas mode) point of the pressure's band (16
        /// bands over the presscol range), so the n-th petrol and gas points are taken at one load.
        /// </summary>
        private void CollectLinePoint()
        {
            var isGas = IsGasMode(_currentMode);
            var live = _table.Block(0x03);
            var points = _table.Block(isGas ? (byte)0x0E : (byte)0x0D);
            var press = live.Find("presscol");
            if (InLoader)
            {
                return;
            }

            RefreshLive(live);
            var time = Value(live, isGas ? "gas1" : "fuel1");
            var pressure = Value(live, "presscol");
            var slots = points.Rows.Count / 2;
            var slot = Math.Max(0, Math.Min(slots - 1, (int)(slots * (pressure - press.Minimum) / (press.Maximum - press.Minimum))));
            if (Value(live, "rpm") > 0 && time > 0)
            {
                points.Set(points.Rows[2 * slot], Raw(points.Rows[2 * slot], time));
                points.Set(points.Rows[2 * slot + 1], Raw(points.Rows[2 * slot + 1], pressure));
            }
        }

        /// <summary>
        /// A live value in its unit (raw value over Divider).
        /// </summary>
        private static double Value(ParameterBlock block, string key)
        {
            var row = block.Find(key);
            if (row == null)
            {
                return 0;
            }

            var raw = block.Get(row);
            return row.Divider != 0 ? raw / row.Divider : raw;
        }

        /// <summary>
        /// The index of the header (in offset order) nearest to the value.
        /// </summary>
        private static int Nearest(ParameterBlock headers, double value)
        {
            var distances = headers.Rows.Select(x => Math.Abs((x.Divider != 0 ? headers.Get(x) / x.Divider : headers.Get(x)) - value)).ToList();
            return distances.IndexOf(distances.Min());
        }
    }
}
