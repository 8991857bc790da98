/*
 * Prism publish/subscribe event that delivers an InvalidateEvent payload to its subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace Aura.Installation.Models
{
    public class InvalidateGridEvent : CompositePresentationEvent<InvalidateEvent>
    {

    }
}
