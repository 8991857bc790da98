using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    /// <summary>
    /// A parameter shown on a round gauge (Type 1, e.g. rpm), drawn between Minimum and Maximum
    /// with Warning marking the warning zone.
    /// </summary>
    public class ClassicGaugeViewModel : ParameterViewModel
    {
        public ClassicGaugeViewModel([NotNull] IEcuParameter model)
            : base(model)
        {
        }
    }
}
