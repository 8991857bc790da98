/*
 * Tilts the temperature map's second row, taken as Y against the first row's X, around the
 * selected temperature point. TiltLeft lays the cells up to the selected X on one line through
 * that point, and TiltRight lays the cells after it on another. Each slope is taken from the
 * selected point to the first or last cell, then offset by the deltas summed since Reset. The end
 * cells are read once and kept, since both tilts overwrite them.
 */
using System;
using System.Linq;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Correction
{
    internal class TemperaturTiltingModel
    {
        /// <summary>
        /// First cell's X and Y for TiltLeft; R7 and R8 hold the last cell's X and Y for TiltRight.
        /// All four stay null until the first tilt after Reset.
        /// </summary>
        private decimal? C7 { get; set; }

        private decimal? C8 { get; set; }

        private decimal? R8 { get; set; }

        private decimal? R7 { get; set; }

        private CorrectionViewModel Parent { get; set; }

        /// <summary>
        /// Sums of every delta passed in, so each call's slope uses the whole total.
        /// </summary>
        private decimal TiltTempLeft { get; set; }

        private decimal TiltTempRight { get; set; }

        public TemperaturTiltingModel(CorrectionViewModel correctionViewModel)
        {
            if (correctionViewModel == null)
            {
                throw new ArgumentNullException("correctionViewModel");
            }

            Parent = correctionViewModel;
        }        

        /// <summary>
        /// Results are floored toward negative infinity. Writing stops at the first cell whose X
        /// equals the selected X; without such a cell, all cells are rewritten.
        /// </summary>
        public void TiltLeft(decimal delta)
        {            
            TiltTempLeft += delta;

            var E4 = (decimal)Parent.SelectedTemperaturePoint[0].X;
            var E3 = (decimal)Parent.SelectedTemperaturePoint[0].Y;
            if (this.C7 == null)
            {
                this.C7 = this.Parent.TemperatureMap[0].Cells[0].Value;
            }

            if (this.C8 == null)
            {
                this.C8 = this.Parent.TemperatureMap[1].Cells[0].Value;
            }

            // Example: first cell (−20, 30) and selected point (20, 10) give a slope of −0.5. With
            // a total of 0.1 the slope is −0.4 and b is 18. Nothing is tilted when the selected X
            // equals the first X.
            if (C7.Value == E4)
            {
                return;
            }

            decimal ak = (C8.Value - E3) / (C7.Value - E4) + this.TiltTempLeft;
            decimal b = E3 - ak * E4;

            for (int i = 0; i < Parent.TemperatureMap[1].Cells.Count; i++)
            {
                var c = this.Parent.TemperatureMap[0].Cells[i];
                this.Parent.TemperatureMap[1].Cells[i].Value = Math.Floor(c.Value * ak + b);

                if (c.Value == E4)
                {
                    break;
                }
            }            
        }

        /// <summary>
        /// Example: a selected point (20, 10) and a last cell (60, 30) give a slope of 0.5. With a
        /// total of −0.25 the slope is 0.25, b is 5, and a cell at X 40 becomes 15. Rewriting
        /// starts after the cell matching the selected X; with no match, FindIndex gives −1 and all
        /// cells are rewritten.
        /// </summary>
        public void TiltRight(decimal delta)
        {
            TiltTempRight += delta;

            var E4 = (decimal)Parent.SelectedTemperaturePoint[0].X;
            var E3 = (decimal)Parent.SelectedTemperaturePoint[0].Y;

            if (this.R7 == null)
            {
                this.R7 = this.Parent.TemperatureMap[0].Cells.Last().Value;
            }

            if (this.R8 == null)
            {
                this.R8 = this.Parent.TemperatureMap[1].Cells.Last().Value;
            }

            if (this.R7.Value == E4)
            {
                return;
            }

            decimal ak = (this.R8.Value - E3) / (this.R7.Value - E4) + this.TiltTempRight;
            decimal b = E3 - ak * E4;

            for (int i = Parent.TemperatureMap[0].Cells.FindIndex(x => x.Value == E4) + 1; i < Parent.TemperatureMap[1].Cells.Count; i++)
            {
                var c = this.Parent.TemperatureMap[0].Cells[i];
                this.Parent.TemperatureMap[1].Cells[i].Value = Math.Floor(c.Value * ak + b);
            }
        }

        /// <summary>
        /// Clears the totals and the captured end cells, so the next tilt starts from the current
        /// map.
        /// </summary>
        public void Reset()
        {
            this.TiltTempLeft = this.TiltTempRight = 0;
            this.C7 = this.C8 = this.R8 = this.R7 = null;
        }
    }
}
