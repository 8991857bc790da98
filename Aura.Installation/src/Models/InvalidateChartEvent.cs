/*
 * Prism publish/subscribe event whose subscribers receive an InvalidateType payload.
 */
using Microsoft.Practices.Prism.Events;

namespace Aura.Installation.Models
{
    public class InvalidateChartEvent : CompositePresentationEvent<InvalidateType>
    {
    }
}
