using Aura.Core.Models;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// An injector type of the catalogue (pdsvarst.db GasInjector) as an entry of the injector
    /// choice: the combo boxes show its title and select it by Id.
    /// </summary>
    public class GasInjectorTypeViewModel
    {
        public GasInjectorTypeViewModel(GasInjector model)
        {
            Model = model;
        }

        public GasInjector Model { get; }

        public long Id
        {
            get { return Model.Id; }
        }

        public bool IsActive
        {
            get { return Model.IsActive; }
        }

        public override string ToString()
        {
            return Model.Title;
        }
    }
}
