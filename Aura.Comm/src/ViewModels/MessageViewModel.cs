/*
 * Holds the event aggregator and ECU control service passed to its second constructor. The
 * parameterless constructor leaves both null.
 */
using Aura.Core.MVVM;
using Aura.Core.Services;
using Microsoft.Practices.Prism.Events;

namespace Aura.Comm.ViewModels
{
    public class MessageViewModel : AuraViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        public IEcuControlService EcuControlService { get; private set; }

        public MessageViewModel()
        {
            
        }

        public MessageViewModel(IEventAggregator eventAggregator, IEcuControlService controlService)
        {
            _eventAggregator = eventAggregator;
            EcuControlService = controlService;
        }
    }
}
