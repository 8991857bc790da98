/*
 * Presents the first two map rows as chart points, taking X from the first row and Y from the
 * second, paired cell by cell. At least two rows are needed, and the Y row needs at least as many
 * cells as the X row. Because enumeration reads the cells afresh each time, later cell edits show
 * up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aura.Installation.Models.Correction
{
    public class MapRowDataPointCollection : IEnumerable<OxyPlot.DataPoint>
    {
        public MapRowDataPointCollection(IEnumerable<MapRow> rows)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            XRow = rows.ElementAt(0);
            YRow = rows.ElementAt(1);

            XRow.Parent = this;
            YRow.Parent = this;
        }

        public MapRow YRow { get; set; }

        public MapRow XRow { get; set; }

        public IEnumerator<OxyPlot.DataPoint> GetEnumerator()
        {
            for (int i = 0; i < XRow.Cells.Count; i++)
            {
                var xcell = XRow.Cells[i];
                var ycell = YRow.Cells[i];
                yield return new OxyPlot.DataPoint((double)xcell.Value, (double)ycell.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
