/*
 * Shows a grid of diagnostic errors and opens the freeze frame for a row when the user selects it.
 * Selecting a DiagnosticErrorParamter row stores it on the view model and executes
 * ShowFreezeFrameCommand. Hiding the frame grid clears the selection, so picking the same row
 * again later raises SelectionChanged anew. Column widths follow the grid's width on every render
 * size change, and copying a row puts no content for it on the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Aura.Core.Models;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for DiagnosticErrorView.xaml
    /// </summary>
    public partial class DiagnosticErrorView : StepView
    {
        /// <summary>
        /// view model
        /// </summary>
        private DiagnosticErrorStepViewModel _viewModel;

        /// <summary>
        /// Diagnostic Error View initialize
        /// </summary>
        public DiagnosticErrorView()
        {
            DataContext = null;
            InitializeComponent();
            DataContext = _viewModel;

            // The handlers are attached after InitializeComponent, once FrameGrid and Errors
            // exist.
            FrameGrid.IsVisibleChanged += FrameGrid_IsVisibleChanged;
            Errors.SelectionChanged += new SelectionChangedEventHandler(Errors_SelectionChanged);
        }

        public double DataGridFontSize;

        /// <summary>
        /// if FrameGrid is visible change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value; only a change to hidden clears the selection,
            // which then sets SelectedErrorRow to null through Errors_SelectionChanged.
            if(!(bool)e.NewValue) //false
                Errors.UnselectAll();
        }

        private void Errors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Errors.SelectedItem != null)
                {
                    if (Errors.SelectedItem is DiagnosticErrorParamter)
                    {
                        var selectedItem = (DiagnosticErrorParamter)Errors.SelectedItem;

                        // The row is stored and the freeze frame shown only when the command can
                        // execute; otherwise the grid keeps the selection while SelectedErrorRow
                        // keeps its previous value.
                        if (selectedItem != null && _viewModel.ShowFreezeFrameCommand.CanExecute(null))
                        {
                            _viewModel.SelectedErrorRow = selectedItem;
                            _viewModel.ShowFreezeFrameCommand.Execute(selectedItem);
                        }
                    }
                }
                else
                {
                    // An empty selection, such as after UnselectAll, clears the view model's
                    // selected row.
                    _viewModel.SelectedErrorRow = null;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Errors View Model create
        /// </summary>
        /// <returns></returns>
        protected override StepViewModel OnCreateViewModel()
        {
            _viewModel = new DiagnosticErrorStepViewModel();
            return _viewModel;
        }

        /// <summary>
        /// this method is change render size
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Four columns each get a fixed share of the grid's current width, e.g. at 1000 px
            // they get 100, 120, 70 and 90; column 1 keeps the width set in the XAML.
            var windows = Errors.ActualWidth;

            var orderColWidth = windows * 0.1;
            var contentColWidth = windows * 0.12;
            var typeColWidth = windows * 0.07;
            var reserveColWidth = windows * 0.09;

            Errors.Columns[0].Width = orderColWidth;
            Errors.Columns[2].Width = contentColWidth;
            Errors.Columns[3].Width = typeColWidth;
            Errors.Columns[4].Width = reserveColWidth;

            base.OnRenderSizeChanged(sizeInfo);
        }

        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            // Emptying the cell list means a copied row contributes nothing to the clipboard.
            e.ClipboardRowContent.Clear();
        }
    }
}
