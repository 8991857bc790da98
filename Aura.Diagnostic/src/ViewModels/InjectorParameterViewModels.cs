/*
 * Two parameter view models tied to a DiagnosticBaseViewModel parent. The timing one holds its
 * value, fuel widget height and frozen average, and can hand its highlight to a delegate. It reads
 * the injector count and the "fuelavg" parameter from the parent. The control one exposes the
 * parent's injector buttons.
 */
using System;
using System.Collections;
using System.Linq;
using Aura.Comm.ViewModels;
using Aura.Core.Common.Interfaces;

namespace Aura.Diagnostic.ViewModels
{
	public class InjectorTimingParameterViewModel : ParameterViewModel
	{
		private decimal? _value;
		public DiagnosticBaseViewModel Parent { get; private set; }
        private double _fuelWidgetHeight = 70;
        private decimal _frozenFuelAvgValue = 0.00m;
		
        public InjectorTimingParameterViewModel(IEcuParameter model, DiagnosticBaseViewModel parent) : base(model)
		{
			Parent = parent;
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));
		}

        public double FuelWidgetHeight
        {
            get { return _fuelWidgetHeight; }
            set
            {
                _fuelWidgetHeight = value;
                OnPropertyChanged(() => FuelWidgetHeight);
            }
        }

        public decimal FrozenFuelAvgValue
        {
            get { return _frozenFuelAvgValue; }
            set
            {
                _frozenFuelAvgValue = value;
                OnPropertyChanged(() => FrozenFuelAvgValue);
            }
        }

		public override decimal Value
		{
			get
			{
				// Null and zero both read as 0, and each such read raises a change for
				// IsPartialHighlight.
				if (_value.HasValue && _value != 0)
					return _value.Value;
				OnPropertyChanged(() => IsPartialHighlight);
				return 0;
			}
			set
			{
				_value = value;
				OnPropertyChanged(() => Value);
				OnPropertyChanged(() => IsPartialHighlight);
			}
		}
		public override bool IsPartialHighlight
		{
			// While a PartialHighlight delegate is set, it decides the value on read. A value
			// written through the setter still goes to the base and is shadowed until the delegate
			// is cleared.
			get { return PartialHighlight == null ? base.IsPartialHighlight : PartialHighlight(); }
			set { base.IsPartialHighlight = value; }
		}
		public Func<bool> PartialHighlight { get; set; }

		public long InjectorCount => Parent.InjectorCount;
		/// <summary>
		/// The lookup runs on every read and gives null when the parent has no "fuelavg" parameter.
		/// </summary>
		public ParameterViewModel FuelAvgParameter => Parent.DiagnosticViewModels.FirstOrDefault(x => x.Key == "fuelavg");
	}

	public class InjectorControlParameterViewModel : ParameterViewModel
	{
		public DiagnosticBaseViewModel Parent { get; private set; }
		public InjectorControlParameterViewModel(IEcuParameter model, DiagnosticBaseViewModel parent) : base(model)
		{
			Parent = parent;
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));
		}
		/// <summary>
		/// SwitchButton is the first button, or null when there are none. Skip(0) yields every
		/// button lazily, so the parent's current collection is enumerated each time.
		/// </summary>
		public object SwitchButton => Parent.InjectorButtons.FirstOrDefault();
		public IEnumerable InjectorButtons => Parent.InjectorButtons.Skip(0);
	}
}
