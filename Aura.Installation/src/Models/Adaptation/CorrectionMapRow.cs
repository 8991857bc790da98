/*
 * A bindable correction-map row holding one CorrectionMapRowCell per ECU parameter, in parameter
 * order. Cells report each edit through Row.Parent to the AdaptationViewModel, so Parent must be
 * set before any cell value or lock state changes. Col1–Col16 expose the first sixteen cells by
 * index for column bindings. The row-wide operations loop over the cells and then raise change
 * notifications so the grid re-reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Adaptation
{
    public class CorrectionMapRow : AuraViewModel
    {
        private bool _isEnabled;
        private string _rowFormat;
        /// <summary>
        /// Needs a non-null array with at least one parameter. The first cell's StringFormat
        /// becomes the row's, and with an empty array FirstOrDefault yields null and reading it
        /// throws NullReferenceException.
        /// </summary>
        public CorrectionMapRow(IEcuParameter[] model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            Model = model.ToList();
            Cells = new List<CorrectionMapRowCell>();
            foreach (var ecuParameter in model) Cells.Add(new CorrectionMapRowCell(ecuParameter, this));
            StringFormat = Cells.FirstOrDefault().StringFormat;
        }

        public string StringFormat { get; set; }
        public List<CorrectionMapRowCell> Cells { get; }
        public IList<IEcuParameter> Model { get; }

        public string RowFormat
        {
            get => _rowFormat;
            set
            {
                _rowFormat = value;
                OnPropertyChanged(() => RowFormat);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public AdaptMapColumnHeader ColumnHeader { get; set; }
        public AdaptMapRowHeader RowHeader { get; set; }
        /// <summary>
        /// Each ColN indexes Cells directly, so reading a column past the cell count throws
        /// ArgumentOutOfRangeException. A row bound to all sixteen columns needs sixteen
        /// parameters.
        /// </summary>
        public CorrectionMapRowCell Col1 => Cells[0];
        public CorrectionMapRowCell Col2 => Cells[1];
        public CorrectionMapRowCell Col3 => Cells[2];
        public CorrectionMapRowCell Col4 => Cells[3];
        public CorrectionMapRowCell Col5 => Cells[4];
        public CorrectionMapRowCell Col6 => Cells[5];
        public CorrectionMapRowCell Col7 => Cells[6];
        public CorrectionMapRowCell Col8 => Cells[7];
        public CorrectionMapRowCell Col9 => Cells[8];
        public CorrectionMapRowCell Col10 => Cells[9];
        public CorrectionMapRowCell Col11 => Cells[10];
        public CorrectionMapRowCell Col12 => Cells[11];
        public CorrectionMapRowCell Col13 => Cells[12];
        public CorrectionMapRowCell Col14 => Cells[13];
        public CorrectionMapRowCell Col15 => Cells[14];
        public CorrectionMapRowCell Col16 => Cells[15];
        public AdaptationViewModel Parent { get; set; }

        /// <summary>
        /// Makes the current values the new baseline: each cell saves its Value as OldValue and
        /// clears its dirty mark and tooltip. The empty property name then tells bindings that
        /// every row property changed.
        /// </summary>
        public void Reset()
        {
            Cells.ForEach(x => x.Reset());
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Highlights every cell except the first whose Value reaches the threshold. For example,
        /// values -5, 2, 8, 9 with threshold 6 leave only the third cell unhighlighted. If no cell
        /// reaches it, all stay highlighted.
        /// </summary>
        public void SetHighlight(decimal value)
        {
            Cells.ForEach(x => x.IsHighlited = true);
            var cell = Cells.FirstOrDefault(x => x.Value >= value);
            if (cell != null) cell.IsHighlited = false;
        }

        /// <summary>
        /// Goes through the cell setters, so each cell that actually changes is marked dirty and
        /// reported to Parent, first for the value, then for the lock bit.
        /// </summary>
        public void Clean()
        {
            foreach (var x in Cells)
            {
                x.Value = 0;
                x.IsUnlocked = true;
            }
        }

        /// <summary>
        /// Like Clean, but leaves each cell's lock bit as it is.
        /// </summary>
        public void SetZero()
        {
            foreach (var x in Cells)
            {
                x.Value = 0;
            }
        }

        /// <summary>
        /// Each cell announces all its properties changed first, then the row does the same.
        /// </summary>
        public void Invalidate()
        {
            foreach (var x in Cells)
            {
                x.Invalidate();
            }

            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Raises a change for each ColN property so bound columns re-read their cells, without
        /// asking the cells themselves to re-notify.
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
