using System.Windows;
using System.Windows.Media;

namespace Aura.Core.Attached
{
    /// <summary>
    /// Icon of a control (a navigation button), shown by the control's template.
    /// </summary>
    public static class ControlImage
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.RegisterAttached(
            "Image", typeof(ImageSource), typeof(ControlImage), new PropertyMetadata(null));

        public static void SetImage(DependencyObject element, ImageSource value)
        {
            element.SetValue(ImageProperty, value);
        }

        public static ImageSource GetImage(DependencyObject element)
        {
            return (ImageSource)element.GetValue(ImageProperty);
        }
    }
}
