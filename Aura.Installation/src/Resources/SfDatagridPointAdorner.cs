/*
 * Overlays a Syncfusion SfDataGrid with one black dot outlined in red, at a position given as
 * fractions of the area below the header row and right of the first column. Setting Point stores
 * the value and requests a redraw through the application dispatcher, and OnRender then maps the
 * fractions to pixels.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;

namespace Aura.Installation.Resources
{
    internal class SfDatagridPointAdorner : Adorner
    {
        public SfDatagridPointAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        private Point _point;

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // Only the exact origin draws no dot; any other fraction pair is drawn.
                if (Point.X == 0)
                    if (Point.Y == 0)
                        return;
                
                var adorned = this.AdornedElement as SfDataGrid;
                if (adorned != null)
                {
                    var pen = new Pen(Brushes.Red, 2);
                    var brush = Brushes.Black;
                    // X spans the width right of the first column: with width 500 and first column
                    // 100, X = 0.5 gives 400*0.5 + 100 = 300.
                    var dblX = (adorned.ActualWidth - adorned.Columns[0].ActualWidth) * Point.X + adorned.Columns[0].ActualWidth;
                    // Y spans the height below one RowHeight: with height 300 and RowHeight 20, Y
                    // = 0.25 gives 280*0.25 + 20 = 90.
                    var dblY = (adorned.ActualHeight - adorned.RowHeight) * Point.Y + adorned.RowHeight;
                    var point = new Point((int) dblX, (int) dblY);

                    drawingContext.DrawEllipse(brush, pen, point, 4, 4);
                }               
            }
            catch (Exception)
            {
                // Any error, such as indexing Columns when the grid has none, skips the dot, and
                // base rendering still runs.
                return;
            }
            finally
            {
                base.OnRender(drawingContext);
            }
        }

        public Point Point
        {
            get { return _point; }
            set
            {
                _point = value;
                // Invoke runs InvalidateVisual on the UI thread and waits for it, so the setter
                // can be called from another thread.
                Application.Current.Dispatcher.Invoke(new Action(InvalidateVisual));
            }
        }
    }
}
