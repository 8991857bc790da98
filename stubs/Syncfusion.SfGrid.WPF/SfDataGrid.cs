// Stand-in for Syncfusion's SfDataGrid: a plain control with its columns, items source, sizes and
// selection brush, and a cell selection (rows and columns of the items source) kept by its selection
// controller; selecting cells raises SelectionChanged. It draws nothing.
namespace Syncfusion.UI.Xaml.Grid
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum GridLengthUnitType
    {
        Star
    }

    public enum GridSelectionUnit
    {
        Cell
    }

    public enum GridSelectionMode
    {
        Extended
    }

    public enum NavigationMode
    {
        Cell
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
    }

    public class Columns : ObservableCollection<GridColumn>
    {
    }

    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SfDataGrid), new PropertyMetadata(null));

        public SfDataGrid()
        {
            Columns = new Columns();
            SelectionController = new GridCellSelectionController(this);
        }

        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Columns Columns { get; }

        /// <summary>
        /// The value is only stored; setting it generates no columns. Syncfusion's SfDataGrid
        /// builds columns from the items' properties when this is true, which is its default.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }

        public bool AllowEditing { get; set; }

        public bool AllowSorting { get; set; }

        public GridLengthUnitType ColumnSizer { get; set; }

        public GridSelectionUnit SelectionUnit { get; set; }

        public GridSelectionMode SelectionMode { get; set; }

        public NavigationMode NavigationMode { get; set; }

        public double RowHeight { get; set; }

        public double HeaderRowHeight { get; set; }

        public Brush RowSelectionBrush { get; set; }

        public Thickness CurrentCellBorderThickness { get; set; }

        public IGridSelectionController SelectionController { get; set; }

        public void ClearSelections(bool exceptCurrentRow)
        {
            SelectionController.ClearSelections(exceptCurrentRow);
        }

        public void SelectCell(object rowData, GridColumn column)
        {
            SelectCells(rowData, column, rowData, column);
        }

        /// <summary>
        /// Selects the block of cells between two corners (rows of the items source, columns).
        /// </summary>
        public void SelectCells(object startRowData, GridColumn startColumn, object endRowData, GridColumn endColumn)
        {
            var controller = SelectionController as GridCellSelectionController;
            if (controller != null)
            {
                controller.Select(startRowData, startColumn, endRowData, endColumn);
            }
        }

        internal void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }
    }
}
