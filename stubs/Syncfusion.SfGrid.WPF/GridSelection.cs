// Stand-in for Syncfusion's cell selection: the controller of an SfDataGrid keeps the selected
// cells, one entry per selected row with its columns (SelectedCells) or one per cell
// (GetSelectedCells); keys reach it through ProcessKeyDown.
namespace Syncfusion.UI.Xaml.Grid
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    public interface IGridSelectionController
    {
        GridSelectedCellsCollection SelectedCells { get; }

        void ClearSelections(bool exceptCurrentRow);
    }

    public class GridSelectedCellsInfo
    {
        public GridSelectedCellsInfo(object rowData)
        {
            RowData = rowData;
            ColumnCollection = new List<GridColumn>();
        }

        public object RowData { get; }

        public List<GridColumn> ColumnCollection { get; }
    }

    public class GridSelectedCellsCollection : Collection<GridSelectedCellsInfo>
    {
    }

    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, object rowData)
        {
            Column = column;
            RowData = rowData;
        }

        public GridColumn Column { get; }

        public object RowData { get; }
    }

    public class GridCellSelectionController : IGridSelectionController
    {
        public GridCellSelectionController(SfDataGrid dataGrid)
        {
            DataGrid = dataGrid;
            SelectedCells = new GridSelectedCellsCollection();
        }

        public GridSelectedCellsCollection SelectedCells { get; }

        protected SfDataGrid DataGrid { get; }

        /// <summary>
        /// The exceptCurrentRow argument is ignored: every selected cell is cleared. Syncfusion's
        /// ClearSelections keeps the current row or cell selected when the argument is true.
        /// </summary>
        public void ClearSelections(bool exceptCurrentRow)
        {
            SelectedCells.Clear();
            DataGrid.OnSelectionChanged();
        }

        /// <summary>
        /// The selected cells, row by row, each row's columns in column order.
        /// </summary>
        public List<GridCellInfo> GetSelectedCells()
        {
            return SelectedCells.SelectMany(x => x.ColumnCollection.Select(c => new GridCellInfo(c, x.RowData))).ToList();
        }

        /// <summary>
        /// This body is empty, so keys change nothing here. Syncfusion's controller moves the
        /// current cell and the selection on navigation keys.
        /// </summary>
        protected virtual void ProcessKeyDown(KeyEventArgs args)
        {
        }

        internal void Select(object startRowData, GridColumn startColumn, object endRowData, GridColumn endColumn)
        {
            SelectedCells.Clear();
            var rows = DataGrid.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var firstRow = rows.IndexOf(startRowData);
            var lastRow = rows.IndexOf(endRowData);
            var firstColumn = DataGrid.Columns.IndexOf(startColumn);
            var lastColumn = DataGrid.Columns.IndexOf(endColumn);
            if (firstRow >= 0 && lastRow >= 0 && firstColumn >= 0 && lastColumn >= 0)
            {
                for (var row = System.Math.Min(firstRow, lastRow); row <= System.Math.Max(firstRow, lastRow); row++)
                {
                    var info = new GridSelectedCellsInfo(rows[row]);
                    for (var column = System.Math.Min(firstColumn, lastColumn); column <= System.Math.Max(firstColumn, lastColumn); column++)
                    {
                        info.ColumnCollection.Add(DataGrid.Columns[column]);
                    }

                    SelectedCells.Add(info);
                }
            }

            DataGrid.OnSelectionChanged();
        }
    }
}
