/*
 * A Grid that, on render, draws a 3-pixel black line across its full width at every row boundary,
 * including the top and bottom edges.
 */
using System.Windows;
using System.Windows.Media;


namespace Aura.Installation.Resources
{
    public class BorderedGrid : System.Windows.Controls.Grid
    {
        protected override void OnRender(DrawingContext dc)
        {
            double y = 0;
            var p = new Pen(Brushes.Black, 3);
            // Freezing makes the pen unmodifiable, so WPF can share it across the draw calls.
            p.Freeze();
            foreach (System.Windows.Controls.RowDefinition rowDef in this.RowDefinitions)
            {
                dc.DrawLine(p, new Point(0, y), new Point(this.ActualWidth, y));
                y += rowDef.ActualHeight;
            }

            // Closes the last row: with rows of 20 and 30, lines fall at 0, 20 and 50; a grid with
            // no rows gets a single line at 0.
            dc.DrawLine(p, new Point(0, y), new Point(this.ActualWidth, y));

            base.OnRender(dc);
        }
    }
}
