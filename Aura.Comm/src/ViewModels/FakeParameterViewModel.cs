/*
 * Gives a parameter view model whose value is either assigned directly or computed by a supplied
 * function. The Create factories build a new EcuParameter from display fields and pass it to the
 * base ParameterViewModel, and one overload also attaches a value function. Reads of Value prefer
 * a non-zero stored value, then the function, then zero. The partial-highlight flag can likewise
 * come from a delegate.
 */
using System;
using Aura.Comm.Models.ECU;
using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;


namespace Aura.Comm.ViewModels
{

    public class FakeParameterViewModel : ParameterViewModel
    {
        private decimal? _value;


        /// <summary>
        /// Only the value-function Create overload calls this; it stores the function before the
        /// null check, which runs after the base constructor.
        /// </summary>
        private FakeParameterViewModel([NotNull] IEcuParameter model, Func<decimal> valueFunction)
            : base(model)
        {
            ValueFunction = valueFunction;
            if (valueFunction == null)
            {
                throw new ArgumentNullException("valueFunction");
            }
        }

        public FakeParameterViewModel([NotNull] IEcuParameter model)
            : base(model)
        {
        }


        public override decimal Value
        {
            get
            {
                // A stored zero counts as unset: after Value = 0 the getter returns
                // ValueFunction(), or zero when no function is set.
                if ((_value.HasValue && _value != 0))
                {
                    return _value.Value;
                }   

                if (ValueFunction != null)
                {
                    // Every read served by the function also raises a notification for
                    // IsPartialHighlight, so bound views re-read the highlight with the computed
                    // value.
                    OnPropertyChanged(() => IsPartialHighlight);
                    return ValueFunction();
                }
                return decimal.Zero;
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
            get
            {
                // A PartialHighlight delegate overrides the base flag; the setter still writes the
                // base flag, which matters only while no delegate is set.
                if (PartialHighlight != null)
                {
                    return PartialHighlight();
                }
                return base.IsPartialHighlight;
            }
            set { base.IsPartialHighlight = value; }
        }

        public Func<decimal> ValueFunction { get; set; }
        public Func<bool> PartialHighlight { get; set; }

        public static FakeParameterViewModel Create(int id, string key, string title, string icon, string stringFormat, string tooltip,
            Func<decimal> valueFunction)
        {
            if (title == null)
                throw new ArgumentNullException("title");

            if (valueFunction == null)
                throw new ArgumentNullException("valueFunction");

            // Both factories build the same EcuParameter, including a Maximum of 35; only this one
            // attaches a value function.
            return new FakeParameterViewModel(new EcuParameter()
            {
                Icon = icon,
                Key = key,
                Maximum = 35,
                Id = id,
                Title = title,
                StringFormat = stringFormat,
                Tooltip = tooltip
            }, valueFunction);
        }

         public static FakeParameterViewModel Create(int id, string key, string title, string icon, string stringFormat, string tooltip)
        {
            if (title == null)
                throw new ArgumentNullException("title");

            // Without a value function, Value yields the last non-zero assigned value, else zero.
            return new FakeParameterViewModel(new EcuParameter()
            {
                Icon = icon,
                Key = key,
                Maximum = 35,
                Id = id,
                Title = title,
                StringFormat = stringFormat,
                Tooltip = tooltip
            });
        }
    }
}
