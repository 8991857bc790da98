/*
 * View model for one injector parameter that starts collapsed with OverHideWidth at zero. It adds
 * layout values (margin, widths) that raise change notifications, and an injector number derived
 * from the model's Id. Each read of Value first sets IsPartialHighlight from the lowest bit of the
 * model's raw value, then returns the base value. The highlight is therefore refreshed as a side
 * effect of every read, including the re-read triggered by Refresh.
 */
using System.Windows;
using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    public class FuelInjectorViewModel : ParameterViewModel
    {
        private double _overHideWidth;

        private Thickness _progressBarMargin = new Thickness(-1, 0, 0, 0);

        private double _progressBarWidth = 350;

        private double _extendedWidth;

        public FuelInjectorViewModel([NotNull] IEcuParameter model)
            : base(model)
        {
            Visibility = Visibility.Collapsed;
            OverHideWidth = 0;
        }

        public int InjectorNumber
        {
            get
            {
                // Subtracts 8 from the parameter Id, so Id 9 gives injector number 1. Ids of 8 or
                // below give zero or negative numbers.
                return Model.Id - 8;
            }
        }

        public Thickness ProgressBarMargin
        {
            get { return _progressBarMargin; }
            set
            {
                _progressBarMargin = value;
                OnPropertyChanged(()=>ProgressBarMargin);
            }
        }

        public double ProgressBarWidth
        {
            get { return _progressBarWidth; }
            set
            {
                _progressBarWidth = value;
                OnPropertyChanged(() => ProgressBarWidth);
            }
        }

        public double OverHideWidth
        {
            get { return _overHideWidth; }
            set {
                _overHideWidth = value;
                OnPropertyChanged(()=>OverHideWidth);
            }
        }

        public double ExtendedWidth
        {
            get {
                return _extendedWidth;
            }
            set {
                _extendedWidth = value;
                OnPropertyChanged(()=> ExtendedWidth);
            }
        }

        /// <summary>
        /// This auto-property raises no change notification, unlike IsSwitching in
        /// GasInjectorViewModel. A binding does not see changes made after it first reads the
        /// value.
        /// </summary>
        public bool IsSwitching { get; set; }

        public override decimal Value
        {
            get
            {
                ValidateEnrichment(Model.Value);
                return base.Value;
            }

            set
            {
                base.Value = value;
            }
        }

        private void ValidateEnrichment(long value) {
            // Only bit 0 counts: a raw value of 5 sets the flag and 4 clears it. A negative value
            // such as -1 also sets it, because its lowest two's-complement bit is 1.
            IsPartialHighlight = (value & 1) == 1;
        }
    }
}
