namespace Aura.Comm.Resources
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RatingControl.xaml
    /// </summary>
    public partial class RatingControl : UserControl
    {
        /// <summary>
        /// The RatingValue property.
        /// </summary>
        public static readonly DependencyProperty RatingValueProperty = DependencyProperty.Register(nameof(RatingValue), typeof(int), typeof(RatingControl), new UIPropertyMetadata(0));

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingControl"/> class.
        /// </summary>
        public RatingControl()
        {
            // Loads the XAML, which names this control "ratingControl" so markup inside it can
            // bind to RatingValue by element name.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets RatingValue.
        /// </summary>
        public int RatingValue
        {
            // Binding and styles write the dependency property directly and never pass through
            // this wrapper, so any validation or side effect added here is skipped; put such logic
            // in the property metadata callbacks instead.
            get { return (int)this.GetValue(RatingValueProperty); }
            set { this.SetValue(RatingValueProperty, value); }
        }
    }
}
