// Stand-in for FastWpfGrid's grid control: a plain control that keeps the members the program sets,
// its model and its selected cells (a rectangle of model cells). It draws nothing.
namespace FastWpfGrid
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class FastGridControl : Control, IFastGridView
    {
        private readonly List<FastGridCellAddress> _selected = new List<FastGridCellAddress>();

        /// <summary>
        /// The colour theme ("Light" or "Dark") that the grids draw with.
        /// </summary>
        public static string AppTheme { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectedCellsChanged;

        public FastGridModelBase Model { get; set; }

        public Color GridLineColor { get; set; }

        public Color HeaderBackground { get; set; }

        public Color HeaderCurrentBackground { get; set; }

        public int CellHeight { get; set; }

        public int HeaderHeight { get; set; }

        public int CellWidth { get; set; }

        public int CellFontSize { get; set; }

        /// <summary>
        /// The model's cells changed: the grid asks for them again when it draws.
        /// </summary>
        public void NotifyRefresh()
        {
            InvalidateVisual();
        }

        public void InvalidateRow(int row)
        {
            InvalidateVisual();
        }

        public void ClearSelected()
        {
            _selected.Clear();
            SelectedCellsChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        public IEnumerable<FastGridCellAddress> GetSelectedModelCells()
        {
            return _selected.ToArray();
        }

        /// <summary>
        /// Selects every cell of the rectangle between the two corners.
        /// </summary>
        public void SetSelectedRectangle(FastGridCellAddress origin, FastGridCellAddress pt)
        {
            _selected.Clear();
            var rows = new[] { origin.Row ?? 0, pt.Row ?? 0 };
            var columns = new[] { origin.Column ?? 0, pt.Column ?? 0 };
            for (var row = Math.Min(rows[0], rows[1]); row <= Math.Max(rows[0], rows[1]); row++)
            {
                for (var column = Math.Min(columns[0], columns[1]); column <= Math.Max(columns[0], columns[1]); column++)
                {
                    _selected.Add(new FastGridCellAddress(row, column));
                }
            }

            SelectedCellsChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// True when the user changed the selection, false when code did.
        /// </summary>
        public bool IsInvokedByUser { get; set; }
    }

    public struct FastGridCellAddress
    {
        public FastGridCellAddress(int? row, int? column)
        {
            Row = row;
            Column = column;
        }

        public int? Row { get; }

        public int? Column { get; }
    }
}
