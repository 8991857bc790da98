/*
 * Overlays a WPF DataGrid with one black dot outlined in red, at a position given as fractions of
 * the grid's width and height. Setting Point stores the value and requests a redraw through the
 * application dispatcher, and OnRender then scales the fractions to pixels.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Aura.Installation.Resources
{
    internal class DatagridPointAdorner : Adorner
    {
        public DatagridPointAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        private Point _point;

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // Only the exact origin draws no dot; (0, 0.5) is still drawn.
                if (Point.X == 0)
                    if (Point.Y == 0)
                        return;

                var adorned = this.AdornedElement as System.Windows.Controls.DataGrid;
                if (adorned != null)
                {
                    var pen = new Pen(Brushes.Red, 2);
                    var brush = Brushes.Black;
                    // Point holds fractions: X = 0.5 on a 400-wide grid gives 200, and the result
                    // is truncated to whole pixels below.
                    var dblX = (adorned.ActualWidth*Point.X);
                    var dblY = (adorned.ActualHeight*Point.Y);
                    var point = new Point((int)dblX, (int)dblY);

                    drawingContext.DrawEllipse(brush, pen, point, 4, 4);
                }
            }
            catch (Exception)
            {
                // Any drawing error is swallowed without a dot, and the finally block still runs
                // base rendering.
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
