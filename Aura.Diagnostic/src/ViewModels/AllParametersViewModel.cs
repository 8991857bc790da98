/*
 * Supplies one parameter view with filtered views over the collections of a parent
 * DiagnosticBaseViewModel: gauges, pressure and temperature sensors, injector view models and
 * injector buttons. Each property reads Parent on every access and returns a deferred LINQ query,
 * so the results follow the parent's current contents. The sensor properties also stamp label keys
 * onto matching items as a side effect of being read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aura.Comm.ViewModels;
using Aura.Core.Common.Interfaces;

namespace Aura.Diagnostic.ViewModels
{
    public class AllParametersViewModel : ParameterViewModel
    {
        public DiagnosticBaseViewModel Parent { get; private set; }

        /// <summary>
        /// Leaves Parent null, so the properties below, which all dereference Parent, need the
        /// two-argument constructor.
        /// </summary>
        public AllParametersViewModel(IEcuParameter model)
            : base(model)
        {
        }

        public AllParametersViewModel(IEcuParameter model, DiagnosticBaseViewModel parent):base(model)
        {
            Parent = parent;
            // This overload never yields an instance without a Parent: a null parent ends in
            // ArgumentNullException.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
        }

        public long InjectorCount { get { return Parent.InjectorCount; } }

        public IEnumerable NoStringFormat
        {
            get
            {
                return Parent.DiagnosticViewModels.OfType<ClassicGaugeViewModel>();
            }
        }

        public IEnumerable PressuresN2
        {
            get
            {
                // Deferred query: each FirstOrDefault below enumerates it again, and the caller's
                // enumeration runs it once more over the parent's collection as it is at that
                // time.
                var models = Parent.DiagnosticViewModels.Where(x => x.Key == "presscol" || x.Key == "diffpress");
                var presscol = models.FirstOrDefault(x => x.Key == "presscol");
                if (presscol != null)
                {
                    presscol.AdditionalData = "label.collectorpressensor";
                }
                var diffpress = models.FirstOrDefault(x => x.Key == "diffpress");
                if (diffpress != null)
                {
                    diffpress.AdditionalData = "label.diffpress";
                }
                return models;
            }
        }

        public IEnumerable TemperaturesN1
        {
            get
            {
                // Sorting ascending by Order and then reversing gives descending Order, so items
                // with Order 1 and 2 come out as 2, then 1.
                var temps = Parent.DiagnosticViewModels.Where(x => x.Key == "tempvap" || x.Key == "tempgas").OrderBy(x=>x.Order).Reverse();
                var tempvap = temps.FirstOrDefault(x => x.Key == "tempvap");
                if (tempvap != null)
                {
                    tempvap.AdditionalData = "label.reductortempsensor";
                }
                var tempgas = temps.FirstOrDefault(x => x.Key == "tempgas");
                if (tempgas != null)
                {
                    tempgas.AdditionalData = "label.gastempsensor";
                }
                return temps;
            }
        }
       
        public IEnumerable InjectorButtons
        {
            get
            {
                // Drops the parent's first button, so zero or one button gives an empty result.
                return Parent.InjectorButtons.Skip(1);
            }
        }

        public IEnumerable FuelInjectors { get { return Parent.DiagnosticViewModels.OfType<FuelInjectorViewModel>(); } }
        public IEnumerable GasInjectors { get { return Parent.DiagnosticViewModels.OfType<GasInjectorViewModel>(); } }
    }
}
