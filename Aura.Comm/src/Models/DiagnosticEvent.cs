/*
 * Prism event whose bool reports whether a diagnostic tick queried the device.
 */
using Microsoft.Practices.Prism.Events;

namespace Aura.Comm.Models
{
    public class DiagnosticEvent : CompositePresentationEvent<bool>
    {
    }
}
