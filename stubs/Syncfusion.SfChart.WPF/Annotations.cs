// Stand-in for Syncfusion's chart annotations: horizontal and vertical lines between two chart
// points (X1, Y1, X2, Y2 in axis values) with their stroke. They draw nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System.Windows;
    using System.Windows.Media;

    public abstract class Annotation : FrameworkElement
    {
        public object X1 { get; set; }

        public object Y1 { get; set; }
    }

    public abstract class ShapeAnnotation : Annotation
    {
        public object X2 { get; set; }

        public object Y2 { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class HorizontalLineAnnotation : ShapeAnnotation
    {
    }

    public class VerticalLineAnnotation : ShapeAnnotation
    {
    }
}
