/*
 * Drives the map calibration step's grid: it sizes the map DataGrid as 16 columns by 16 rows, with
 * font size and header angle chosen from the cell size, and lets the user change selected cells by
 * typing, through the Enter dialog or with step buttons. Enter, button, reset and header edits
 * first go through the view model's AskToStopAdaptation, and a false answer cancels them. The view
 * model's DrawPoint event is hooked on Loaded and unhooked on Unloaded, and places a marker
 * adorner at a position interpolated between header values. The constructor hands RefreshMap to a
 * static slot on CalibrationSelectionViewModel, and Loaded and Unloaded switch the static
 * CalibrationSelectionView.IsMapView on and off.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Aura.Core.Exceptions;
using Aura.Installation.Models.Correction;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using FuelMapColumnHeader = Aura.Installation.Models.Correction.FuelMapColumnHeader;
using FuelMapRow = Aura.Installation.Models.Correction.FuelMapRow;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for MapCalibrationView.xaml
    /// </summary>
    public partial class MapCalibrationView : StepView
    {
        /// <summary>
        /// Registered as a dependency property so that XAML can bind to it; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsMultiplierButtonVisibleProperty = DependencyProperty.Register(
            "IsMultiplierButtonVisible", typeof (bool), typeof (MapCalibrationView), new PropertyMetadata(default(bool)));

        public bool IsMultiplierButtonVisible
        {
            get { return (bool) GetValue(IsMultiplierButtonVisibleProperty); }
            set { SetValue(IsMultiplierButtonVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsLineButtonVisibleProperty = DependencyProperty.Register(
            "IsLineButtonVisible", typeof(bool), typeof(MapCalibrationView), new PropertyMetadata(default(bool)));

        public bool IsLineButtonVisible
        {
            get { return (bool)GetValue(IsLineButtonVisibleProperty); }
            set { SetValue(IsLineButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Set to true only while DataGrid_OnCellEditEnding commits the row itself, so that the
        /// CellEditEnding event raised again by that commit is ignored.
        /// </summary>
        private bool _isManualEditCommit = false;
        /// <summary>
        /// Null until the Loaded handler creates the adorner; ViewModel_DrawPoint does nothing
        /// while it is null.
        /// </summary>
        private DatagridPointAdorner _gridAdorner;
        private MapCalibrationViewModel _viewModel;

        public MapCalibrationView()
        {
            InitializeComponent();
            MapGrid.SizeChanged += MapGrid_SizeChanged;
            // The slot is static, so the most recently constructed view is the one that gets
            // refreshed.
            CalibrationSelectionViewModel.RefreshMapTable = RefreshMap;
        }

        private void RefreshMap()
        {
            // Dispatcher.Invoke runs the refresh on the UI thread, so callers on other threads can
            // use RefreshMap; a failure is only logged through WriteExceptionToLine.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    MapGrid.Items.Refresh();
                }
                catch (Exception)
                {
                    MethodBase.GetCurrentMethod().WriteExceptionToLine();
                }
            }));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            MapGrid.MinHeight = 340;
            Rows.MinHeight = 340;

            // 105 pixels of the new height are left for the content around the grid. The row
            // height is one sixteenth of the rest, less 1.
            MapGrid.Height = sizeInfo.NewSize.Height - 105;
            Rows.Height = sizeInfo.NewSize.Height - 105;

            MapGrid.RowHeight = (MapGrid.Height / 16) - 1;

            int width = (int)Math.Floor(MapGrid.ActualWidth / 16);
            MapGrid.ColumnWidth = width;


            // Font size comes from the per-cell space. For example, ActualWidth 600 gives 37.5 per
            // column, which selects 15, while 800 wide and 600 high gives 50 and 37.5, which
            // matches neither range and selects 20.
            if (MapGrid.ActualWidth / 16 < 33 || MapGrid.Height / 16 < 24)
            {
                MapGrid.FontSize = 10;
            }
            else if (MapGrid.ActualWidth / 16 > 33 && MapGrid.ActualWidth / 16 < 41 || MapGrid.Height / 16 > 23 && MapGrid.Height / 16 < 32)
            {
                MapGrid.FontSize = 15;
            }
            else
            {
                MapGrid.FontSize = 20;
            }

            // Column headers are written horizontally only when a column is wider than 60 pixels;
            // narrower columns get text turned -90 degrees.
            if (MapGrid.ActualWidth / 16 > 60)
            {
                SetColumnTextAngle(0, MapGrid.FontSize);
            }
            else
            {
                SetColumnTextAngle(-90, MapGrid.FontSize);
            }

            foreach (FuelMapRowHeader row in _viewModel.RowHeaders)
            {
                // Row headers are kept 2 pixels shorter than the grid rows.
                row.RowHeight = MapGrid.RowHeight - 2;
                row.FontSize = MapGrid.FontSize;
            }
        }

        private void SetColumnTextAngle(double angle, double fontSize)
        {
            foreach (FuelMapColumnHeader column in _viewModel.ColumnHeaders)
            {
                column.FontSize = fontSize;
                column.ColumnAngle = angle;

                // Horizontal headers get a fixed height of 56 and a width of NaN; rotated headers
                // swap the two, so the fixed 56 always lies across the text.
                if (angle == 0)
                {
                    column.ColumnHeight = 56;
                    column.ColumnWidth = double.NaN;
                }
                else
                {
                    column.ColumnHeight = double.NaN;
                    column.ColumnWidth = 56;
                }
            }
        }
        
        private void MapGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        protected override StepViewModel OnCreateViewModel()
        {
            _viewModel = new MapCalibrationViewModel();
            return _viewModel;
        }

        /// <summary>
        /// Unhooking DrawPoint here pairs with the += in the Loaded handler, so each load of the
        /// view adds only one handler.
        /// </summary>
        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            if (_viewModel != null)
            {
                _viewModel.DrawPoint -= ViewModel_DrawPoint;
            }
            MapGrid.SelectedCells.Clear();
            CalibrationSelectionView.IsMapView = false;
        }

        /// <summary>
        /// Maps rpm to X and timing to Y in units where 0.0625 is one of 16 cells. A header value
        /// sits at the centre of its cell, and cell borders fall halfway between neighbouring
        /// header values.
        /// </summary>
        void ViewModel_DrawPoint(decimal rpm, decimal timing)
        {
            if (_gridAdorner == null)
            {
                return;
            }


            Point newPoint = new Point(0, 0);

            //X
            FuelMapColumnHeader rpmClosest = _viewModel.ColumnHeaders.OrderBy(x => Math.Abs(x.Value - rpm)).First();
            int rpmClosestIndex = _viewModel.ColumnHeaders.IndexOf(rpmClosest);

            // With the closest header at or above rpm, the point lies between the left neighbour's
            // midpoint (the cell's left edge) and the centre. For example, with headers 1000 and
            // 1500 at indices 3 and 4, rpm 1400 gives avg 250, dif 150 and X = 0.25 + 0.03125 ×
            // 0.6 = 0.26875.
            if (rpmClosest.Value >= rpm && rpmClosestIndex > 0)
            {
                FuelMapColumnHeader rpmLeft = _viewModel.ColumnHeaders[rpmClosestIndex - 1];
                int avg = (rpmClosest.Value - rpmLeft.Value) / 2;
                decimal dif = rpm - (rpmLeft.Value + avg);
                newPoint.X = 0.0625 * rpmClosestIndex + 0.03125 * (double)(dif / avg);
            }
            else if (rpmClosest.Value < rpm && rpmClosestIndex < _viewModel.ColumnHeaders.Count - 1)
            {
                FuelMapColumnHeader rmpRight = _viewModel.ColumnHeaders[rpmClosestIndex + 1];
                int avg = (rmpRight.Value  - rpmClosest.Value) / 2;
                decimal dif = rpm - rpmClosest.Value;
                newPoint.X = 0.0625*rpmClosestIndex + 0.03125 + 0.03125*(double) (dif/avg);
            }
            else if (rpmClosestIndex + 1 > _viewModel.ColumnHeaders.Count - 1)
            {
                FuelMapColumnHeader rpme = _viewModel.ColumnHeaders[rpmClosestIndex];
                FuelMapColumnHeader rmpe = _viewModel.ColumnHeaders[rpmClosestIndex - 1];

                int avg = (rpmClosest.Value - rmpe.Value) / 2;
                decimal dif = rpm - rpme.Value;
                if (dif > avg)
                { 
                    dif = avg;
                }
                newPoint.X = 0.0625 * rpmClosestIndex + 0.03125 + 0.03125 * (double)(dif / avg);
            }

            //Y
            FuelMapRowHeader timingClosest =
                _viewModel.RowHeaders.OrderBy(x => Math.Abs(x.Value - timing)).First();

            // Timing uses the same three cases for Y as rpm does for X, with decimal division so
            // that odd gaps between headers are not truncated.
            int timingClosestIndex = _viewModel.RowHeaders.IndexOf(timingClosest);
            if (timingClosest.Value >= timing && timingClosestIndex > 0)
            {
                FuelMapRowHeader timingLeft = _viewModel.RowHeaders[timingClosestIndex - 1];
                decimal avg = (timingClosest.Value - timingLeft.Value) / (decimal)2;
                decimal dif = timing - (timingLeft.Value + avg);
                newPoint.Y = 0.0625 * (double)(timingClosestIndex) + 0.03125 * (double)(dif / avg);
            }
            else if (timingClosest.Value < timing && timingClosestIndex < _viewModel.RowHeaders.Count - 1)
            {
                decimal avg = (_viewModel.RowHeaders[timingClosestIndex + 1].Value - timingClosest.Value) / (decimal)2;
                decimal dif = timing - timingClosest.Value;
                newPoint.Y = 0.0625 * (double)(timingClosestIndex) + 0.03125 + 0.03125 * (double)(dif / avg);
            }
            else if (timingClosestIndex + 1 > _viewModel.RowHeaders.Count - 1)
            {
                FuelMapRowHeader timinge = _viewModel.RowHeaders[timingClosestIndex];
                FuelMapRowHeader timingle = _viewModel.RowHeaders[timingClosestIndex - 1];

                decimal avg = (timingClosest.Value - timingle.Value) / (decimal)2;
                decimal dif = timing - timinge.Value;
                if (dif > avg)
                {
                    dif = avg;
                }
                newPoint.Y = 0.0625*(double) (timingClosestIndex) + 0.03125 + 0.03125*(double)(dif / avg);
            }

            _gridAdorner.Point = newPoint;
        }

        void DataGrid_OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Committing the whole row first writes the typed value into the FuelMapRow before
                // it is read. The CommitEdit call raises this event again, which the flag makes a
                // no-op.
                if (!_isManualEditCommit && e.EditAction == DataGridEditAction.Commit)
                {
                    _isManualEditCommit = true;
                    var grid = (DataGrid) sender;
                    grid.CommitEdit(DataGridEditingUnit.Row, true);
                    _isManualEditCommit = false;

                    // With several cells selected, the committed value is copied to each of them.
                    // The column's DisplayIndex is used as the index into the row's Cells.
                    if (grid.SelectedCells.Count > 1)
                    {
                        long start =
                            ((FuelMapRow) e.Row.Item).Cells[e.Column.DisplayIndex].Value;

                        foreach (var cellInfo in grid.SelectedCells)
                        {
                            int currentCellIndex = ((DataGridTextColumn) cellInfo.Column).DisplayIndex;
                            ((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value =
                                start;
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        private void MapCalibrationView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.DrawPoint += ViewModel_DrawPoint;
                _viewModel.IsEnabledChangeValuesButton = false;
            }
            // The adorner is added only when the grid's adorner layer holds no
            // DatagridPointAdorner yet, so repeated loads don't stack markers. When the layer is
            // null, none is added.
            CalibrationSelectionView.IsMapView = true;
            
            try
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(MapGrid);
                if (layer?.GetAdorners(MapGrid)?.FirstOrDefault(x => x is DatagridPointAdorner) == null)
                {
                    _gridAdorner = new DatagridPointAdorner(MapGrid);
                    layer?.Add(_gridAdorner);
                }
            }
            catch
            {
            }

            // Column width is recomputed here because ActualWidth is known once the view has
            // loaded.
            int width = (int)Math.Floor(MapGrid.ActualWidth / 16);
            MapGrid.ColumnWidth = width;
        }

        // Enter in a cell being edited (its TextBox has the focus) goes on to the grid, which
        // commits the typed value; on selected cells Enter opens MapCellEditView.
        private void MapGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(e.OriginalSource is TextBox))
                MapGrid_KeyDown(sender, e);
        }

        private void MapGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int cellValue;
                MaptableChange maptableChange;

                // The dialog opens only when cells are selected and AskToStopAdaptation returns
                // true. Each selected cell is then set to cellValue (Absolute), raised by it
                // (Linear) or scaled by it as a percent (Percentage).
                if (MapGrid.SelectedCells.Count > 0 &&
                    _viewModel.AskToStopAdaptation() &&
                    MapCellEditView.ShowInput(out cellValue, out maptableChange))
                {
                  
                        foreach (var cellInfo in MapGrid.SelectedCells)
                        {
                            int currentCellIndex = ((DataGridTextColumn) cellInfo.Column).DisplayIndex;

                            switch (maptableChange)
                            {
                                case MaptableChange.Absolute:
                                    ((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value =
                                        cellValue;
                                    break;
                                case MaptableChange.Linear:
                                    ((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value =
                                        cellValue +
                                        ((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value;
                                    break;

                                // The percent change is truncated by the int cast. For example,
                                // 200 with 15 gives 30, so the cell becomes 230, while 7 with 10
                                // gives 0.7, which becomes 0 and leaves 7 unchanged.
                                case MaptableChange.Percentage:
                                    long currentValue =
                                        (((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value);
                                    ((FuelMapRow) cellInfo.Item).Cells[currentCellIndex].Value = currentValue +
                                                                                                 (int)
                                                                                                 ((decimal)currentValue/100*
                                                                                                  cellValue);
                                    break;

                            }
                           
                        }
                }
                // Enter is marked handled even when nothing changed, so the grid does not also act
                // on the key.
                e.Handled = true;
            }
        }

        private void ButtonCellValue_Click(object sender, RoutedEventArgs e)
        {
            if (MapGrid.SelectedCells.Count > 0 && _viewModel.AskToStopAdaptation())
            {
                // The change-values button is disabled while the cells are updated and enabled
                // again afterwards.
                _viewModel.IsEnabledChangeValuesButton = false;
                Button button = (Button) sender;
                button.CommandParameter.ToString();
                int change = 0;
                // The button's CommandParameter holds the step added to each selected cell; text
                // that is not a number parses to 0, which leaves the cells unchanged.
                int.TryParse(button.CommandParameter.ToString(), out change);

                for (int i = 0; i <= MapGrid.SelectedCells.Count - 1; i++)
                {
                    var currentCellIndex = ((DataGridTextColumn) MapGrid.SelectedCells[i].Column).DisplayIndex;
                    long currentValue = (((FuelMapRow) MapGrid.SelectedCells[i].Item).Cells[currentCellIndex].Value);

                    ((FuelMapRow) MapGrid.SelectedCells[i].Item).Cells[currentCellIndex].Value = currentValue + change;
                }

                _viewModel.IsEnabledChangeValuesButton = true;
                // When EcuControlService.CanQuery is false, the changed map is applied through
                // SetProfileParameters straight away.
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
            }
        }

        private void MapGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel != null)
            {
                // Mouse-up is the point after which the grid's selection has changed, so the
                // change-values button follows whether any cell is selected.
                _viewModel.IsEnabledChangeValuesButton = MapGrid.SelectedCells.Count > 0;
            }
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // AskToStopAdaptation is asked first; the command's CanExecute is checked only if it
            // returns true.
            if (_viewModel.AskToStopAdaptation() && _viewModel.ResetMapValuesCommand.CanExecute(null))
            {
                _viewModel.ResetMapValuesCommand.Execute(null);
            }
        }

        private void Headers_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the user declines to stop adaptation, focus moves to FakeControl so that the
            // header cannot be edited.
            if (!_viewModel.AskToStopAdaptation())
            {
                FakeControl.Focus();
            }
        }
    }
}
