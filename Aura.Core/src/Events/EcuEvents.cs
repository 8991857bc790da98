namespace Aura.Core.Events
{
    using Aura.Core.Common.Interfaces;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// A unit was connected (or reset) and its data should be read again. Published with null.
    /// </summary>
    public class EcuConnectedEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The link to the unit was closed or lost. Published with null.
    /// </summary>
    public class EcuDisconnecedEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The state shown in the status bar changed.
    /// </summary>
    public class EcuConnectionStateEvent : CompositePresentationEvent<EcuConnectionStateArgs>
    {
    }

    public class EcuConnectionStateArgs
    {
        public IEcuConnection Connection { get; set; }

        public bool? EngineState { get; set; }

        public int SignalQuality { get; set; }

        public string WorkingMode { get; set; }
    }
}
