/*
 * Wraps one row of an adaptation map as a bindable view model: the constructor turns each ECU
 * parameter into an AdaptMapRowCell that points back to this row, and Col1 to Col16 expose those
 * cells by fixed position for a 16-column grid. Row-wide operations such as Reset, SetHighlight,
 * Clean and Invalidate loop over the cells. InvalidateValue and InvalidateRowHeaderValue only
 * raise change notifications, so bound views re-read the column and header properties. Parent, the
 * headers and AdaptType are not set here; whoever builds the row must assign them.
 */
namespace Aura.Installation.Models.Adaptation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Aura.Installation.ViewModels.Steps;

    using Core.Common.Interfaces;
    using Core.MVVM;

    public class AdaptMapRow : AuraViewModel
    {
        #region Fields

        private bool _isEnabled;
        private string _rowFormat;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Needs at least one parameter: with an empty array FirstOrDefault returns null and
        /// reading its StringFormat throws. The row takes the first cell's format as its own.
        /// </summary>
        public AdaptMapRow(IEcuParameter[] model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Model is a new list built from the array, and Cells is filled in the same order, so
            // Cells[i] wraps Model[i].
            this.Model = model.ToList();
            this.Cells = new List<AdaptMapRowCell>();
            foreach (var item in model)
            {
                this.Cells.Add(new AdaptMapRowCell(item, this));
            }

            this.StringFormat = this.Cells.FirstOrDefault().StringFormat;
        }

        #endregion

        #region Public Properties
        public AdaptType AdaptType { get; set; }

        public string StringFormat { get; set; }

        public List<AdaptMapRowCell> Cells { get; private set; }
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
        /// Each ColN getter indexes Cells directly, so reading a column on a row built from fewer
        /// than N parameters throws ArgumentOutOfRangeException.
        /// </summary>
        public AdaptMapRowCell Col1
        {
            get { return Cells[0]; }
        }
        public AdaptMapRowCell Col2
        {
            get { return Cells[1]; }
        }
        public AdaptMapRowCell Col3
        {
            get { return Cells[2]; }
        }
        public AdaptMapRowCell Col4
        {
            get { return Cells[3]; }
        }
        public AdaptMapRowCell Col5
        {
            get { return Cells[4]; }
        }
        public AdaptMapRowCell Col6
        {
            get { return Cells[5]; }
        }
        public AdaptMapRowCell Col7
        {
            get { return Cells[6]; }
        }
        public AdaptMapRowCell Col8
        {
            get { return Cells[7]; }
        }
        public AdaptMapRowCell Col9
        {
            get { return Cells[8]; }
        }
        public AdaptMapRowCell Col10
        {
            get { return Cells[9]; }
        }
        public AdaptMapRowCell Col11
        {
            get { return Cells[10]; }
        }
        public AdaptMapRowCell Col12
        {
            get { return Cells[11]; }
        }
        public AdaptMapRowCell Col13
        {
            get { return Cells[12]; }
        }
        public AdaptMapRowCell Col14
        {
            get { return Cells[13]; }
        }
        public AdaptMapRowCell Col15
        {
            get { return Cells[14]; }
        }
        public AdaptMapRowCell Col16
        {
            get { return Cells[15]; }
        }
        public AdaptationViewModel Parent { get; set; }

        #endregion
        public AdaptMapColumnHeader ColumnHeader { get; set; }
        public AdaptMapRowHeader RowHeader { get; set; }

        /// <summary>
        /// Resets every cell, then raises a change with an empty property name, which in WPF data
        /// binding tells listeners that all of the row's properties changed.
        /// </summary>
        public void Reset()
        {
            Cells.ForEach(x => x.Reset());
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Marks every cell highlighted, then clears the flag on the first cell whose value, cast
        /// to decimal, is at least the given value. With values 10, 20, 30 and an input of 15, only
        /// the 20 cell ends up unhighlighted. With an input of 40 no cell matches, and all three
        /// stay highlighted.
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

        /// <summary>
        /// Raises one notification per column property, Col1 through Col16, so bindings re-read the
        /// cells; the cells themselves are not touched.
        /// </summary>
        public void InvalidateValue()
        {
            OnPropertyChanged(() => Col1);
            OnPropertyChanged(() => Col2);
            OnPropertyChanged(() => Col3);
            OnPropertyChanged(() => Col4);
            OnPropertyChanged(() => Col5);
            OnPropertyChanged(() => Col6);
            OnPropertyChanged(() => Col7);
            OnPropertyChanged(() => Col8);
            OnPropertyChanged(() => Col9);
            OnPropertyChanged(() => Col10);
            OnPropertyChanged(() => Col11);
            OnPropertyChanged(() => Col12);
            OnPropertyChanged(() => Col13);
            OnPropertyChanged(() => Col14);
            OnPropertyChanged(() => Col15);
            OnPropertyChanged(() => Col16);
        }

        public void InvalidateRowHeaderValue()
        {
            OnPropertyChanged(() => RowHeader);
        }
    }
}
