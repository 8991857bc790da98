/*
 * Holds one row of a correction map as a bindable view model: each ECU parameter becomes a
 * MapRowCell linked back to this row, and Col1 to Col16 expose the cells by position for a
 * fixed-width grid. Cells rely on the row's Host for change reporting, ECU service state and plot
 * refresh. They rely on Parent's XRow for the column axis labels, so both Host and Parent must be
 * assigned before any cell value is edited. Refresh re-baselines every cell, and SetHighlight
 * marks one cell.
 */
namespace Aura.Installation.Models.Correction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Aura.Installation.ViewModels.Steps;

    using Core.Common.Interfaces;
    using Core.MVVM;

    public class MapRow : AuraViewModel
    {
        #region Fields

        private bool _isEnabled;
        private string _rowHeader;
        private string _rowFormat;
        #endregion

        #region Constructors and Destructors

        public MapRow(IEcuParameter[] model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Model keeps the caller's array itself, so later changes to its elements are visible
            // here. Cells follows the same order.
            this.Model = model;
            this.Cells = new List<MapRowCell>();
            foreach (var item in model)
            {
                this.Cells.Add(new MapRowCell(item, this));
            }

            // Needs at least one parameter: with none, FirstOrDefault returns null and the
            // StringFormat read throws.
            this.StringFormat = this.Cells.FirstOrDefault().StringFormat;
        }

        #endregion

        #region Public Properties

        public string StringFormat { get; set; }

        public List<MapRowCell> Cells { get; private set; }

        public IEcuParameter[] Model { get; private set; }

        public string RowHeader
        {
            get
            {
                return this._rowHeader;
            }

            set
            {
                this._rowHeader = value;
                this.OnPropertyChanged(() => this.RowHeader);
            }
        }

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

        #region cells
        /// <summary>
        /// Reading ColN on a row with fewer than N cells throws ArgumentOutOfRangeException.
        /// </summary>
        public MapRowCell Col1
        {
            get { return Cells[0]; }
        }
        public MapRowCell Col2
        {
            get { return Cells[1]; }
        }
        public MapRowCell Col3
        {
            get { return Cells[2]; }
        }
        public MapRowCell Col4
        {
            get { return Cells[3]; }
        }
        public MapRowCell Col5
        {
            get { return Cells[4]; }
        }
        public MapRowCell Col6
        {
            get { return Cells[5]; }
        }
        public MapRowCell Col7
        {
            get { return Cells[6]; }
        }
        public MapRowCell Col8
        {
            get { return Cells[7]; }
        }
        public MapRowCell Col9
        {
            get { return Cells[8]; }
        }
        public MapRowCell Col10
        {
            get { return Cells[9]; }
        }
        public MapRowCell Col11
        {
            get { return Cells[10]; }
        }
        public MapRowCell Col12
        {
            get { return Cells[11]; }
        }
        public MapRowCell Col13
        {
            get { return Cells[12]; }
        }
        public MapRowCell Col14
        {
            get { return Cells[13]; }
        }
        public MapRowCell Col15
        {
            get { return Cells[14]; }
        }
        public MapRowCell Col16
        {
            get { return Cells[15]; }
        }
        #endregion
        public CorrectionViewModel Host { get; set; }
        public MapRowDataPointCollection Parent { get; set; }

        #endregion

        /// <summary>
        /// Each cell takes its current value as the new baseline and drops its dirty state. The
        /// empty property name then asks bindings to re-read every row property.
        /// </summary>
        public void Refresh()
        {
            Cells.ForEach(x => x.Refresh());
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Unlike the fuel and adaptation rows, highlighting is positive here: all cells are
        /// cleared, then only the first cell whose Value is at least the input is highlighted. With
        /// values 10, 20, 30 and an input of 15, only the 20 cell is highlighted. An input above 30
        /// leaves none highlighted.
        /// </summary>
        public void SetHighlight(decimal value)
        {
            this.Cells.ForEach(x => x.IsHighlited = false);

            var cell = Cells.FirstOrDefault(x => x.Value >= value);
            if (cell != null)
            {
                cell.IsHighlited = true;
            }
        }
    }
}
