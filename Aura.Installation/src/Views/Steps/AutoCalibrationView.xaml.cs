/*
 * Hosts the auto-calibration installation step: it creates the step's view model, scales the
 * progress bar and status text to the view's width, and keeps the shared static
 * DiagnosticBaseViewModel.AutoCalibrationIsLoaded flag true while the view is shown and loaded.
 * Clicking a Rectangle inside the gauge invokes the static ShowDiagnoseView delegate.
 */
using Aura.Installation.ViewModels.Steps;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Aura.Core.Common;
using Aura.Diagnostic.ViewModels;
using MahApps.Metro.Controls;
using Aura.Installation.Resources;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Представление представления автокалибровки AuraGas.
    /// </summary>
    public partial class AutoCalibrationView : StepView
    {
        public static Func<bool> ShowDiagnoseView;

        public AutoCalibrationView()
            : base()
        {
            InitializeComponent();
        }

        protected override Installation.ViewModels.StepViewModel OnCreateViewModel()
        {
            return new AutoCalibrationStepViewModel();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Width bands set the bar height and font size: above 994 gives 45 and 26, 765 to 994
            // gives 35 and 20, and anything narrower gives 27 and 20. For example, a width of 800
            // gives 35 and 20.
            if (this.ActualWidth > 994)
            {
                ProgressCalibration.Height = 45;
                StatusTextBlock.FontSize = 26;
            }
            else if (this.ActualWidth > 764 && this.ActualWidth <= 994)
            {
                ProgressCalibration.Height = 35;
                StatusTextBlock.FontSize = 20;
            }
            else
            {
                ProgressCalibration.Height = 27;
                StatusTextBlock.FontSize = 20;
            }

            // Copies the main window's font size into AppView.Instance.FontS. A failed cast or
            // lookup falls back to 20. A null window leaves the value unchanged.
            try
            {
                MetroWindow window = (MetroWindow)Application.Current.MainWindow;
                if (window != null)
                    AppView.Instance.FontS = window.FontSize;
            }
            catch
            {
                AppView.Instance.FontS = 20d;
            }
        }
        private void Gauge_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is Rectangle)
            {
                ShowDiagnoseView();
            }
        }

        private void StepView_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is raised only when the view is visible.
            if (this.IsVisible)
            {
                DiagnosticBaseViewModel.AutoCalibrationIsLoaded = true;
            }
        }

        protected override void OnUnloaded()
        {
            // The flag is cleared before the base class handles unloading.
            DiagnosticBaseViewModel.AutoCalibrationIsLoaded = false;
            base.OnUnloaded();
        }
    }
}
