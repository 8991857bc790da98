/*
 * Code-behind for the adaptation step, showing two FastWpfGrid tables over one
 * AdaptationViewModel: the adaptation grid (FastAdaptGrid) and the correction grid
 * (FastCorrectionGrid). On Loaded it builds both grid models, subscribes to InvalidateGridEvent
 * and to the view model's DrawPoint, adds one point adorner per grid and switches to the deviation
 * table; OnUnloaded removes both subscriptions. OnRenderSizeChanged derives cell sizes and font
 * size from the panel size and runs again on every resize and visibility change. A selection in
 * either grid is mirrored into the other through two guard flags, so correction edits can use cell
 * addresses from either grid. After each correction edit the touched rows are invalidated, and
 * profile parameters are pushed when EcuControlService.CanQuery is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Aura.Comm;
using Aura.Core.Common;
using Aura.Core.Models;
using Aura.Installation.Models;
using Aura.Installation.Models.Adaptation;
using Aura.Installation.Resources;
using Aura.Installation.Resources.Adorners;
using Aura.Installation.ViewModels.Steps;
using FastWpfGrid;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Point = System.Windows.Point;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for AdaptView.xaml
    /// </summary>
    public partial class AdaptView
    {
        /// <summary>
        /// Хранит ссылку на модель представления втаблицы адаптации
        /// </summary>
        private AdaptationViewModel _viewModel { get; set; }

        /// <summary>
        /// Хранит ссылку на таблицу
        /// </summary>
        private FastAdaptGrid _model;

        /// <summary>
        /// Хранит ссылку на  цвет акцента темы
        /// </summary>
        private SolidColorBrush _accentColorBrush;

        /// <summary>
        /// Рамка режимов грида
        /// </summary>
        private FastWpfGridPointAdorner _fastAdaptGridAdorner;

        /// <summary>
        /// Рамка режимов грида
        /// </summary>
        private FastWpfGridPointAdorner _fastCorrectionGridAdorner;

        /// <summary>
        /// Экземпляр класса для получения событий формы
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Время загрузки представления
        /// </summary>
        private DateTime _currentTime;

        /// <summary>
        /// Стандарный конструктор
        /// </summary>
        public AdaptView()
        {
            // The accent brush is read before InitializeComponent so that InitFastGrid can later
            // copy its colour into both grids' line colour; the resource must be a SolidColorBrush
            // or the cast throws.
            _accentColorBrush = (SolidColorBrush)Application.Current.Resources["AccentColorBrush"];
            InitializeComponent();
            // Registers the redraw callback with CommunicationModule, so a call through
            // ColorFastWpfGrid clears the selection and refreshes both grids from outside this
            // view.
            CommunicationModule.ColorFastWpfGrid = RedrawFastWpfGrid;
        }

        /// <summary>
        /// Устанавливает ссылку на модель представления
        /// </summary>
        /// <returns></returns>
        protected override ViewModels.StepViewModel OnCreateViewModel()
        {
            // The instance is kept in _viewModel as well as returned to the base class, because
            // every handler below reads the field directly.
            return _viewModel = new AdaptationViewModel();
        }
        
        /// <summary>
        /// Only InvalidateEvent.Hard triggers work, refreshing both grids; any other event value is
        /// ignored.
        /// </summary>
        private void InvalidateGridFired(InvalidateEvent type)
        {
            switch (type)
            {
                case InvalidateEvent.Hard:
                    {
                        FastAdaptGrid.NotifyRefresh();
                        FastCorrectionGrid.NotifyRefresh();
                    }
                    break;
            }
        }

        
        private void StepView_Loaded(object sender, RoutedEventArgs e)
        {
            // The load time marks the start of the stability window that ViewModel_DrawPoint
            // compares against StabilityTime before it records collected points.
            _currentTime = DateTime.Now;
            InitFastGrid();

            if (_eventAggregator == null)
                _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            // The third argument makes Prism keep a strong reference to this handler, so the
            // Unsubscribe in OnUnloaded is what releases it; ThreadOption.UIThread delivers the
            // refresh on the UI thread.
            _eventAggregator.GetEvent<InvalidateGridEvent>().Subscribe(InvalidateGridFired, ThreadOption.UIThread, true);

            // Called with null arguments to start on the deviation table; it does nothing if the
            // deviation radio button is already checked, for example on a second Loaded.
            DeviationPanel_PreviewMouseLeftButtonDown(null, null);

            try
            {
                // Existing adorners are searched first so that a repeated Loaded does not stack a
                // second point adorner on the same grid; the field is assigned only when a new
                // adorner is created here.
                var _fastAdaptGridAdorners = AdornerLayer.GetAdornerLayer(FastAdaptGrid)?.GetAdorners(FastAdaptGrid);
                if (_fastAdaptGridAdorners?.FirstOrDefault(x => x is FastWpfGridPointAdorner) == null)
                {
                    _fastAdaptGridAdorner = new FastWpfGridPointAdorner(FastAdaptGrid);
                    AdornerLayer.GetAdornerLayer(FastAdaptGrid)?.Add(_fastAdaptGridAdorner);
                }

                var _fastCorrectionGridAdorners = AdornerLayer.GetAdornerLayer(FastCorrectionGrid)?.GetAdorners(FastCorrectionGrid);
                if (_fastCorrectionGridAdorners?.FirstOrDefault(x => x is FastWpfGridPointAdorner) == null)
                {
                    _fastCorrectionGridAdorner = new FastWpfGridPointAdorner(FastCorrectionGrid);
                    AdornerLayer.GetAdornerLayer(FastCorrectionGrid)?.Add(_fastCorrectionGridAdorner);
                }
            }
            catch (Exception)
            {

            }

            // DrawPoint is attached only while the view is visible, and OnUnloaded detaches it
            // again.
            if (IsVisible)
            {
                _viewModel.DrawPoint += ViewModel_DrawPoint;
            }

            // In expert mode the layout is left to the size-changed events; otherwise it is
            // computed once here with a null sizeInfo, so the base handler is skipped.
            if (!AppView.Instance.IsExpertMode)
            {
                OnRenderSizeChanged(null);
            }
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            // Removing a handler that was never attached is a no-op for a C# event, so this is
            // fine even when IsVisible was false at load.
            _viewModel.DrawPoint -= ViewModel_DrawPoint;
            // The null-conditional covers an unload that happens before Loaded has resolved the
            // event aggregator.
            _eventAggregator?.GetEvent<InvalidateGridEvent>().Unsubscribe(InvalidateGridFired);
        }

        /// <summary>
        /// Инициализация быстрого грида
        /// </summary>
        private void InitFastGrid()
        {
            // A new model is built each time the shown table changes; both models share the same
            // view model, with true for the adaptation grid and false for the correction grid.
            FastAdaptGrid.Model = _model = new FastAdaptGrid(_viewModel, true);
            FastAdaptGrid.GridLineColor  = _accentColorBrush.Color;                            

            FastAdaptGrid.HeaderBackground = Color.FromRgb(214, 214, 214);
            FastAdaptGrid.HeaderCurrentBackground = Color.FromRgb(214, 214, 214);

            // _model ends up holding the correction grid's model, since it is overwritten by this
            // second assignment.
            FastCorrectionGrid.Model = _model = new FastAdaptGrid(_viewModel, false);
            FastCorrectionGrid.GridLineColor = _accentColorBrush.Color;
            FastCorrectionGrid.HeaderBackground = Color.FromRgb(214, 214, 214);
            FastCorrectionGrid.HeaderCurrentBackground = Color.FromRgb(214, 214, 214);
        }

        /// <summary>
        /// Обработчик события изменения размера формы
        /// </summary>
        /// <param name="sizeInfo">Объект с информацией об изменении размера формы</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Any resize first drops the selection in both grids, because the cells are rebuilt
            // below.
            DeselectGridCells();

            if (sizeInfo != null)
            {
                base.OnRenderSizeChanged(sizeInfo);
            }

            double correctionHeight = 0;

            // In expert mode the panel height is split evenly between the two grids; otherwise
            // correctionHeight stays 0, so the correction grid gets zero height. Example: 600
            // becomes 300 for each grid.
            double height = TablesPanel.ActualHeight;
            if (height > 0 && AppView.Instance.IsExpertMode)
            {
                height /= 2;
                correctionHeight = height;
            }                

            AdaptTable.Height = height;

            if (height > 0)
            {
                //для того чтобы ячейки грида построились заново после ресайза, надо в модель передать новую кол-во строк 
                _viewModel.FastGridRowHeight = FastAdaptGrid.CellHeight = FastAdaptGrid.HeaderHeight = Convert.ToInt32(Math.Floor((height - 60) / 17));
                // Cell height and width both subtract 60 and divide by 17, then floor. Example: a
                // height of 400 gives (400 - 60) / 17 = 20, and a width of 800 gives 740 / 17 =
                // 43.5, floored to 43.
                FastAdaptGrid.CellWidth = Convert.ToInt32(Math.Floor((FastAdaptGrid.ActualWidth - 60) / 17));
                FastAdaptGrid.Height = height;

                // The correction grid gets the same cell height and takes its cell width from the
                // adaptation grid's ActualWidth, so the two grids keep matching columns.
                _viewModel.FastGridRowHeight = FastCorrectionGrid.CellHeight = FastCorrectionGrid.HeaderHeight = Convert.ToInt32(Math.Floor((height - 60) / 17));
                FastCorrectionGrid.CellWidth = Convert.ToInt32(Math.Floor((FastAdaptGrid.ActualWidth - 60) / 17));
                // Only the height differs between the grids: correctionHeight, which is 0 outside
                // expert mode.
                FastCorrectionGrid.Height = correctionHeight;

                FastAdaptGrid.NotifyRefresh();
                FastCorrectionGrid.NotifyRefresh();


                // Font size is chosen from width / 16 and height / 16. Below 44 or 24 (or a new
                // width under 1000) it is 9; a width ratio in [44, 56.1) or a height ratio in (23,
                // 32) gives 15; otherwise 20. Example: width 800 and height 500 give 50 and 31.25,
                // so 15.
                if ((sizeInfo != null && sizeInfo.NewSize.Width < 1000) ||
                    FastAdaptGrid.ActualWidth / 16 < 44 || FastAdaptGrid.Height / 16 < 24)
                {
                    FastAdaptGrid.CellFontSize = 9;
                    FastCorrectionGrid.CellFontSize = 9;
                }
                else if (FastAdaptGrid.ActualWidth / 16 >= 44 && FastAdaptGrid.ActualWidth / 16 < 56.1 ||
                         FastAdaptGrid.Height / 16 > 23 && FastAdaptGrid.Height / 16 < 32)
                {
                    FastAdaptGrid.CellFontSize = 15;
                    FastCorrectionGrid.CellFontSize = 15;
                }
                else
                {
                    FastAdaptGrid.CellFontSize = 20;
                    FastCorrectionGrid.CellFontSize = 20;
                }
                // смещать панель с кнопками настройки и сохранения адаптации
                LeanRichGrid.Margin = new Thickness(0, FastAdaptGrid.HeaderHeight+5, 10, 0);
            }
        }

        /// <summary>
        /// Обработчик события изменения размера формы
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void TablesPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Panel resizes reuse the same layout code with a null sizeInfo, so the base handler
            // runs only for real render-size changes.
            OnRenderSizeChanged(null);
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The command runs only if CanExecute allows it, and only then is the event marked
            // handled; the steps after this block run in every case.
            if (ViewModel.CancelParametersCommand.CanExecute(null))
            {
                ViewModel.CancelParametersCommand.Execute(null);
                e.Handled = true;
            }
            DeselectGridCells();
            // CancelEdit is followed immediately by BeginEdit, so the view model is reverted and
            // then put back into an editing state before both grids are redrawn.
            ViewModel.CancelEdit();
            ViewModel.BeginEdit();

            FastCorrectionGrid.NotifyRefresh();
            FastAdaptGrid.NotifyRefresh();
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку очиски
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private async void ClearTimesButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter picks the table to clear: "Petrol" passes 19 and "Gas"
            // passes 20. Any other value clears nothing but still refreshes the adaptation grid.
            var button = (Button)sender;
            var param = button.CommandParameter.ToString();
            if (_viewModel != null)
            {
                if (param == "Petrol")
                {
                    await _viewModel.ClearTimeTable(19);
                }
                else if (param == "Gas")
                {
                    await _viewModel.ClearTimeTable(20);
                }

                FastAdaptGrid.NotifyRefresh();
            }
        }

        /// <summary>
        /// Обработчик изменения адаптации
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // HandleMethodSelection gates the confirmation, so selection changes made while it is
            // false are not confirmed. It is reset to false at the end of every call.
            if (_viewModel.HandleMethodSelection)
            {
                var cancel = await _viewModel.CanceledChangedMethodAsync();
                if (cancel)
                {
                    var cmb = (ComboBox)sender;
                    // The handler is detached while the previous item (RemovedItems[0]) is
                    // restored, so the restoring change does not re-enter this method. This
                    // assumes a previous item was selected.
                    MethodComboBox.SelectionChanged -= ComboBox_SelectionChanged;
                    cmb.SelectedItem = e.RemovedItems[0];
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
        /// Обработчик нажатия кнопки вывода таблиц бензина
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void PetrolMapButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting Table before InitFastGrid lets the new grid models read the petrol table;
            // the same order holds for the gas and deviation handlers.
            _viewModel.Table = AdaptType.Petrol;
            InitFastGrid();
        }

        /// <summary>
        /// Обработчик нажатия кнопки вывода таблиц газа
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void GasMapButtonClick(object sender, RoutedEventArgs e)
        {
            _viewModel.Table = AdaptType.Gas;
            InitFastGrid();
        }

        /// <summary>
        /// Обработчик нажатия кнопки вывода таблиц отклонений
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void DeviationButtonClick(object sender, RoutedEventArgs e)
        {
            // The deviation data is prepared before Table switches to Deviation, so the grid
            // models built next have data to read.
            _viewModel.PrepareDeviationTable();
            _viewModel.Table = AdaptType.Deviation;
            InitFastGrid();
        }
            
        /// <summary>
        /// Обработчик нажатия  кнопки вывода таблиц отклонени
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void DeviationPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The panel handlers act only when their radio button is not yet checked, so clicking
            // the table already shown does not rebuild the grids. IsChecked.Value throws if the
            // button's state is null.
            if (!DeviationRadioButton.IsChecked.Value)
            {
                DeselectGridCells();
                DeviationRadioButton.IsChecked = true;
                DeviationButtonClick(null, null);
            }
        }

        /// <summary>
        /// Обработчик нажатия  кнопки вывода таблиц газа
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void GasPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!GasRadioButton.IsChecked.Value)
            {
                DeselectGridCells();
                GasRadioButton.IsChecked = true;
                GasMapButtonClick(null, null);
            }
        }

        /// <summary>
        /// Обработчик нажатия загрузки таблиц бензина
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void PetrolPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!PetrolRadioButton.IsChecked.Value)
            {
                DeselectGridCells();
                PetrolRadioButton.IsChecked = true;
                PetrolMapButtonClick(null, null);
            }
        }

        private void ViewModel_DrawPoint(decimal rpm, decimal timing)
        {
            if(_fastAdaptGridAdorner != null) { 
                Point point = new Point();        
                // The RPM header nearest to rpm is found by absolute distance; on a tie, OrderBy
                // is stable, so the lower-indexed header wins. X then grows by 0.0625 per header
                // index plus up to 0.03125 for the offset within half a cell on either side.
                var closest = _viewModel.AdaptColumnHeaders.OrderBy(x => Math.Abs((decimal)x.Value - rpm)).First();
                var indexX = _viewModel.AdaptColumnHeaders.IndexOf(closest);

                // When the nearest header is at or above rpm, the point lies in the half cell
                // before it. At index 0, X stays at the default 0.
                if (closest.Value >= rpm)
                {
                    if (indexX > 0)
                    {
                        //высчитываем подвинутость
                        var prev = _viewModel.AdaptColumnHeaders[indexX-1];
                        var half = (closest.Value - prev.Value) / 2;
                        var use = rpm - (prev.Value + half);

                        // Example: headers 1000, 1500 and 2000 with rpm 1400 give closest 1500 at
                        // index 1, half 250 and use 1400 - 1250 = 150, so X = 0.0625 + 0.03125 *
                        // 0.6 = 0.08125. For rpm 1250, X = 0.0625.
                        point.X = (double)(((0.0625M) * indexX) + ((0.03125M) * (use / half)));
                    }
                }
                else if (closest.Value < rpm)
                {
                    if (indexX < _viewModel.AdaptColumnHeaders.Count - 1)
                    {
                        var next = _viewModel.AdaptColumnHeaders[indexX+1];
                        var half = (next.Value - closest.Value) / 2;
                        var diff = rpm - closest.Value;
                        // Example with the same headers and rpm 1600: closest is 1500 at index 1,
                        // next is 2000, half is 250 and diff is 100, so X = 0.0625 + 0.03125 +
                        // 0.03125 * 0.4 = 0.10625. At rpm 1750, X reaches 0.125, matching the
                        // value the next header's branch starts from.
                        point.X = (double)(((0.0625M) * indexX) + 0.03125M + ((0.03125M) * (diff / half)));
                    }
                    else
                    {
                        // Past the last header the previous gap sets the half width, and diff is
                        // clamped to it, so X never exceeds 0.0625 * (index + 1). This branch
                        // reads index - 1, so it needs at least two headers.
                        var current = _viewModel.AdaptColumnHeaders[indexX];
                        var prev = _viewModel.AdaptColumnHeaders[indexX-1];
                        var half = (closest.Value - prev.Value) / 2;
                        var diff = rpm - current.Value;
                        if(diff > half)
                        {
                            diff = half;
                        }
                        point.X = (double)(((0.0625M) * indexX) + 0.03125M + ((0.03125M) * (diff / half)));
                    }
                }

                // The Y coordinate uses the same nearest-header and half-cell arithmetic over
                // AdaptRowHeaders with timing, including the clamp past the last row.
                var closestY = _viewModel.AdaptRowHeaders.OrderBy(x => Math.Abs(x.Value - timing)).First();
                var indexY = _viewModel.AdaptRowHeaders.IndexOf(closestY);
                if (closestY.Value >= timing)
                {
                    if (indexY > 0)
                    {
                        var prev = _viewModel.AdaptRowHeaders[indexY-1];
                        var half = (closestY.Value - prev.Value) / 2M;
                        var use = timing - (prev.Value + half);
                        point.Y = (double)(((0.0625M) * indexY) + ((0.03125M) * (use / half)));
                    }
                }
                else if(closestY.Value < timing)
                {
                    if(indexY < _viewModel.AdaptRowHeaders.Count - 1)
                    {
                        var next = _viewModel.AdaptRowHeaders[indexY+1];
                        var half = (next.Value - closestY.Value) / 2M;
                        var diff = timing - closestY.Value;
                        point.Y = (double)(((0.0625M) * indexY) + 0.03125M + ((0.03125M) * (diff / half)));
                    }
                    else
                    {
                        var current = _viewModel.AdaptRowHeaders[indexY];
                        var prev = _viewModel.AdaptRowHeaders[indexY-1];
                        var half = (closestY.Value - prev.Value) / 2M;
                        var diff = timing - current.Value;
                        if(diff > half)
                        {
                            diff = half;
                        }
                        point.Y = (double)(((0.0625M) * indexY) + 0.03125M + ((0.03125M) * (diff / half)));
                    }
                }

                // Both adorners receive the same point, so the marker sits on the same cell in
                // both grids.
                _fastAdaptGridAdorner.Point = point;
                _fastCorrectionGridAdorner.Point = point;

                // Points are collected only after more than StabilityTime milliseconds have passed
                // since the view loaded, and only when StabilityTime itself is above 100.
                if(((DateTimeOffset)DateTime.Now).Subtract(_currentTime).TotalMilliseconds > _viewModel.StabilityTime) {
                    if(_viewModel.StabilityTime > 100) {
                        if(_viewModel.UpdateCollectedTimePoints(_viewModel.Table, indexY))
                        {
                            // When the view model reports an update for row indexY, that
                            // adaptation-grid row is redrawn through the grid's Dispatcher, so the
                            // invalidation runs on the grid's thread.
                            this.FastAdaptGrid.Dispatcher.Invoke(new Action(() => {
                                FastAdaptGrid.InvalidateRow(indexY);
                            }));
                        }
                    }
                }
            }
        }

        private void RedrawFastWpfGrid(string theme)
        {
            // The theme argument is not read; every call clears the selection and refreshes both
            // grids.
            DeselectGridCells();
            FastAdaptGrid.NotifyRefresh();
            FastCorrectionGrid.NotifyRefresh();
            Console.WriteLine("RedrawFastWpfGrid");
        }

        /// <summary>
        /// Сбросить выделенные клетки в гридах
        /// </summary>
        private void DeselectGridCells()
        {
            FastAdaptGrid.ClearSelected();
            FastCorrectionGrid.ClearSelected();
        }

        /// <summary>
        /// Проверка видимости таблицы
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void CorrectionGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Layout is recomputed when the correction grid's visibility changes, so the height
            // split and cell sizes follow whether it is shown.
            OnRenderSizeChanged(null);
        }

        private bool _userSelectAdaptGrid;
        private bool _userSelectCorrGrid;

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview event handled stops the wheel event from reaching the grids, so
            // scrolling the mouse does not scroll them.
            e.Handled = true;
        }

        // кнопки изменения значений таблицы корректировок
        private void ButtonCellValue_Click(object sender, RoutedEventArgs e)
        {
            // The selection is read from the adaptation grid but the edits go to CorrectionMap.
            // This works because selections are mirrored between the grids, so the addresses
            // match.
            List<FastGridCellAddress> selectedCells = FastAdaptGrid.GetSelectedModelCells().ToList();
            if (selectedCells.Count > 0)
            {
                _viewModel.IsEnabledChangeValuesButton = false;
                var button = (Button)sender;
                var param = button.CommandParameter.ToString();
                int val=0;
                // If the parameter does not parse, val stays 0 and each selected cell is left
                // unchanged. Example: "-1" lowers each selected correction cell by 1.
                int.TryParse(param, out val);
                foreach (var cell in selectedCells)
                {                    
                    int rowIndex = (int)cell.Row;
                    int colIndex = (int)cell.Column;
                    // The row and column casts expect non-null addresses; casting a null int?
                    // throws.
                    _viewModel.CorrectionMap[rowIndex].Cells[colIndex].Value += val;                    
                }
                _viewModel.IsEnabledChangeValuesButton = true;
                // When EcuControlService.CanQuery is false, the change is written into the profile
                // parameters. The same step follows every correction edit below.
                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
                InvalidateSelectedRows(selectedCells);
            }
        }

        private void InvalidateSelectedRows(List<FastGridCellAddress> cells)
        {
            // Each row is invalidated once, however many cells were selected in it. Example: cells
            // (2,3), (2,4) and (5,3) invalidate rows 2 and 5.
            List<int?> invalidRows = new List<int?>();
            foreach (FastGridCellAddress cell in cells)
            {
                if (!invalidRows.Contains(cell.Row))
                {
                    invalidRows.Add(cell.Row);
                    FastCorrectionGrid.InvalidateRow((int)cell.Row);
                }
            }
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку сброса адаптации
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private async void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // The correction grid is redrawn only when ResetCorrectionTable reports that a
                // reset happened.
                var reset = await _viewModel.ResetCorrectionTable();      
                if (reset)
                {
                    FastCorrectionGrid.NotifyRefresh();
                }     
            }
        }


        /// <summary>
        /// Обработчик нажатия кнопки "установит значения ячеек в 0"
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void SetToZeroCellsButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Zeroing the table always redraws the whole correction grid, since every cell may
                // have changed.
                _viewModel.SetToZeroCorrTable();

                if (!_viewModel.EcuControlService.CanQuery)
                {
                    _viewModel.SetProfileParameters();
                }
                FastCorrectionGrid.NotifyRefresh();
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Запретить изменения ячеек"
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            // The lock state is set only on the cells selected in the correction grid. An empty
            // selection changes no cell, but the profile push and row invalidation below still
            // run.
            List<FastGridCellAddress> selectedCells = FastCorrectionGrid.GetSelectedModelCells().ToList();
            foreach (FastGridCellAddress cell in selectedCells)
            {
                int rowIndex = (int)cell.Row;
                int colIndex = (int)cell.Column;                
                // IsUnlocked is false here and true in UnlockButton_Click; both handlers follow
                // the same profile push and row redraw.
                _viewModel.CorrectionMap[rowIndex].Cells[colIndex].IsUnlocked = false;
            }

            if (!_viewModel.EcuControlService.CanQuery)
            {
                _viewModel.SetProfileParameters();
            }
            InvalidateSelectedRows(selectedCells);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Разрешить изменения ячеек"
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            List<FastGridCellAddress> selectedCells = FastCorrectionGrid.GetSelectedModelCells().ToList();
            foreach (FastGridCellAddress cell in selectedCells)
            {
                int rowIndex = (int)cell.Row;
                int colIndex = (int)cell.Column;
                _viewModel.CorrectionMap[rowIndex].Cells[colIndex].IsUnlocked = true;                
            }

            if (!_viewModel.EcuControlService.CanQuery)
            {
                _viewModel.SetProfileParameters();
            }
            InvalidateSelectedRows(selectedCells);
        }

        /// <summary>
        /// Обработчик изменения выеделенных ячеек в таблице адаптации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FastAdaptGrid_SelectedCellsChanged(object sender, FastWpfGrid.SelectionChangedEventArgs e)
        {
            // Only user-made selections are mirrored, and not while the correction grid's handler
            // is mid-copy. Any selection event that does not pass both checks disables the
            // change-values buttons.
            if (e.IsInvokedByUser && !_userSelectCorrGrid)
            {
                // This flag is raised while the selection is copied into the other grid, so any
                // selection event raised during SetSelectedRectangle is not copied back.
                _userSelectAdaptGrid = true;
                List<FastGridCellAddress> selectedCells = FastAdaptGrid.GetSelectedModelCells().ToList();
                if (selectedCells.Count == 1)
                {
                    // A single cell becomes a one-cell rectangle at the same row and column in the
                    // other grid.
                    FastCorrectionGrid.SetSelectedRectangle(new FastGridCellAddress(selectedCells[0].Row, selectedCells[0].Column), new FastGridCellAddress(selectedCells[0].Row, selectedCells[0].Column));
                }
                else if (selectedCells.Count > 1)
                {
                    // Several cells become one rectangle, from the first to the last cell in
                    // column-then-row order.
                    FastGridCellAddress firstCell = GetFirstOrLastCell(selectedCells, true);
                    FastGridCellAddress lastCell = GetFirstOrLastCell(selectedCells, false);
                    FastCorrectionGrid.SetSelectedRectangle(new FastGridCellAddress(firstCell.Row, firstCell.Column), new FastGridCellAddress(lastCell.Row, lastCell.Column));
                }
                _userSelectAdaptGrid = false;
                _viewModel.IsEnabledChangeValuesButton = true;
            }
            else
            {
                // Programmatic or echoed selection changes leave the change-values buttons
                // disabled.
                _viewModel.IsEnabledChangeValuesButton = false;
            }
        }
        /// <summary>
        /// Обработчик изменения выделенных ячеек в таблице корректировок
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FastCorrectionGrid_SelectedCellsChanged(object sender, FastWpfGrid.SelectionChangedEventArgs e)
        {
            // Mirror of the adaptation-grid handler, with the guard flags swapped, so a
            // correction-grid selection is copied to the adaptation grid once.
            if (e.IsInvokedByUser && !_userSelectAdaptGrid)
            {
                _userSelectCorrGrid = true;
                List<FastGridCellAddress> selectedCells = FastCorrectionGrid.GetSelectedModelCells().ToList();
                if (selectedCells.Count == 1)
                {
                    FastAdaptGrid.SetSelectedRectangle(new FastGridCellAddress(selectedCells[0].Row, selectedCells[0].Column), new FastGridCellAddress(selectedCells[0].Row, selectedCells[0].Column));
                }
                else if (selectedCells.Count > 1)
                {
                    FastGridCellAddress firstCell = GetFirstOrLastCell(selectedCells, true);
                    FastGridCellAddress lastCell = GetFirstOrLastCell(selectedCells, false);
                    FastAdaptGrid.SetSelectedRectangle(new FastGridCellAddress(firstCell.Row, firstCell.Column), new FastGridCellAddress(lastCell.Row, lastCell.Column));
                }
                _userSelectCorrGrid = false;
                _viewModel.IsEnabledChangeValuesButton = true;
            }
            else
            {
                _viewModel.IsEnabledChangeValuesButton = false;
            }
        }
        /// <summary>
        /// Нахождение первой или последней ячейки
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="first"></param>
        private FastGridCellAddress GetFirstOrLastCell(List<FastGridCellAddress> cells, bool first)
        {
            if (first)
            {
                // Cells are ordered by column, then by row, with a null coordinate counted as 0.
                // Example: a selection of rows 1–2 across columns 3–4 gives first (row 1, column
                // 3) and last (row 2, column 4).
                return cells.OrderBy(p => p.Column ?? 0).ThenBy(p => p.Row ?? 0).First(); // Столбцы первыми сравниваем! 
            }
            else
            {
                return cells.OrderBy(p => p.Column ?? 0).ThenBy(p => p.Row ?? 0).Last();
            }
        }
        /// <summary>
        /// Arguments are given row first, then column, for both corners, and the rectangle is
        /// applied to the adaptation grid only.
        /// </summary>
        private void SetSelectedGridRectangle(int? fromY, int? fromX, int? toY, int? toX)
        {
            FastAdaptGrid.SetSelectedRectangle(new FastGridCellAddress(fromY, fromX), new FastGridCellAddress(toY, toX));
        }

        // Enter для изменения ячеек грида Корректировки под управлением коллектора
        private void FastCorrectionGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }
        private void FastCorrectionGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the editor only in expert mode and while adaptation is stopped;
            // otherwise the key passes on to the grid unchanged.
            if (e.Key == Key.Enter && AppView.Instance.IsExpertMode && _viewModel.IsStoppedAdaptation)
            {
                List<FastGridCellAddress> selectedCells = FastCorrectionGrid.GetSelectedModelCells().ToList();
                int value;
                MaptableChange change;
                // No cell changes when the selection is empty or ShowInput returns false, but the
                // event is still marked handled below.
                if (selectedCells.Count > 0 && MapCellEditView.ShowInput(out value,out change))
                {
                    foreach (FastGridCellAddress cell in selectedCells)
                    {
                        int rowIndex = (int)cell.Row;
                        int colIndex = (int)cell.Column;
                        // Absolute replaces the cell value, Linear adds the entered value, and
                        // Percentage adds the given percent of the current value.
                        CorrectionMapRowCell target = _viewModel.CorrectionMap[rowIndex].Cells[colIndex];
                        switch (change)
                        {
                            case MaptableChange.Absolute:
                                {
                                    target.Value = value;    
                                }
                                break;
                            case MaptableChange.Linear:
                                {
                                    target.Value = value + target.Value;
                                }
                                break;
                            case MaptableChange.Percentage:
                                {
                                    var val = target.Value;
                                    // The percentage is computed in decimal and then truncated by
                                    // the int cast. Example: 50 with 10 percent gives 55, while 7
                                    // with 10 percent adds (int)0.7 = 0 and stays 7.
                                    target.Value = val + (int) (((decimal) val)/100*value);
                                }
                                break;
                        }                        
                    }
                    if (!_viewModel.EcuControlService.CanQuery)
                    {
                        _viewModel.SetProfileParameters();
                    }
                    InvalidateSelectedRows(selectedCells);
                }               
                // Enter is consumed whenever the expert and stopped-adaptation conditions hold,
                // even if no edit was made, so the grid does not act on the key itself.
                e.Handled = true;
            }
        }
    }
}
