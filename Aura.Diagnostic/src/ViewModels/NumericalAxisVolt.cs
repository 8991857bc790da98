using System;
using System.Globalization;
using Syncfusion.UI.Xaml.Charts;

namespace Aura.Diagnostic.ViewModels
{
    /// <summary>
    /// Axis for voltage readings with a label every 2 units across the visible range.
    /// </summary>
    public class NumericalAxisVolt : Syncfusion.UI.Xaml.Charts.NumericalAxis
    {
        /// <summary>
        /// Generates the labels those will be rendered in visible range.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            double start = VisibleRange.Start;

            base.Width = 100;
            // A negative start is stepped up by 2 until it is no longer negative. For example, -3
            // becomes 1, so labels stay on the same grid of 2 from the original start.
            if(start < 0)
            {
                for (; start < 0; start += 2)
                {
                }
            }
            // Includes VisibleRange.End itself when the grid lands exactly on it.
            for (; start <= VisibleRange.End; )
            {
                ChartAxisLabel label = new ChartAxisLabel(start, GetActualLabelContent(start), start);
                start += 2;
                this.VisibleLabels.Add(label);
            }
        }

        /// <summary>
        /// Formatting the label content.
        /// </summary>
        /// <param name="position">Position of the label.</param>
        /// <returns>Returns the formatted label content.</returns>
        private object GetActualLabelContent(double position)
        {
            return Math.Round(position, 2).ToString(this.LabelFormat, CultureInfo.CurrentCulture);
        }
    }
}
