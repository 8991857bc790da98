/*
 * Drives an adaptation step with two Syncfusion grids: an adapt map and a correction map. The
 * adapt map shows the petrol, gas or deviation table, chosen by panel clicks; the correction map's
 * cells can be shifted, set, locked and unlocked. A selection made in one grid is mirrored into
 * the other. `_selectedCorrGrid` records which grid was pressed last, so mirroring flows from that
 * grid only. Each grid gets a FillHandleAdorner outlining its selection, built from column widths
 * and row height, and a SfDatagridPointAdorner moved by the view model's DrawPoint callback with
 * live rpm and timing values. Loading attaches the point adorners and subscribes DrawPoint;
 * unloading unsubscribes and resets the selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Aura.Installation.Models.Adaptation;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using Syncfusion.UI.Xaml.Grid;
using MessageBox = System.Windows.MessageBox;
using Brush = System.Windows.Media.Brush;
using Application = System.Windows.Application;
using Aura.Core.Common;

namespace Aura.Installation.Views.Steps
{
    public partial class AdaptationView : StepView
    {
        /// <summary>
        /// Point adorners, one per grid, created in StepView_Loaded only when the grid's adorner
        /// layer holds none yet; ViewModel_DrawPoint moves them and does nothing until both exist.
        /// </summary>
        private SfDatagridPointAdorner _corrGridAdorner;
        private SfDatagridPointAdorner _adaptGridAdoner;

        /// <summary>
        /// Outline adorners for the current selection in each grid, created lazily by the
        /// selection-changed methods. Setting Rect to an empty rectangle hides one without removing
        /// it; the field is set to null once it is removed or must be recreated.
        /// </summary>
        private FillHandleAdorner _fillHandleAdornerCorr;
        private FillHandleAdorner _fillHandleAdornerAdapt;

        #region Fields

        private AdaptationViewModel _viewModel;
        /// <summary>
        /// Guard for CorrectionMapGrid_OnCellEditEnding: its own CommitEdit call raises
        /// CellEditEnding again, and this flag makes that nested call skip the copy logic.
        /// </summary>
        private bool _isManualEditCommit;

        /// <summary>
        /// Set when the view loads; ViewModel_DrawPoint records collected time points only after
        /// StabilityTime milliseconds have passed since then.
        /// </summary>
        private DateTime _currentTime;

        /// <summary>
        /// Grid pressed last: true for the correction grid (also set when the shown map is
        /// switched), false for the adapt grid, null after load or unload until a press. It decides
        /// which grid's selection is copied into the other.
        /// </summary>
        private bool? _selectedCorrGrid;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because the grid fields used below come from the
        /// XAML it loads.
        /// </summary>
        public AdaptationView()
        {
            InitializeComponent();

            InitializeAdaptationGrid();

            // Both grids get the extended cell selection controller; the selection code below
            // casts SelectionController to GridCellSelectionController.
            SfAdaptDataGrid.SelectionController = new GridCellSelectionControllerExt(SfAdaptDataGrid);
            SfCorrtDataGrid.SelectionController = new GridCellSelectionControllerExt(SfCorrtDataGrid);

            // Subscribe to method combobox selection changed
            MethodComboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        /// <summary>
        /// Column 0 of each grid holds the row headers, so grid column i takes its header text from
        /// PetrolAdaptMap[i - 1]. PetrolAdaptMap therefore needs at least Columns.Count - 1 items,
        /// and the correction grid needs at least as many columns as the adapt grid. Both grids get
        /// the same headers.
        /// </summary>
        private void InitializeAdaptationGrid()
        {
            SfAdaptDataGrid.ItemsSource = _viewModel.PetrolAdaptMap;
            for (int i = 1; i < SfAdaptDataGrid.Columns.Count; i++)
            {
                // Set columns headers
                SfAdaptDataGrid.Columns[i].HeaderText
                    = _viewModel.PetrolAdaptMap[i - 1].ColumnHeader.Value.ToString();
                SfCorrtDataGrid.Columns[i].HeaderText
                    = _viewModel.PetrolAdaptMap[i - 1].ColumnHeader.Value.ToString();
            }
        }

        #endregion Constructors

        #region Properties

        public double AdaptRowHeight { get; set; }
        public double AdaptFontSize { get; set; }

        #endregion Properties

        /// <summary>
        /// Builds the view model the step uses and gives it ChangeAdaptMapItemSource as its
        /// ChangeItemSourse callback.
        /// </summary>
        protected override StepViewModel OnCreateViewModel()
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            _viewModel = new AdaptationViewModel();
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            _viewModel.ChangeItemSourse = ChangeAdaptMapItemSource;
            return _viewModel;
        }

        /// <summary>
        /// Adds the button's CommandParameter, parsed as an integer, to every selected correction
        /// cell. For example, parameter "-5" turns a value of 12 into 7. If parsing fails, index
        /// stays 0 and the values do not change.
        /// </summary>
        private void ButtonCellValue_Click(object sender, RoutedEventArgs e)
        {
            if (SfCorrtDataGrid.SelectionController.SelectedCells.Count > 0)
            {
                // The change-values buttons are disabled while the loop runs and enabled again
                // afterwards.
                _viewModel.IsEnabledChangeValuesButton = false;

                var button = (Button)sender;
                var s = button.CommandParameter.ToString();
                int index = 0;
                int.TryParse(button.CommandParameter.ToString(), out index);
                foreach (var item in SfCorrtDataGrid.SelectionController.SelectedCells)
                {
                    var row = item.RowData as CorrectionMapRow;
                    foreach (var c in item.ColumnCollection)
                    {
                        // Grid column 0 is the row-header column, so grid column n maps to
                        // row.Cells[n - 1]. A selected header cell gives -1 and is skipped.
                        int index1 = SfCorrtDataGrid.Columns.IndexOf(c) - 1;
                        if (index1 >= 0)
                        {
                            row.Cells[index1].Value += index;
                        }
                    }
                }

                _viewModel.IsEnabledChangeValuesButton = true;

                // When the ECU service cannot be queried, the edited profile is applied through
                // SetProfileParameters; the other correction-editing handlers repeat this step.
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
            }
        }

        /// <summary>
        /// Lays out both grids whenever the view is resized or the correction grid changes
        /// visibility, which passes a null sizeInfo. Selections and outline rectangles are cleared
        /// first because cell geometry is about to change.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            SfCorrtDataGrid.ClearSelections(false);
            SfAdaptDataGrid.ClearSelections(false);
            if (_fillHandleAdornerAdapt != null)
            {
                _fillHandleAdornerAdapt.Rect = new Rect(new Point(0, 0), new Point(0, 0));
                _fillHandleAdornerAdapt = null;
            }

            if (_fillHandleAdornerCorr != null)
            {
                _fillHandleAdornerCorr.Rect = new Rect(new Point(0, 0), new Point(0, 0));
            }

            // With a null sizeInfo the base handler is skipped, and so is the width check below
            // that depends on NewSize.
            if (sizeInfo != null)
            {
                base.OnRenderSizeChanged(sizeInfo);
            }
            double cmHeight = 0;
            double renderHeight = TablesPanel.ActualHeight;
            // In expert mode the tables panel is split evenly between the two grids; otherwise the
            // adapt grid gets the full height and cmHeight stays 0, collapsing the correction
            // grid. Example: a 700-high panel in expert mode gives 350 to each grid.
            if (renderHeight > 0 && AppView.Instance.IsExpertMode)
            {
                renderHeight = renderHeight / 2;
                cmHeight = renderHeight;
            }
            AdaptTable.Height = renderHeight;

            if (renderHeight > 0)
            {
                SfAdaptDataGrid.Height = renderHeight;
                // The height is shared by 17 rows, counting the header, after 2 units are kept
                // back. Example: (350 - 2) / 17 ≈ 20.5 per row.
                SfAdaptDataGrid.HeaderRowHeight = SfAdaptDataGrid.RowHeight = (SfAdaptDataGrid.Height - 2) / 17;
                if (sizeInfo != null && sizeInfo.NewSize.Width < 800)
                {
                    SfAdaptDataGrid.FontSize = 10;
                    SfCorrtDataGrid.FontSize = 10;
                }
                else
                {
                    // The font is picked from the size per sixteenth of the grid, with the first
                    // matching test winning. Example: width 600 gives 37.5, which falls in the
                    // middle band, but height 350 gives 21.9 < 24, so the font is 10. With width
                    // 600 and height 450 (28.1), the font would be 15.
                    if ((SfAdaptDataGrid.ActualWidth / 16 < 33) || (SfAdaptDataGrid.Height / 16 < 24))
                    {
                        SfAdaptDataGrid.FontSize = 10;
                        SfCorrtDataGrid.FontSize = 10;
                    }
                    else if ((SfAdaptDataGrid.ActualWidth / 16 > 33 && SfAdaptDataGrid.ActualWidth / 16 < 41)
                        || (SfAdaptDataGrid.Height / 16 > 23 && SfAdaptDataGrid.Height / 16 < 32))
                    {
                        SfAdaptDataGrid.FontSize = 15;
                        SfCorrtDataGrid.FontSize = 15;
                    }
                    else
                    {
                        SfAdaptDataGrid.FontSize = 20;
                        SfCorrtDataGrid.FontSize = 20;
                    }
                }
                // Moves LeanRichGrid down so it starts 5 units below the adapt grid's header row.
                LeanRichGrid.Margin = new Thickness(0, SfAdaptDataGrid.HeaderRowHeight + 5, 5, 0);
            }

            SfCorrtDataGrid.Height = cmHeight;
            CorrectionTable.Height = cmHeight;

            if (cmHeight > 0)
            {
                // The correction grid uses the full height divided by 17 for its rows, with its
                // header row 2 units shorter.
                SfCorrtDataGrid.RowHeight = SfCorrtDataGrid.Height / 17;
                SfCorrtDataGrid.HeaderRowHeight = SfCorrtDataGrid.RowHeight - 2;
            }
            

            // The save panel is twice the correction header height, capped at 40. Example: header
            // 18 gives a 36-high panel with font 12; header 25 would give 50, which is capped to
            // 40 with font 20.
            if (SfCorrtDataGrid.HeaderRowHeight * 2 > 40)
            {
                AdaptationSavePanel.Height = 40;
                ButtonCancel.FontSize = 20;
                ButtonSave.FontSize = 20;
            }
            else
            {
                AdaptationSavePanel.Height = SfCorrtDataGrid.HeaderRowHeight * 2;
                ButtonCancel.FontSize = 12;
                ButtonSave.FontSize = 12;
            }
        }

        /// <summary>
        /// Redraws the selection outlines after a change, starting from whichever grid was pressed
        /// last. For the correction grid: its outline, then mirroring into the adapt grid, then the
        /// adapt outline. For the adapt grid: its outline, then the correction outline.
        /// </summary>
        private void UpdateDataGridRectangles()
        {
            if (_selectedCorrGrid != null && _selectedCorrGrid == true)
            {
                SfCorrtDataGrid_MouseUp(null, null);
                SelectAdaptDatagridCells();
                SfAdaptCellsSelectionChanged();
            }
            if (_selectedCorrGrid != null && _selectedCorrGrid == false)
            {
                SfAdaptDataGrid_MouseUp(null, null);
                SfCorrCellsSelectionChanged();
            }
        }

        /// <summary>
        /// Applies the angle and font size to every adapt column header. Unrotated headers get
        /// automatic width and a fixed height of 56; rotated ones get a fixed width of 56 and
        /// automatic height, leaving room for the turned text.
        /// </summary>
        private void SetColumnTextAngle(double angle, double fontSize)
        {
            foreach (var item in _viewModel.AdaptColumnHeaders)
            {
                item.FontSize = fontSize;
                item.ColumnAngle = angle;

                if (angle == 0)
                {
                    item.ColumnWidth = double.NaN;
                    item.ColumnHeight = 56;
                }
                else
                {
                    item.ColumnWidth = 56;
                    item.ColumnHeight = double.NaN;
                }
            }

         
        }

        #region Event Handlers

        private void ChangeAdaptMapItemSource()
        {
        }

        /// <summary>
        /// Enter opens the value dialog only in expert mode while adaptation is stopped. Otherwise
        /// the key passes through unhandled.
        /// </summary>
        private void CorrectionMapGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && AppView.Instance.IsExpertMode && _viewModel.IsStoppedAdaptation)
            {
                int value;
                MaptableChange change;
                bool show;
                if (SfCorrtDataGrid.SelectionController.SelectedCells.Count > 0)
                {
                    // ShowInput returns the entered number and how to apply it. If it returns
                    // false, the cells are left unchanged.
                    show = MapCellEditView.ShowInput(out value, out change);
                    if (show)
                    {
                        foreach (var item in SfCorrtDataGrid.SelectionController.SelectedCells)
                        {
                            var row = item.RowData as CorrectionMapRow;
                            foreach (var c in item.ColumnCollection)
                            {
                                int index = SfCorrtDataGrid.Columns.IndexOf(c) - 1;
                                if (index >= 0)
                                {
                                    switch (change)
                                    {
                                        case MaptableChange.Absolute:
                                            row.Cells[index].Value = value;
                                            break;
                                        case MaptableChange.Linear:
                                            row.Cells[index].Value += value;
                                            break;
                                        // Percentage adds value percent of the current cell, with
                                        // the added part truncated to int. Example: 200 at 10%
                                        // becomes 220; 55 at 10% adds 5.5, truncated to 5, giving
                                        // 60.
                                        case MaptableChange.Percentage:
                                            long val = row.Cells[index].Value;
                                            var valPercantage = (int)(((decimal)val / 100) * value);
                                            row.Cells[index].Value = val + valPercantage;
                                            break;
                                    }
                                }
                            }
                        }

                        if (!_viewModel.EcuControlService.CanQuery)
                        {
                            _viewModel.SetProfileParameters();
                        }
                    }
                }

                // The key is marked handled even when nothing was selected or the dialog was
                // cancelled, so the grid does not also act on this Enter.
                e.Handled = true;
            }
        }

        /// <summary>
        /// For a standard WPF DataGrid, this commits the row first so the edited cell's new value
        /// is stored in its CorrectionMapRow, then copies that value to every other selected cell.
        /// </summary>
        private void CorrectionMapGrid_OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (!_isManualEditCommit && e.EditAction == DataGridEditAction.Commit)
                {
                    _isManualEditCommit = true;
                    var dataGrid = (DataGrid)sender;
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    _isManualEditCommit = false;

                    if (dataGrid.SelectedCells.Count > 1)
                    {
                        // Cells are indexed by the column's DisplayIndex, so this grid's column
                        // order must match the Cells order.
                        var value
                            = ((CorrectionMapRow)e.Row.Item).Cells[e.Column.DisplayIndex].Value;
                        foreach (var cell in dataGrid.SelectedCells)
                        {
                            var columnIndex = ((DataGridTextColumn)cell.Column).DisplayIndex;
                            ((CorrectionMapRow)cell.Item).Cells[columnIndex].Value = value;
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Marks every selected correction cell as locked, skipping the row-header column, then
        /// applies the profile when the ECU cannot be queried.
        /// </summary>
        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            if (SfCorrtDataGrid.SelectionController.SelectedCells.Count > 0)
            {
                foreach (var item in SfCorrtDataGrid.SelectionController.SelectedCells)
                {
                    var row = item.RowData as CorrectionMapRow;
                    foreach (var c in item.ColumnCollection)
                    {
                        int index = SfCorrtDataGrid.Columns.IndexOf(c) - 1;
                        if (index >= 0)
                        {
                            row.Cells[index].IsUnlocked = false;
                        }
                    }
                }
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
            }

        }

        /// <summary>
        /// The counterpart of LockButton_Click: sets IsUnlocked to true on every selected
        /// correction cell.
        /// </summary>
        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            if (SfCorrtDataGrid.SelectionController.SelectedCells.Count > 0)
            {
                foreach (var item in SfCorrtDataGrid.SelectionController.SelectedCells)
                {
                    var row = item.RowData as CorrectionMapRow;
                    foreach (var c in item.ColumnCollection)
                    {
                        int index = SfCorrtDataGrid.Columns.IndexOf(c) - 1;
                        if (index >= 0)
                        {
                            row.Cells[index].IsUnlocked = true;
                        }
                    }
                }
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
            }
        }

        /// <summary>
        /// Returns the DataGridCell that hosts the cell's content. The result is null when the
        /// content has not been generated or its parent is not a DataGridCell.
        /// </summary>
        public DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            var myCell = cellInfo.Column.GetCellContent(cellInfo.Item)?.Parent as DataGridCell;
            return myCell;
        }

        /// <summary>
        /// Awaits the view model's reset of the correction table; nothing is done when the view
        /// model has not been created.
        /// </summary>
        private async void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                var result = await _viewModel.ResetCorrectionTable();
            }
        }

        /// <summary>
        /// Zeroes the correction table through the view model, then applies the profile when the
        /// ECU cannot be queried.
        /// </summary>
        private void SetToZeroCellsButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.SetToZeroCorrTable();
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
            }
        }

        private void InitTimesGrid()
        {
        }

        /// <summary>
        /// Runs when the view is loaded. It clears both selections and restarts the stability timer
        /// by recording the load time.
        /// </summary>
        private void StepView_Loaded(object sender, RoutedEventArgs e)
        {
            SfCorrtDataGrid.SelectionController.ClearSelections(false);
            SfAdaptDataGrid.SelectionController.ClearSelections(false);
            _currentTime = DateTime.Now;
            try
            {
                // An existing point adorner is reused rather than added again, so loading the view
                // repeatedly does not stack adorners on a grid. Adorner setup errors are
                // swallowed.
                var adornerLayer = AdornerLayer.GetAdornerLayer(SfCorrtDataGrid);
                var adorner = adornerLayer?.GetAdorners(SfCorrtDataGrid)?.FirstOrDefault(x => x is SfDatagridPointAdorner);
                if (adorner == null)
                {
                    _corrGridAdorner = new SfDatagridPointAdorner(SfCorrtDataGrid);
                    adornerLayer?.Add(_corrGridAdorner);
                }

                var adornerLayer2 = AdornerLayer.GetAdornerLayer(SfAdaptDataGrid);
                var adorner2 = adornerLayer2?.GetAdorners(SfAdaptDataGrid)?.FirstOrDefault(x => x is SfDatagridPointAdorner);
                if (adorner2 == null)
                {
                    _adaptGridAdoner = new SfDatagridPointAdorner(SfAdaptDataGrid);
                    adornerLayer2?.Add(_adaptGridAdoner);
                }
            }
            catch
            {
                // ignored
            }

            // DrawPoint is subscribed only while the view is visible; OnUnloaded removes the
            // subscription.
            if (IsVisible)
            {
                _viewModel.DrawPoint += ViewModel_DrawPoint;
            }
            // Selects the first row at column 1 and builds the adapt outline adorner for it. The
            // selection is then cleared, the rectangle emptied and the field reset, so no outline
            // shows after loading.
            SfAdaptDataGrid.SelectCell(SfAdaptDataGrid.ItemsSource.Cast<object>().FirstOrDefault(),
                SfAdaptDataGrid.Columns[1]);
            SfAdaptCellsSelectionChanged();
            SfAdaptDataGrid.ClearSelections(false);
            if (_fillHandleAdornerAdapt != null)
            {
                _fillHandleAdornerAdapt.Rect = new Rect(new Point(0, 0), new Point(0, 0));
                _fillHandleAdornerAdapt = null;
            }
            _fillHandleAdornerCorr = null;
            InitTimesGrid();




        }

        /// <summary>
        /// Unsubscribes from DrawPoint and resets adorner references and the last-pressed grid. The
        /// next load then starts with no active grid.
        /// </summary>
        protected override void OnUnloaded()
        {
            base.OnUnloaded();

            _viewModel.DrawPoint -= ViewModel_DrawPoint;
            _fillHandleAdornerAdapt = null;
            _fillHandleAdornerCorr = null;
            _selectedCorrGrid = null;
        }

        private void RedrawFastWpfGrid()
        {
        }

        /// <summary>
        /// Converts live rpm and timing values into the point shown by both point adorners. Each
        /// axis uses 0.0625 per header step and 0.03125 per half step, so a header's exact value
        /// lands mid-step and the point between two headers lands on the step boundary.
        /// </summary>
        private void ViewModel_DrawPoint(decimal rpm, decimal timing)
        {
            if (_corrGridAdorner != null && _adaptGridAdoner != null)
            {
                Point point = new Point(0, 0);
                // Finds the nearest column header. On a tie, OrderBy keeps list order, so the
                // lower header wins.
                var colHeader = _viewModel.AdaptColumnHeaders.OrderBy(x => Math.Abs(x.Value - rpm)).First();
                var colIndex = _viewModel.AdaptColumnHeaders.IndexOf(colHeader);
                // Nearest header at or above rpm: the offset runs from the midpoint below it.
                // Example: headers 1000, 2000, 3000 and rpm 1800 give index 1, threshold 500 and
                // x2 300, so X = 0.0625 + 0.03125 × 0.6 = 0.08125. At rpm 2000, X = 0.09375.
                if (colHeader.Value >= rpm && colIndex > 0)
                {
                    var prevColHeader = _viewModel.AdaptColumnHeaders[colIndex - 1];
                    var threshold = (colHeader.Value - prevColHeader.Value) / 2;
                    var x2 = rpm - (prevColHeader.Value + threshold);
                    point.X = (double)(0.0625m * colIndex + 0.03125m * (x2 / threshold));
                }
                else if (colHeader.Value < rpm && colIndex < _viewModel.AdaptColumnHeaders.Count - 1)
                {
                    var nextColHeader = _viewModel.AdaptColumnHeaders[colIndex + 1];
                    var threshold = (nextColHeader.Value - colHeader.Value) / 2;
                    var x2 = rpm - colHeader.Value;

                    point.X = (double)(0.0625m * colIndex + 0.03125m + 0.03125m * (x2 / threshold));
                }
                else if (colIndex + 1 > _viewModel.AdaptColumnHeaders.Count - 1)
                {
                    var nextColHeader = _viewModel.AdaptColumnHeaders[colIndex];
                    var prevColHeader = _viewModel.AdaptColumnHeaders[colIndex - 1];
                    var threshold = (colHeader.Value - prevColHeader.Value) / 2;
                    var x2 = rpm - nextColHeader.Value;
                    if (x2 > threshold)
                    {
                        x2 = threshold;
                    }

                    point.X = (double)(0.0625m * colIndex + 0.03125m + 0.03125m * (x2 / threshold));
                }

                // y
                var rowHeader = _viewModel.AdaptRowHeaders.OrderBy(x => Math.Abs(x.Value - timing)).First();
                var rowIndex = _viewModel.AdaptRowHeaders.IndexOf(rowHeader);

                if (rowHeader.Value >= timing && rowIndex > 0)
                {
                    var prevRowHeader = _viewModel.AdaptRowHeaders[rowIndex - 1];
                    var threshold = (rowHeader.Value - prevRowHeader.Value) / 2;
                    var x2 = timing - (prevRowHeader.Value + threshold);
                    point.Y = (double)(0.0625m * rowIndex + 0.03125m * (x2 / threshold));
                }
                else if (rowHeader.Value < timing && rowIndex < _viewModel.AdaptRowHeaders.Count - 1)
                {
                    var nextRowHeader = _viewModel.AdaptRowHeaders[rowIndex + 1];
                    var threshold = (nextRowHeader.Value - rowHeader.Value) / 2;
                    var x2 = timing - rowHeader.Value;

                    point.Y = (double)(0.0625m * rowIndex + 0.03125m + 0.03125m * (x2 / threshold));
                }
                else if (rowIndex + 1 > _viewModel.AdaptRowHeaders.Count - 1)
                {
                    var nextRowHeader = _viewModel.AdaptRowHeaders[rowIndex];
                    var prevRowHeader = _viewModel.AdaptRowHeaders[rowIndex - 1];
                    var threshold = (rowHeader.Value - prevRowHeader.Value) / 2;
                    var x2 = timing - nextRowHeader.Value;
                    if (x2 > threshold)
                    {
                        x2 = threshold;
                    }

                    point.Y = (double)(0.0625m * rowIndex + 0.03125m + 0.03125m * (x2 / threshold));
                }

                _corrGridAdorner.Point = point;
                _adaptGridAdoner.Point = point;

                // Once StabilityTime milliseconds have passed since loading, and only when
                // StabilityTime exceeds 100, the view model records collected time for the current
                // table at this row.
                if (DateTimeOffset.Now.Subtract(_currentTime).TotalMilliseconds > _viewModel.StabilityTime
                    && _viewModel.StabilityTime > 100)
                {
                    _viewModel.UpdateCollectedTimePoints(_viewModel.Table, rowIndex);
                }
            }
        }

        /// <summary>
        /// Runs the cancel command when it can execute. The edit session is then cancelled and
        /// restarted in every case, so editing stays open after a cancel.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CancelParametersCommand.CanExecute(null))
            {
                ViewModel.CancelParametersCommand.Execute(null);
                e.Handled = true;
            }
            ViewModel.CancelEdit();
            ViewModel.BeginEdit();
        }

        /// <summary>
        /// The button's CommandParameter chooses the time table to clear: "Petrol" passes 19 and
        /// "Gas" passes 20. Any other tag clears nothing.
        /// </summary>
        private async void ClearTimesButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var tag = button.CommandParameter.ToString();
            if (_viewModel != null)
            {
                if (tag == "Petrol")
                {
                    await _viewModel.ClearTimeTable(19);
                }
                else if (tag == "Gas")
                {
                    await _viewModel.ClearTimeTable(20);
                }
            }
            ChangeAdaptMapItemSource();
        }

        /// <summary>
        /// Handles a method change only while the view model's HandleMethodSelection is set, and
        /// clears that flag after every change. If the view model reports the change as cancelled,
        /// the previous item is restored. The handler is detached during the revert so restoring
        /// the item does not re-enter this method.
        /// </summary>
        private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel.HandleMethodSelection)
            {
                var canceled = await _viewModel.CanceledChangedMethodAsync();
                if (canceled)
                {
                    var comboBox = (ComboBox)sender;
                    MethodComboBox.SelectionChanged -= ComboBox_SelectionChanged;
                    // RemovedItems[0] is the item selected before the change, so a revert needs an
                    // earlier selection to exist.
                    comboBox.SelectedItem = e.RemovedItems[0];
                    MethodComboBox.SelectionChanged += ComboBox_SelectionChanged;
                }
                else
                {
                    _viewModel.OnAdaptationMethodChanged();
                }
            }
            _viewModel.HandleMethodSelection = false;
        }

        /// <summary>
        /// Each map switch binds the adapt grid to the chosen map and sets Table to match.
        /// GetRowDataFromItemSource uses Table to find rows, so the two must change together.
        /// </summary>
        private void PetrolMapButtonClick(object sender, RoutedEventArgs e)
        {
            _selectedCorrGrid = true;
            SfAdaptDataGrid.ItemsSource = _viewModel.PetrolAdaptMap;
            _viewModel.Table = AdaptType.Petrol;
        }

        private void GasMapButtonClick(object sender, RoutedEventArgs e)
        {
            _selectedCorrGrid = true;
            SfAdaptDataGrid.ItemsSource = _viewModel.GasAdaptMap;
            _viewModel.Table = AdaptType.Gas;
        }

        /// <summary>
        /// The deviation table is prepared before it is bound, so the grid shows its current
        /// contents.
        /// </summary>
        private void DeviationButtonClick(object sender, RoutedEventArgs e)
        {
            _selectedCorrGrid = true;
            _viewModel.PrepareDeviationTable();
            SfAdaptDataGrid.ItemsSource = _viewModel.DeviationAdaptMap;
            
            _viewModel.Table = AdaptType.Deviation;

        }

        /// <summary>
        /// A click anywhere on a panel checks its radio button and switches maps. Clicking an
        /// already checked panel does nothing, so the grid is not rebound.
        /// </summary>
        private void DeviationPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((!DeviationRadioButton.IsChecked).Value)
            {
                DeviationRadioButton.IsChecked = true;
                DeviationButtonClick(null, null);
            }
        }

        private void GasPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((!GasRadioButton.IsChecked).Value)
            {
                GasRadioButton.IsChecked = true;
                GasMapButtonClick(null, null);
            }
        }

        private void PetrolPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((!PetrolRadioButton.IsChecked).Value)
            {
                PetrolRadioButton.IsChecked = true;
                PetrolMapButtonClick(null, null);
            }
        }

        /// <summary>
        /// Adapt selections are mirrored into the correction grid only when the adapt grid was
        /// pressed last. This stops the two grids from echoing selections back and forth.
        /// </summary>
        private void SfAdaptDataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (_selectedCorrGrid != null && _selectedCorrGrid == false)
            {
                SelectCorrDatagridCells();
            }
        }

        /// <summary>
        /// Returns the row at index from the map that Table currently names, or null for any other
        /// table type.
        /// </summary>
        private object GetRowDataFromItemSource(int index)
        {
            switch (_viewModel.Table)
            {
                case AdaptType.Petrol:
                    return _viewModel.PetrolAdaptMap[index];
                case AdaptType.Gas:
                    return _viewModel.GasAdaptMap[index];
                case AdaptType.Deviation:
                    return _viewModel.DeviationAdaptMap[index];

                default:
                    return null;
            }
        }

        /// <summary>
        /// Copies the adapt grid's selection as a block into the correction grid. The first and
        /// last selected cells become the corners. Rows are matched by the row header's position in
        /// AdaptRowHeaders, and columns by grid column index, so both maps must keep rows in header
        /// order and the same column layout.
        /// </summary>
        private void SelectCorrDatagridCells()
        {
            try
            {
                SfCorrtDataGrid.SelectionController.ClearSelections(false);
                object topSelectedRow = null;
                GridColumn topSelectedColumn = null;
                object bottomSelectedRow = null;
                GridColumn bottomSelectedColumn = null;
                var topRowsInfo = SfAdaptDataGrid.SelectionController.SelectedCells.FirstOrDefault();
                if (topRowsInfo != null)
                {
                    if (topSelectedRow == null)
                    {
                        var rowInfo = topRowsInfo.RowData as AdaptMapRow;
                        topSelectedRow = _viewModel.CorrectionMap[_viewModel.AdaptRowHeaders.IndexOf(rowInfo.RowHeader)];
                    }

                    if (topSelectedColumn == null)
                    {
                        var indexCollumn = SfAdaptDataGrid.Columns.IndexOf(topRowsInfo.ColumnCollection.FirstOrDefault());
                        topSelectedColumn = SfCorrtDataGrid.Columns[indexCollumn];
                    }

                    var bottomRowsInfo = SfAdaptDataGrid.SelectionController.SelectedCells.Last();
                    if (bottomSelectedRow == null)
                    {
                        var rowInfo = bottomRowsInfo.RowData as AdaptMapRow;
                        bottomSelectedRow = _viewModel.CorrectionMap[_viewModel.AdaptRowHeaders.IndexOf(rowInfo.RowHeader)];
                    }

                    if (bottomSelectedColumn == null)
                    {
                        var indexCollumn = SfAdaptDataGrid.Columns.IndexOf(bottomRowsInfo.ColumnCollection.LastOrDefault());
                        bottomSelectedColumn = SfCorrtDataGrid.Columns[indexCollumn];
                    }

                }


                // With nothing selected all four corners stay null; this call and any other
                // failure here are swallowed by the empty catch.
                SfCorrtDataGrid.SelectCells(topSelectedRow, topSelectedColumn, bottomSelectedRow, bottomSelectedColumn);
                if (_selectedCorrGrid != null && _selectedCorrGrid == false)
                {
                    SfCorrCellsSelectionChanged();
                }

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Mirror of SelectCorrDatagridCells in the other direction. Correction rows are matched to
        /// the currently shown adapt map through GetRowDataFromItemSource, then the adapt outline
        /// is redrawn when the correction grid is active.
        /// </summary>
        private void SelectAdaptDatagridCells()
        {
            try
            {
                SfAdaptDataGrid.SelectionController.ClearSelections(false);
                object topSelectedRow = null;
                GridColumn topSelectedColumn = null;
                object bottomSelectedRow = null;
                GridColumn bottomSelectedColumn = null;
                var topRowsInfo = SfCorrtDataGrid.SelectionController.SelectedCells.FirstOrDefault();
                if (topRowsInfo != null)
                {
                    if (topSelectedRow == null)
                    {
                        var rowInfo = topRowsInfo.RowData as CorrectionMapRow;
                        topSelectedRow = GetRowDataFromItemSource(_viewModel.AdaptRowHeaders.IndexOf(rowInfo.RowHeader));
                    }

                    if (topSelectedColumn == null)
                    {
                        var indexCollumn = SfCorrtDataGrid.Columns.IndexOf(topRowsInfo.ColumnCollection.FirstOrDefault());
                        topSelectedColumn = SfAdaptDataGrid.Columns[indexCollumn];
                    }

                    var bottomRowsInfo = SfCorrtDataGrid.SelectionController.SelectedCells.Last();
                    if (bottomSelectedRow == null)
                    {
                        var rowInfo = bottomRowsInfo.RowData as CorrectionMapRow;
                        bottomSelectedRow = GetRowDataFromItemSource(_viewModel.AdaptRowHeaders.IndexOf(rowInfo.RowHeader));
                    }

                    if (bottomSelectedColumn == null)
                    {
                        var indexCollumn = SfCorrtDataGrid.Columns.IndexOf(bottomRowsInfo.ColumnCollection.LastOrDefault());
                        bottomSelectedColumn = SfAdaptDataGrid.Columns[indexCollumn];
                    }

                }


                SfAdaptDataGrid.SelectCells(topSelectedRow, topSelectedColumn, bottomSelectedRow, bottomSelectedColumn);
            }
            catch
            {
                // ignored
            }
            if (_selectedCorrGrid != null && _selectedCorrGrid == true)
            {
                SfAdaptCellsSelectionChanged();
            }
        }

        /// <summary>
        /// The change-values buttons are enabled only while correction cells are selected. The
        /// selection is mirrored into the adapt grid when the correction grid was pressed last.
        /// </summary>
        private void SfCorrtDataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (SfCorrtDataGrid.SelectionController.SelectedCells.Count > 0)
            {
                _viewModel.IsEnabledChangeValuesButton = true;
            }
            else
            {
                _viewModel.IsEnabledChangeValuesButton = false;
            }
            if (_selectedCorrGrid != null && _selectedCorrGrid == true)
            {
                SelectAdaptDatagridCells();
            }
        }

        /// <summary>
        /// A visibility change re-runs the layout with no size info, so the grid heights follow
        /// expert mode.
        /// </summary>
        private void SfCorrtDataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnRenderSizeChanged(null);
        }

        /// <summary>
        /// Pressing the correction grid makes it the active grid and hides its old outline before
        /// the new selection forms. Only that grid keeps the highlight brush.
        /// </summary>
        private void SfCorrtDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _selectedCorrGrid = true;
            if (_fillHandleAdornerCorr != null)
            {
                _fillHandleAdornerCorr.Rect = new Rect(new Point(0, 0), new Point(0, 0));
            }

            SfCorrtDataGrid.RowSelectionBrush = _viewModel.SelectionBrush;
            SfAdaptDataGrid.RowSelectionBrush = Brushes.Transparent;
        }

        /// <summary>
        /// The outline is redrawn when the mouse is released, once the drag selection is complete.
        /// </summary>
        private void SfCorrtDataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SfCorrCellsSelectionChanged();
        }

        private void SfAdaptDataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SfAdaptDataGrid.RowSelectionBrush = Brushes.Transparent;
            SfAdaptCellsSelectionChanged();
        }

        /// <summary>
        /// Pressing the adapt grid makes it the active grid, hides its outline and gives it the
        /// highlight brush.
        /// </summary>
        private void SfAdaptDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            _selectedCorrGrid = false;
            if (_fillHandleAdornerAdapt != null)
            {
                _fillHandleAdornerAdapt.Rect = new Rect(new Point(0, 0), new Point(0, 0));
            }

            SfAdaptDataGrid.RowSelectionBrush = _viewModel.SelectionBrush;

        }

        /// <summary>
        /// Draws the adapt grid's selection outline with the FillHandleAdorner. Cells in column 0,
        /// the row-header column, are dropped first. Two or more cells give a block, one cell a
        /// single-cell box, and none removes the adorner.
        /// </summary>
        private void SfAdaptCellsSelectionChanged()
        {
            List<GridCellInfo> cells = (SfAdaptDataGrid.SelectionController as GridCellSelectionController).GetSelectedCells();
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                if (SfAdaptDataGrid.Columns.IndexOf(cells[i].Column) == 0)
                {
                    cells.Remove(cells[i]);
                }
            }
            var adornerLayer = AdornerLayer.GetAdornerLayer(SfAdaptDataGrid);
            if (cells.Count > 1)
            {
                // The first and last cells in the list are treated as the corners;
                // CalculateRectangle corrects the edges when the selection was dragged backwards.
                var topLeftCell = cells.First();
                var bottomRightCell = cells.Last();
                var headerAndRowWidth = 0.0;
                var cellHeight = SfAdaptDataGrid.RowHeight;
                var firstColIndex = SfAdaptDataGrid.Columns.IndexOf(topLeftCell.Column);
                var lastColIndex = SfAdaptDataGrid.Columns.IndexOf(bottomRightCell.Column) + 1;
                var firstRow = topLeftCell.RowData as AdaptMapRow;
                var firstMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == firstRow.RowHeader.Value);
                // Row positions get +1 to skip the header row, and the last one +2 so its edge
                // sits below that row. Example: RowHeight 20 with rows 2 to 4 selected gives y
                // from 60 to 120.
                var firstRowIndex = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow) + 1;
                var lastRow = bottomRightCell.RowData as AdaptMapRow;
                var lastMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == lastRow.RowHeader.Value);
                var lastRowIndex = _viewModel.AdaptRowHeaders.IndexOf(lastMatchingRow) + 2;

                var realfirstColumn = SfAdaptDataGrid.Columns.IndexOf(topLeftCell.Column);
                var realfirstRow = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow);
                var reallastColumn = SfAdaptDataGrid.Columns.IndexOf(bottomRightCell.Column);
                var realLastRow = _viewModel.AdaptRowHeaders.IndexOf(lastMatchingRow);

                for (int i = 1; i <= firstColIndex; i++)
                {
                    headerAndRowWidth += SfAdaptDataGrid.Columns[i].ActualWidth;
                }

                var topLeft = new Point(headerAndRowWidth, cellHeight * firstRowIndex);
                headerAndRowWidth = 0;

                // The right edge sums column widths through the last selected column, including
                // the row-header column.
                for (int i = 0; i < lastColIndex; i++)
                {
                    headerAndRowWidth += SfAdaptDataGrid.Columns[i].ActualWidth;
                }

                var bottomRight = new Point(headerAndRowWidth, cellHeight * lastRowIndex);

                CalculateRectangle(headerAndRowWidth, cellHeight, firstColIndex, lastColIndex, firstRowIndex,
                                   lastRowIndex, realfirstColumn, realfirstRow, reallastColumn, realLastRow, ref topLeft,
                                   ref bottomRight, SfAdaptDataGrid);

                var rect = new Rect(topLeft, bottomRight);
                // The adorner is created and added once per outline, then only its Rect is updated
                // on later selections.
                if (_fillHandleAdornerAdapt == null && adornerLayer != null)
                {
                    _fillHandleAdornerAdapt = new FillHandleAdorner(SfAdaptDataGrid);
                    adornerLayer.Add(_fillHandleAdornerAdapt);
                    _fillHandleAdornerAdapt.Rect = new Rect(new Point(0, 0), new Point(0, 0));
                }
                _fillHandleAdornerAdapt.Rect = rect;

            }
            else if (cells.Count == 1)
            {
                // The grid's own current-cell border is turned off so only the adorner outlines
                // the cell.
                SfAdaptDataGrid.CurrentCellBorderThickness = new Thickness(0);
                var topCell = cells.First();
                var cellHeight = SfAdaptDataGrid.RowHeight;
                var firstColIndex = SfAdaptDataGrid.Columns.IndexOf(topCell.Column);
                var firstRow = topCell.RowData as AdaptMapRow;
                var firstMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == firstRow.RowHeader.Value);
                var firstRowIndex = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow) + 1;
                var headerAndRowWidth = 0.0;
                for (int i = 1; i <= firstColIndex; i++)
                {
                    headerAndRowWidth += SfAdaptDataGrid.Columns[i].ActualWidth;
                }

                var topLeft = new Point(headerAndRowWidth, cellHeight * firstRowIndex);
                headerAndRowWidth = 0;

                for (int i = 0; i < firstColIndex + 1; i++)
                {
                    headerAndRowWidth += SfAdaptDataGrid.Columns[i].ActualWidth;
                }

                // A single cell's box is one row tall, from firstRowIndex to firstRowIndex + 1 row
                // heights.
                var bottomRight = new Point(headerAndRowWidth, cellHeight * (firstRowIndex + 1));
                var rect = new Rect(topLeft, bottomRight);

                if (_fillHandleAdornerAdapt == null && adornerLayer != null)
                {
                    _fillHandleAdornerAdapt = new FillHandleAdorner(SfAdaptDataGrid, rect);
                    adornerLayer.Add(_fillHandleAdornerAdapt);
                }
                else
                {
                    if (_fillHandleAdornerAdapt == null)
                    {
                        _fillHandleAdornerAdapt = new FillHandleAdorner(SfAdaptDataGrid, rect);
                        adornerLayer?.Add(_fillHandleAdornerAdapt);
                    }

                    _fillHandleAdornerAdapt.Rect = rect;
                    if (!_fillHandleAdornerAdapt.IsVisible)
                    {
                        _fillHandleAdornerAdapt.Visibility = System.Windows.Visibility.Visible;
                    }

                }
            }
            else
            {
                // With no data cells selected, the adorner is taken out of the layer and the field
                // reset, so the next selection builds a new one.
                if (_fillHandleAdornerAdapt != null)
                {
                    adornerLayer?.Remove(_fillHandleAdornerAdapt);
                }
                _fillHandleAdornerAdapt = null;
            }
        }

        /// <summary>
        /// Fixes the rectangle when the selection was dragged up, left or both, making the first
        /// listed cell lie below or right of the last. Each case rebuilds the corners from the
        /// reversed indices. When neither the rows nor the columns are reversed, the rectangle
        /// passed in is kept.
        /// </summary>
        private void CalculateRectangle(double width, double height, int firstColIndex, int lastColIndex,
            int firstRowIndex, int lastRowIndex, int realfirstColumn, int realfirstRow, int reallastColumn,
            int realLastRow, ref Point topLeft, ref Point bottomRight, SfDataGrid sfDataGrid)
        {

            // Both reversed: x runs from the left edge of the last column to the right edge of the
            // first, and y from the row after the first to the row before the last.
            if (realfirstColumn > reallastColumn && realfirstRow > realLastRow)
            {
                width = 0;
                for (int i = 0; i < lastColIndex - 1; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                topLeft = new Point(width, height * (firstRowIndex + 1));
                width = 0;

                for (int i = 0; i < firstColIndex + 1; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                bottomRight = new Point(width, height * (lastRowIndex - 1));
            }
            else if (realfirstColumn > reallastColumn)
            {
                width = 0;
                for (int i = 1; i < lastColIndex; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                topLeft = new Point(width, height * (lastRowIndex));
                width = 0;

                for (int i = 0; i <= firstColIndex; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                bottomRight = new Point(width, height * (firstRowIndex));
            }
            else if (realfirstRow > realLastRow)
            {
                width = 0;
                for (int i = 0; i < lastColIndex; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                topLeft = new Point(width, height * (firstRowIndex + 1));
                width = 0;

                for (int i = 0; i <= firstColIndex - 1; i++)
                {
                    width += sfDataGrid.Columns[i].ActualWidth;
                }

                bottomRight = new Point(width, height * (lastRowIndex - 1));
            }
        }

        /// <summary>
        /// The correction grid's counterpart of SfAdaptCellsSelectionChanged. In the block case the
        /// left edge sums columns from 0 up to the first selected column. The row-selection brush
        /// is cleared at the end, so only the outline marks the selection.
        /// </summary>
        private void SfCorrCellsSelectionChanged()
        {
            List<GridCellInfo> cells = (SfCorrtDataGrid.SelectionController as GridCellSelectionController).GetSelectedCells();
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                if (SfCorrtDataGrid.Columns.IndexOf(cells[i].Column) == 0)
                {
                    cells.Remove(cells[i]);
                }
            }
            var adornerLayer = AdornerLayer.GetAdornerLayer(SfCorrtDataGrid);
            if (cells.Count > 1)
            {
                SfCorrtDataGrid.CurrentCellBorderThickness = new Thickness(0);
                var topLeftCell = cells.First();
                var bottomRightCell = cells.Last();
                var headerAndRowWidth = 0.0;
                var cellHeight = SfCorrtDataGrid.RowHeight;
                var firstColIndex = SfCorrtDataGrid.Columns.IndexOf(topLeftCell.Column);
                // As in the adapt grid, the last column index is stored one past the selection so
                // the width loop includes that column.
                var lastColIndex = SfCorrtDataGrid.Columns.IndexOf(bottomRightCell.Column) + 1;
                var firstRow = topLeftCell.RowData as CorrectionMapRow;
                var firstMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == firstRow.RowHeader.Value);
                var firstRowIndex = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow) + 1;
                var lastRow = bottomRightCell.RowData as CorrectionMapRow;
                var lastMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == lastRow.RowHeader.Value);
                var lastRowIndex = _viewModel.AdaptRowHeaders.IndexOf(lastMatchingRow) + 2;

                var realfirstColumn = SfCorrtDataGrid.Columns.IndexOf(topLeftCell.Column);
                var realfirstRow = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow);
                var reallastColumn = SfCorrtDataGrid.Columns.IndexOf(bottomRightCell.Column);
                var realLastRow = _viewModel.AdaptRowHeaders.IndexOf(lastMatchingRow);

                for (int i = 0; i < firstColIndex; i++)
                {
                    headerAndRowWidth += SfCorrtDataGrid.Columns[i].ActualWidth;
                }

                var topLeft = new Point(headerAndRowWidth, cellHeight * firstRowIndex);
                headerAndRowWidth = 0;

                for (int i = 0; i < lastColIndex; i++)
                {
                    headerAndRowWidth += SfCorrtDataGrid.Columns[i].ActualWidth;
                }

                var bottomRight = new Point(headerAndRowWidth, cellHeight * lastRowIndex);

                CalculateRectangle(headerAndRowWidth, cellHeight, firstColIndex, lastColIndex, firstRowIndex,
                                   lastRowIndex, realfirstColumn, realfirstRow, reallastColumn, realLastRow, ref topLeft,
                                   ref bottomRight, SfCorrtDataGrid);

                var rect = new Rect(topLeft, bottomRight);
                // A new adorner starts with an empty Rect and then takes the computed rectangle,
                // so it is never shown at a stale position.
                if (_fillHandleAdornerCorr == null && adornerLayer != null)
                {
                    _fillHandleAdornerCorr = new FillHandleAdorner(SfCorrtDataGrid, rect);
                    adornerLayer.Add(_fillHandleAdornerCorr);
                    _fillHandleAdornerCorr.Rect = new Rect(new Point(0, 0), new Point(0, 0));
                }
                _fillHandleAdornerCorr.Rect = rect;

            }
            else if (cells.Count == 1)
            {
                SfCorrtDataGrid.CurrentCellBorderThickness = new Thickness(0);
                var topCell = cells.First();
                var cellHeight = SfCorrtDataGrid.RowHeight;
                var firstColIndex = SfCorrtDataGrid.Columns.IndexOf(topCell.Column);
                var firstRow = topCell.RowData as CorrectionMapRow;
                var firstMatchingRow = _viewModel.AdaptRowHeaders.Find(x => x.Value == firstRow.RowHeader.Value);
                var firstRowIndex = _viewModel.AdaptRowHeaders.IndexOf(firstMatchingRow) + 1;
                var headerAndRowWidth = 0.0;
                for (int i = 1; i <= firstColIndex; i++)
                {
                    headerAndRowWidth += SfCorrtDataGrid.Columns[i].ActualWidth;
                }

                var topLeft = new Point(headerAndRowWidth, cellHeight * firstRowIndex);
                headerAndRowWidth = 0;

                for (int i = 0; i < firstColIndex + 1; i++)
                {
                    headerAndRowWidth += SfCorrtDataGrid.Columns[i].ActualWidth;
                }

                var bottomRight = new Point(headerAndRowWidth, cellHeight * (firstRowIndex + 1));
                var rect = new Rect(topLeft, bottomRight);

                if (_fillHandleAdornerCorr == null && adornerLayer != null)
                {
                    _fillHandleAdornerCorr = new FillHandleAdorner(SfCorrtDataGrid, rect);
                    adornerLayer.Add(_fillHandleAdornerCorr);
                    _fillHandleAdornerCorr.Rect = new Rect(new Point(0, 0), new Point(0, 0));
                }

                // Covers a missing adorner layer: the adorner is still created so Rect can be set,
                // and it is added only when a layer exists.
                if (_fillHandleAdornerCorr == null)
                {
                    _fillHandleAdornerCorr = new FillHandleAdorner(SfCorrtDataGrid, rect);
                    adornerLayer?.Add(_fillHandleAdornerCorr);
                }
                _fillHandleAdornerCorr.Rect = rect;
                if (!_fillHandleAdornerCorr.IsVisible)
                {
                    _fillHandleAdornerCorr.Visibility = System.Windows.Visibility.Visible;
                }

            }
            else
            {
                // With no data cells selected, the outline is removed from the layer and the
                // reference cleared.
                if (_fillHandleAdornerCorr != null)
                {
                    adornerLayer?.Remove(_fillHandleAdornerCorr);
                }
                _fillHandleAdornerCorr = null;
            }
            SfCorrtDataGrid.RowSelectionBrush = Brushes.Transparent;
        }

        private void ColumnHeader_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion Event Handlers
    }
}
