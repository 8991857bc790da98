/*
 * Code-behind for a correction step that edits temperature and pressure tables in two DataGrids
 * and shows two OxyPlot charts. The constructor gives each grid column a style bound to that row's
 * per-column cell data, and OnCreateViewModel resolves the view model that every handler uses.
 * Grid keys, combo box drop-downs and the voltage reset first call AskToStopAdaptation and go no
 * further when it returns false. Committed cell edits are pushed through the row and then reported
 * to the view model, while the view model's InvalidatePlot event redraws both charts for as long
 * as the view is loaded.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Wpf;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using CommonServiceLocator;
using System;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for CorrectionView.xaml
    /// </summary>
    public partial class CorrectionView : StepView
    {
        /// <summary>
        /// Set only by OnCreateViewModel; the handlers below depend on it.
        /// </summary>
        private CorrectionViewModel _viewModel;

        //Can be used to determine if the cell edit was initiated by the user, or by us.
        private bool isManualEditCommit = false;

        public CorrectionView()
        {
            InitializeComponent();

            UpdateColumnStyles(TemperatureGrid.Columns);
            UpdateColumnStyles(PressureGrid.Columns);
        }

        private void UpdateColumnStyles(ObservableCollection<DataGridColumn> columns)
        {
            // Starts at 1, so the first column keeps its XAML style. Column i binds to the row's
            // Col{i}: the column at index 2 reads Col2.IsDirty, Col2.Tooltip and
            // Col2.StringFormat.
            for (int i = 1; i < columns.Count; i++)
            {   
                var cellStyle = new Style(typeof (DataGridCell)) { BasedOn = Resources["BaseCellStyle"] as Style };

                var isDirtyTrigger = new DataTrigger() { Binding = new Binding($"Col{i}.IsDirty"), Value = true };
                // Dirty cells get a light pink background.
                isDirtyTrigger.Setters.Add(new Setter(BackgroundProperty, new SolidColorBrush(Colors.LightPink)));
                cellStyle.Triggers.Add(isDirtyTrigger);

                var isHighlitedTrigger = new DataTrigger() { Binding = new Binding($"Col{i}.IsHighlited"), Value = true };
                cellStyle.Triggers.Add(isHighlitedTrigger);

                cellStyle.Setters.Add(new Setter(ToolTipProperty, new Binding($"Col{i}.Tooltip")));
                cellStyle.Setters.Add(new Setter(ContentStringFormatProperty, new Binding($"Col{i}.StringFormat")));
                
                columns[i].CellStyle = cellStyle;
            }
        }

        protected override StepViewModel OnCreateViewModel()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            _viewModel = ServiceLocator.Current.GetInstance<CorrectionViewModel>();

            stopWatch.Stop();
            var elapsed = stopWatch.Elapsed;

            _viewModel = ServiceLocator.Current.GetInstance<CorrectionViewModel>();
            return _viewModel;
        }
        
        private void _viewModel_InvalidatePlot(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs each redraw on the UI thread. Passing true makes the plot
            // update its data as well as repaint.
            Dispatcher.Invoke(new Action(() => TemperaturePlot.InvalidatePlot(true)));
            Dispatcher.Invoke(new Action(() => PressurePlot.InvalidatePlot(true)));
        }

        private void CorrectionView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and unsubscribing on Unloaded keeps exactly one subscription
            // while the view is shown.
            if (_viewModel != null)
                _viewModel.InvalidatePlot += _viewModel_InvalidatePlot;
            
        }

        private void CorrectionView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
                _viewModel.InvalidatePlot -= _viewModel_InvalidatePlot;
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // disable editing when not on a slope
            if (!_viewModel.AskToStopAdaptation())
            {
                e.Handled = true;
                return;
            }

            // Grid editing is relevant only for TextBoxes and DataGridCells
            var targetColumn = (object)(e.OriginalSource as TextBox) ?? e.OriginalSource as DataGridCell;
            // Keys from any other source pass through untouched.
            if (targetColumn == null)
                return;

            // See if we are entering edit mode or not
            if (e.Key == Key.Return ||
                e.Key == Key.OemMinus ||
                e.Key == Key.Back || 
                e.Key == Key.Subtract ||
                e.Key == Key.Delete ||
                e.Key == Key.Escape)
                return;

            // Allow typing numbers
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                return;

            // Disallow anything else
            e.Handled = true;
        }

        private void Grid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits and the nested call raised by the commit below are ignored.
            if (isManualEditCommit || e.EditAction != DataGridEditAction.Commit)
                return;

            isManualEditCommit = true;
            var grid = (DataGrid)sender;
            // Commits the whole row so the edited value reaches the bound item before the view
            // model is told.
            grid.CommitEdit(DataGridEditingUnit.Row, true);
            isManualEditCommit = false;

            grid.UnselectAllCells();

            //This will refresh the grid with the latest changes, and fixes the issue of the grid not updating the column headers correctly
            grid.IsEnabled = false;
            // Toggling IsEnabled forces the grid to redraw with the committed values.
            grid.IsEnabled = true;

            _viewModel.UpdateSelectedPressurePoint();
        }

        /// <summary>
        /// PreviewKeyDown runs before the grid's own handling of Return. Parameters are written
        /// only when the view model is dirty and the command can execute.
        /// </summary>
        private void TemperatureGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Write the parameters when hitting enter in the grid.
            if (e.Key == Key.Return && _viewModel.IsDirty && _viewModel.WriteParametersCommand.CanExecute(null))
                _viewModel.WriteParametersCommand.Execute(null);

        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            if (_viewModel != null)
            { 
                var canOpen = _viewModel.AskToStopAdaptation();

                var comboBox = sender as ComboBox;

                // The drop-down stays closed when adaptation is not stopped. When _viewModel is
                // null, it is left as it is.
                if (!canOpen)
                    comboBox.IsDropDownOpen = false;
                else
                    comboBox.IsDropDownOpen = true;
            }
        }

        private void VoltageButton_Click(object sender, RoutedEventArgs e)
        {
            //Cannot reset voltage while NOT on a slope
            if (!_viewModel.AskToStopAdaptation())
                return;

            // Runs only after adaptation has been stopped, and only when the command can execute.
            if (_viewModel.ResetVoltageCommand.CanExecute(null))
                _viewModel.ResetVoltageCommand.Execute(null);
        }
    }
}
