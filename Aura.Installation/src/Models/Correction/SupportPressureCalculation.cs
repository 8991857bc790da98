/*
 * Recomputes the pressure map's second row from its first row. Each cell x gets −100 · (1 − d / (s
 * · (x − p) + d)), where s is StaticFlowSlope, p is the support pressure and d = (p − 1) / s +
 * 0.006 · StaticFlowSlpm. For s = 1, StaticFlowSlpm 0 and p = 2, d is 1, so x = 3 gives −50.
 */
using System;
using Aura.Core.Models;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Correction
{
    internal class SupportPressureCalculation
    {        
        public SupportPressureCalculation(CorrectionViewModel correctionViewModel)
        {
            if (correctionViewModel == null)
            {
                throw new ArgumentNullException("correctionViewModel");
            }

            Parent = correctionViewModel;
        }

        private CorrectionViewModel Parent { get; set; }

        public void RecalculatePressure(GasInjector injector, decimal supportPressure)
        {
            if (injector == null)
            {
                throw new ArgumentNullException("injector");
            }

            // Decimal division throws when the slope is zero or when a cell makes the denominator
            // zero.
            var diff = (supportPressure - 1.0M) / injector.StaticFlowSlope + injector.StaticFlowSlpm * 0.006M;

            for (int index = 0; index < Parent.PressureMap[1].Cells.Count; index++)
            {
                Parent.PressureMap[1].Cells[index].Value = (-100.0M * (1.0M - diff / (injector.StaticFlowSlope * (Parent.PressureMap[0].Cells[index].Value - supportPressure) + diff)));
            }
        }
    }
}
