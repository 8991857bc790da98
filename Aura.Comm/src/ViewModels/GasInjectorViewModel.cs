/*
 * View model for one injector parameter that starts collapsed and notifies when IsSwitching
 * changes. On every read of Value it first sets IsPartialHighlight from the lowest bit of the
 * model's raw value, then returns the base value.
 */
using System.Windows;
using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    public class GasInjectorViewModel : ParameterViewModel
    {
        private bool _isSwitching;

        public GasInjectorViewModel([NotNull] IEcuParameter model)
            : base(model)
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsSwitching {
            get {
                return _isSwitching;
            }
            set {
                _isSwitching = value;
                OnPropertyChanged(()=>IsSwitching);
            }
        }

        public override decimal Value
        {
            get
            {
                ValidateExtraInjection(Model.Value);
                return base.Value;
            }

            set
            {
                base.Value = value;
            }
        }

        private void ValidateExtraInjection(long value) {
            // An odd raw value such as 3 sets the flag and an even one such as 2 clears it.
            IsPartialHighlight = (value & 1) == 1;
        }
    }
}
