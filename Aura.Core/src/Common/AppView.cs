/*
 * Holds application-wide UI state in one lazily created view model: expert mode and its derived
 * visibility, adaptation progress values, an engine brush and a dialog-closed flag. Each setter
 * raises a property-change notification. Changing expert mode also fires NotifyingEvent after both
 * notifications. The overlay helpers cast the main window to MetroWindow, and HideOverlay does
 * nothing while IsDialogClosed is false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Aura.Core.MVVM;
using MahApps.Metro.Controls;

namespace Aura.Core.Common
{
    public class AppView : AuraViewModel
    {
        private bool _isExpertMode;

        private static AppView _instance;
        public event EventHandler NotifyingEvent;

        private Visibility _expertModeVisibility = Visibility.Collapsed;
        private bool _isAdaptationStarted;
        private long _adaptationMethodId;
        private int _correctionsCellsFilled;
        private bool _isDialogClosed = true;

        private double _fontS;
        /// <summary>
        /// The getter always reads the main window's FontSize, so setting this only raises a
        /// notification that makes bindings re-read that window value.
        /// </summary>
        public double FontS
        {
            get
            {
                return ((MetroWindow)Application.Current.MainWindow).FontSize;
            }
            set
            {
                _fontS = value;
                OnPropertyChanged(() => FontS);
            }
        }

        /// <summary>
        /// Read from application resources when the single instance is first built, so the resource
        /// must already be loaded by then.
        /// </summary>
        private SolidColorBrush _engineColor = (SolidColorBrush)Application.Current.Resources["WhiteColorBrush"];

        private AppView()
        {
            CanExit = true;
            // At design time, expert-only controls are shown so they can be seen in the designer.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                _expertModeVisibility=Visibility.Visible;
                _isExpertMode = true;
            }
        }

        public static AppView Instance
        {
            // Created on first access, with no locking.
            get { return _instance ?? (_instance = new AppView()); }
        }

        public static bool CanExit { get; set; }

        public SolidColorBrush SolidColorBrushEngine
        {
            get
            {
                return _engineColor;
            }
            set
            {
                _engineColor = value;
                OnPropertyChanged(() => SolidColorBrushEngine);                
            }
        }

        public bool IsAdaptationStarted
        {
            get { return _isAdaptationStarted; }
            set
            {
                _isAdaptationStarted = value;
                OnPropertyChanged(() => IsAdaptationStarted);
            }
        }

        public long AdaptationMethodId
        {
            get { return _adaptationMethodId; }
            set
            {
                _adaptationMethodId = value;
                OnPropertyChanged(()=>AdaptationMethodId);
            }
        }

        public int CorrectionsCellsFilled
        {
            get { return _correctionsCellsFilled; }
            set
            {
                _correctionsCellsFilled = value;
                OnPropertyChanged(() => CorrectionsCellsFilled);
            }
        }

        public bool IsExpertMode
        {
            get { return _isExpertMode; }
            set
            {
                _isExpertMode = value;
                // ExpertModeVisibility has no setter, so outside the constructor only this line
                // keeps it in step with the flag.
                _expertModeVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged(() => IsExpertMode);
                OnPropertyChanged(() => ExpertModeVisibility);
                // Raised with null event args, so handlers must not read them.
                NotifyingEvent?.Invoke(this, null);
            }
        }

        public Visibility ExpertModeVisibility
        {
            get { return _expertModeVisibility; }
        }

        public bool IsDialogClosed
        {
            get { return _isDialogClosed; }
            set
            {
                _isDialogClosed = value;
                OnPropertyChanged(() => IsDialogClosed);
            }
        }

        public static bool IsScopeMode { get; set; }
        public static bool IsSubscribed { get; set; }

        public static void ShowOverlay()
        {
            ((MetroWindow)Application.Current.MainWindow).ShowOverlay();
        }

        public static void HideOverlay()
        {
            // While a dialog is open (IsDialogClosed is false), the overlay stays up, so the
            // dialog has to set the flag back to true before hiding it.
            if(!Instance.IsDialogClosed)
                return;
            ((MetroWindow)Application.Current.MainWindow).HideOverlay();
        }
    }
}
