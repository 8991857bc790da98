namespace Aura.Core.Events
{
    using Aura.Core.Models;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// A driver profile was loaded (or reloaded) as the current one. Published with that profile.
    /// </summary>
    public class DriverProfileChanged : CompositePresentationEvent<DriverProfile>
    {
    }
}
