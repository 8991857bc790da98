using System;
using System.Globalization;
using Syncfusion.UI.Xaml.Charts;
using System.Windows;

namespace Aura.Diagnostic.ViewModels
{
    /// <summary>
    /// Axis for lambda readings whose labels stop at one tenth of Maximum, so the visible range is
    /// labelled as if scaled down by ten.
    /// </summary>
    public class NumericalAxisLambda : Syncfusion.UI.Xaml.Charts.NumericalAxis
    {
        /// <summary>
        /// Generates the labels those will be rendered in visible range.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            double start = VisibleRange.Start;
            // The step is 0.5, or 2.5 when Maximum is exactly 50. For example, Maximum 50 gives
            // labels 0, 2.5 and up to below 5.
            double interval = 0.5;

            if (base.Maximum == 50)
            {
                interval = 2.5;
            }
            // The axis width is fixed at 100 on every label pass, whatever the layout asks for.
            base.Width = 100;

            // Fine labels are only added when the start lies below a tenth of the visible end.
            if (start < VisibleRange.End * 0.1)
            {
                for (; start < Maximum / 10; start += interval)
                {
                    ChartAxisLabel label = new ChartAxisLabel(start, GetActualLabelContent(start), start);
                    this.VisibleLabels.Add(label);
                }
            }
            // Major interval return
            for (; start <= Maximum/10; start += 100)
            {
                ChartAxisLabel label = new ChartAxisLabel(start, GetActualLabelContent(start), start);
                VisibleLabels.Add(label);
            }
        }

        /// <summary>
        /// Formatting the label content.
        /// </summary>
        /// <param name="position">Position of the label.</param>
        /// <returns>Returns the formatted label content.</returns>
        private object GetActualLabelContent(double position)
        {
            // Rounds to two decimals before formatting, so floating drift from repeated additions
            // does not show in the text.
            return Math.Round(position, 2).ToString(this.LabelFormat, CultureInfo.CurrentCulture);
        }
    }
}
