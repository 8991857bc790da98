using System;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// One point the unit collected on petrol (0x0D) or gas (0x0E): the injection time (X) and the
    /// manifold pressure (Y) it was taken at, read from their two parameters.
    /// </summary>
    public class CollectedPointViewModel : AuraViewModel
    {
        public CollectedPointViewModel(IEcuParameter modelX, IEcuParameter modelY)
        {
            if (modelX == null) throw new ArgumentNullException("modelX");
            if (modelY == null) throw new ArgumentNullException("modelY");
            ModelX = modelX;
            ModelY = modelY;
        }

        public IEcuParameter ModelX { get; }

        public IEcuParameter ModelY { get; }

        public double X
        {
            get { return (double)ModelX.ValueDivided; }
        }

        public double Y
        {
            get { return (double)ModelY.ValueDivided; }
        }
    }
}
