/*
 * Draws a single marker dot over a FastGridControl at a position given as fractions of the grid's
 * area. Setting Point stores the value and asks WPF to re-render through the application
 * dispatcher. OnRender then maps the fractions into pixels beyond the first cell's width and
 * height.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using FastWpfGrid;

namespace Aura.Installation.Resources.Adorners
{
    internal class FastWpfGridPointAdorner : Adorner
    {
        private Point _point;

        public FastWpfGridPointAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // A Point of exactly (0, 0) means no marker, so nothing is drawn.
                if (Point.X == 0)
                    if (Point.Y == 0)
                        return;
                var fastGridControl = AdornedElement as FastGridControl;
                if (fastGridControl != null)
                    if (fastGridControl.IsVisible)
                    {
                        var pen = new Pen(Brushes.Red, 2);
                        var brush = Brushes.Black;
                        // X = 0 maps to the right edge of the first column and X = 1 to the full
                        // width; for example, width 500, CellWidth 100 and X = 0.5 give 400 × 0.5
                        // + 100 = 300.
                        var actualPoint = (fastGridControl.ActualWidth - fastGridControl.CellWidth) * Point.X +
                                          fastGridControl.CellWidth;
                        var realPoint = (fastGridControl.ActualHeight - fastGridControl.CellHeight) * Point.Y +
                                        fastGridControl.CellHeight;
                        // The int casts truncate the coordinates to whole pixels.
                        var pt0 = new Point((int) actualPoint, (int) realPoint);
                        // A black dot of radius 4 with a 2-pixel red outline.
                        drawingContext.DrawEllipse(brush, pen, pt0, 4, 4);
                    }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Runs inside finally, so the base rendering happens even if the marker drawing
                // throws.
                base.OnRender(drawingContext);
            }
        }

        public Point Point
        {
            get { return _point; }
            set
            {
                _point = value;
                // Invalidation goes through Dispatcher.Invoke, so Point can be set from a non-UI
                // thread; Invoke waits until InvalidateVisual has run.
                Application.Current.Dispatcher.Invoke(new Action(InvalidateVisual));
            }
        }
    }
}
