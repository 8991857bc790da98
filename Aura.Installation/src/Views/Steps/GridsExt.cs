/*
 * Draws a blue rectangular outline over an adorned element and changes how an SfDataGrid's cell
 * selection handles keys. Moving the adorner's rectangle triggers a redraw, and the selection
 * controller lets Enter through unhandled.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Aura.Installation.Views.Steps
{
    class FillHandleAdorner : Adorner
    {
        private Rect rect;
        private readonly VisualCollection _visualChildren;
        /// <summary>
        /// Invalidating the visual makes OnRender redraw the outline at the new rectangle.
        /// </summary>
        public Rect Rect { get => rect; set { rect = value; this.InvalidateVisual(); } }
        public FillHandleAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public FillHandleAdorner(UIElement adornedElement, Rect rect) : base(adornedElement)
        {
            Rect = rect;
            _visualChildren = new VisualCollection(this);
        }
        protected override int VisualChildrenCount
        {
            get
            {
                // The one-argument constructor leaves this collection null, so zero children are
                // reported instead of dereferencing it.
                if (_visualChildren == null)
                    return 0;

                return _visualChildren.Count;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(38, 160, 218)), 3);
            pen.Freeze();
            // With a null brush only the outline is drawn, not a filled rectangle.
            drawingContext.DrawRectangle(brush: null, pen: pen, rectangle: rect);
        }
    }
    public class GridCellSelectionControllerExt : GridCellSelectionController
    {
        public GridCellSelectionControllerExt(SfDataGrid dataGrid) : base(dataGrid)
        {
        }

        protected override void ProcessKeyDown(KeyEventArgs args)
        {
            try
            {
                // Enter skips the base controller, so the grid's default Enter handling does not
                // run and the event keeps routing.
                if (args.Key == Key.Return)
                {
                    args.Handled = false;
                    return;
                }
                // Any exception from the default key processing is discarded rather than
                // propagated.
                base.ProcessKeyDown(args);
            }
            catch
            {
            }
        }

    }
}
