/*
 * Splits the parent's correction parameters into two deferred filters that keep only
 * CorrectionParamViewModel items and divide them by Key: CorrectionTotal gets the "total" entry
 * and CorrectionParametersViewModel gets all others. CorrectionParamViewModel binds Value to the
 * model's divided value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aura.Comm.ViewModels;
using Aura.Core.Common.Interfaces;

namespace Aura.Diagnostic.ViewModels
{
    public class CorrectionParameterViewModel : ParameterViewModel
    {
        public DiagnosticBaseViewModel Parent { get; private set; }
        public CorrectionParameterViewModel(IEcuParameter model, DiagnosticBaseViewModel parent)
            : base(model)
        {
            Parent = parent;
            // A null parent still ends in ArgumentNullException, so no instance exists without a
            // Parent.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
        }

        public IEnumerable CorrectionParametersViewModel
        {
            get
            {
                // OfType drops items of other types before the Key test, and the query runs
                // against the parent again each time it is enumerated.
                var ret =
                    Parent.CorrectionParametersViewModel.OfType<CorrectionParamViewModel>()
                          .Where(x => x.Key != "total");
                return ret;
            }
        }

        public IEnumerable CorrectionTotal
        {
            get
            {
                var ret =
                    Parent.CorrectionParametersViewModel.OfType<CorrectionParamViewModel>()
                          .Where(x => x.Key == "total");
                return ret;
            }
        }
    }

    public class CorrectionParamViewModel : ParameterViewModel
    {
        public CorrectionParamViewModel(IEcuParameter model) : base(model)
        {
        }

        /// <summary>
        /// Maps to ValueDivided instead of the base value. The setter writes the model first, then
        /// raises PropertyChanged so bindings reread the value.
        /// </summary>
        public override decimal Value
        {
            get
            {
                return Model.ValueDivided;
            }
            set
            {
                Model.ValueDivided = value;
                OnPropertyChanged(() => Value);
            }
        }
    }
}
