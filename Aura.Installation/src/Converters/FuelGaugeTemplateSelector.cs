/*
 * Picks a data template for a gas level sensor type item: a Title containing "software" in any
 * letter case gets SoftwareTypeTemplate, and anything else, including null, other item types and
 * empty titles, gets DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Aura.Core.Models;

namespace Aura.Installation.Converters
{
    internal class FuelGaugeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SoftwareTypeTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var val = item as GasLevelSensorType;
            if (string.IsNullOrEmpty(val?.Title)) return DefaultTemplate;
            return val.Title.ToLower().Contains("software") ? SoftwareTypeTemplate : DefaultTemplate;
        }
    }
}
