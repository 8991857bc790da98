/*
 * Tilts the pressure map's second row, taken as Y against the first row's X, around the selected
 * pressure point. TiltLeft rewrites the cells up to the selected X, and TiltRight rewrites the
 * cells after it. Each slope is the line from the selected point to the first or last cell plus a
 * running total of deltas. The end cells are captured on the first tilt after Reset and then kept,
 * because the tilts overwrite those same cells.
 */
using System;
using System.Linq;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Correction
{
    internal class PressureTiltingModel
    {
        /// <summary>
        /// First cell's X and Y for TiltLeft; R7 and R8 hold the last cell's X and Y for TiltRight.
        /// </summary>
        private decimal? C7 { get; set; }

        private decimal? C8 { get; set; }

        private decimal? R8 { get; set; }

        private decimal? R7 { get; set; }

        private CorrectionViewModel Parent { get; set; }

        /// <summary>
        /// Running sums of the deltas, so the slope offset is the total since Reset rather than the
        /// last delta.
        /// </summary>
        private decimal TiltLeftTotal { get; set; }

        private decimal TiltRightTotal { get; set; }

        public PressureTiltingModel(CorrectionViewModel correctionViewModel)
        {
            if (correctionViewModel == null)
            {
                throw new ArgumentNullException("correctionViewModel");
            }

            Parent = correctionViewModel;
        }        

        /// <summary>
        /// The selected point is read on each call, but C7 and C8 stay fixed. Results are floored,
        /// so −2.5 becomes −3. The loop stops at the first cell whose X equals the selected X; if
        /// none matches, every cell is rewritten.
        /// </summary>
        public void TiltLeft(decimal delta)
        {            
            this.TiltLeftTotal += delta;

            var E4 = (decimal)this.Parent.SelectedPressurePoint[0].X;
            var E3 = (decimal)this.Parent.SelectedPressurePoint[0].Y;

            if (this.C7 == null)
            {
                this.C7 = this.Parent.PressureMap[0].Cells[0].Value;
            }

            if (this.C8 == null)
            {
                this.C8 = this.Parent.PressureMap[1].Cells[0].Value;
            }

            // Example: first cell (0, 20) and selected point (10, 0) give a slope of −2. With a
            // total of 0.5 the slope is −1.5 and b is 15. Nothing is tilted when the selected X
            // equals the first X.
            if (this.C7.Value == E4)
            {
                return;
            }

            decimal ak = (this.C8.Value - E3) / (this.C7.Value - E4) + this.TiltLeftTotal;
            decimal b = E3 - ak * E4;

            for (int i = 0; i < Parent.PressureMap[1].Cells.Count; i++)
            {
                var c = Parent.PressureMap[0].Cells[i];
                this.Parent.PressureMap[1].Cells[i].Value = Math.Floor(c.Value * ak + b);
                if (c.Value == E4)
                {
                    break;
                }
            }              
        }

        /// <summary>
        /// Example: a selected point (10, 0) and a last cell (50, 40) give a slope of 1. With a
        /// total of 0.5 the slope is 1.5, b is −15, and a cell at X 30 becomes 30. Rewriting starts
        /// after the first cell whose X equals the selected X; if none matches, FindIndex gives −1
        /// and every cell is rewritten.
        /// </summary>
        public void TiltRight(decimal delta)
        {
            this.TiltRightTotal += delta;

            var E4 = (decimal)this.Parent.SelectedPressurePoint[0].X;
            var E3 = (decimal)this.Parent.SelectedPressurePoint[0].Y;

            if (this.R7 == null)
            {
                this.R7 = this.Parent.PressureMap[0].Cells.Last().Value;
            }

            if (this.R8 == null)
            {
                this.R8 = this.Parent.PressureMap[1].Cells.Last().Value;
            }

            if (R7.Value == E4)
            {
                return;
            }

            decimal ak = (R8.Value - E3) / (R7.Value - E4) + this.TiltRightTotal;
            decimal b = E3 - ak * E4;

            for (int i = this.Parent.PressureMap[0].Cells.FindIndex(x => x.Value == E4) + 1; i < this.Parent.PressureMap[1].Cells.Count; i++)
            {
                var c = this.Parent.PressureMap[0].Cells[i];
                this.Parent.PressureMap[1].Cells[i].Value = Math.Floor(c.Value * ak + b);
            }
        }

        /// <summary>
        /// The next tilt then re-reads the end cells from the map as it stands.
        /// </summary>
        public void Reset()
        {
            this.TiltLeftTotal = this.TiltRightTotal = 0;
            this.C7 = this.C8 = this.R8 = this.R7 = null;
        }
    }
}
