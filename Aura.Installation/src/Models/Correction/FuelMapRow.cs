/*
 * Holds one row of a fuel correction map for binding: each ECU parameter passed to the constructor
 * becomes a FuelMapRowCell that keeps a reference back to this row, and Col1 to Col16 expose those
 * cells by position. Cells read IsEnabled and Parent from the row. A cell's Value setter reports
 * edits through Parent.OnMapRowChanged, so Parent has to be assigned before any cell value
 * changes, including through Clean. Reset and Invalidate forward to each cell.
 */
namespace Aura.Installation.Models.Correction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Core.Common.Interfaces;
    using Core.MVVM;
    using ViewModels.Steps;

    public class FuelMapRow : AuraViewModel
    {
        #region Fields

        private bool _isEnabled;
        private string _rowFormat;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// An empty array leaves Cells empty, so FirstOrDefault returns null and reading
        /// StringFormat throws. The row's format is the first cell's format.
        /// </summary>
        public FuelMapRow(IEcuParameter[] model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.Model = model.ToList();
            this.Cells = new List<FuelMapRowCell>();
            foreach (var item in model)
            {
                this.Cells.Add(new FuelMapRowCell(item, this));
            }

            this.StringFormat = this.Cells.FirstOrDefault().StringFormat;
        }

        #endregion

        #region Public Properties

        public string StringFormat { get; set; }

        public List<FuelMapRowCell> Cells { get; private set; }
        public IList<IEcuParameter> Model { get; private set; }

        public string RowFormat
        {
            get
            {
                return this._rowFormat;
            }

            set
            {
                this._rowFormat = value;
                this.OnPropertyChanged(() => this.RowFormat);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }

            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged(() => this.IsEnabled);
            }
        }
        /// <summary>
        /// Fixed column accessors over Cells: reading ColN on a row with fewer than N cells throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public FuelMapRowCell Col1
        {
            get { return Cells[0]; }
        }
        public FuelMapRowCell Col2
        {
            get { return Cells[1]; }
        }
        public FuelMapRowCell Col3
        {
            get { return Cells[2]; }
        }
        public FuelMapRowCell Col4
        {
            get { return Cells[3]; }
        }
        public FuelMapRowCell Col5
        {
            get { return Cells[4]; }
        }
        public FuelMapRowCell Col6
        {
            get { return Cells[5]; }
        }
        public FuelMapRowCell Col7
        {
            get { return Cells[6]; }
        }
        public FuelMapRowCell Col8
        {
            get { return Cells[7]; }
        }
        public FuelMapRowCell Col9
        {
            get { return Cells[8]; }
        }
        public FuelMapRowCell Col10
        {
            get { return Cells[9]; }
        }
        public FuelMapRowCell Col11
        {
            get { return Cells[10]; }
        }
        public FuelMapRowCell Col12
        {
            get { return Cells[11]; }
        }
        public FuelMapRowCell Col13
        {
            get { return Cells[12]; }
        }
        public FuelMapRowCell Col14
        {
            get { return Cells[13]; }
        }
        public FuelMapRowCell Col15
        {
            get { return Cells[14]; }
        }
        public FuelMapRowCell Col16
        {
            get { return Cells[15]; }
        }
        public MapCalibrationViewModel Parent { get; set; }

        #endregion

        /// <summary>
        /// A plain auto-property with no change notification, unlike RowFormat and IsEnabled, so
        /// later assignments are not announced to bindings.
        /// </summary>
        public string RowHeader { get; set; }

        public void Reset()
        {
            Cells.ForEach(x => x.Reset());
            // The empty property name asks listeners to refresh all of the row's properties after
            // every cell's baseline has been reset.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Highlights every cell, then unhighlights the first cell whose Value is at least the
        /// input. For values -5, 0, 5 and an input of 1, the 5 cell is the only one left
        /// unhighlighted. If no cell reaches the input, all cells stay highlighted.
        /// </summary>
        public void SetHighlight(decimal value)
        {
            this.Cells.ForEach(x => x.IsHighlited = true);

            var cell = Cells.FirstOrDefault(x => (decimal)x.Value >= value);
            if (cell != null)
            {
                cell.IsHighlited = false;
            }
        }

        /// <summary>
        /// Each assignment goes through FuelMapRowCell.Value, so a nonzero cell becomes dirty, is
        /// reported to Parent and is set to 0. Cells already at 0 are left unchanged.
        /// </summary>
        public void Clean()
        {
            foreach (var item in Cells)
            {
                item.Value = 0;
            }
        }

        public void Invalidate()
        {
            foreach (var item in Cells)
            {
                item.Invalidate();
            }
        }
    }
}
