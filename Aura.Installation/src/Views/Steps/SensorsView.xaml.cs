using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Sensors step: MAP, lambda, level sensor and its levels, RPM signal and sensitivity, live
    /// tank level and tank times.
    /// </summary>
    public partial class SensorsView : StepView
    {
        public SensorsView()
        {
            InitializeComponent();
        }

        protected override StepViewModel OnCreateViewModel()
        {
            return new SensorsStepViewModel();
        }
    }
}
