/*
 * A XAML markup extension that yields a bool from the IsEnabled flag of an ECU parameter, looked
 * up by Key on the target element's StepViewModel data context, and keeps the target property in
 * step with it. ProvideValue records the target element and property, hooks Loaded and Unloaded,
 * resolves the parameter and subscribes to the view model's PropertyChanged. A change to
 * PropertyName, or to all properties, makes OnUpdateValue recompute the value and write it by
 * reflection. A missing key, view model or parameter yields true.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

using Aura.Core.MVVM;
using Aura.Core.Common.Interfaces;
using Aura.Installation.ViewModels;

namespace Aura.Installation.Models
{
    [ContentProperty("Key")]
    [MarkupExtensionReturnType(typeof(bool))]
    [Localizability(LocalizationCategory.None, Modifiability = Modifiability.Unmodifiable, Readability = Readability.Unreadable)]
    public class ParameterActivity : MarkupExtension
    {
        /// <summary>
        /// Null when no parameter was resolved; GetValue then reports true.
        /// </summary>
        IEcuParameter _parameter = null;
        FrameworkElement _targetObject;
        PropertyInfo _targetProperty = null;

        static ParameterActivity _instance = null;
        public static ParameterActivity Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ParameterActivity();
                }
                return _instance;
            }
        }

        public ParameterActivity() { }

        public ParameterActivity(string key, string propertyname)
        {
            this.Key = key;
            this.PropertyName = propertyname;
        }

        /// <summary>
        /// ConstructorArgument ties this property to the key constructor parameter, so XAML can
        /// pass it positionally.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        [ConstructorArgument("propertyname")]
        public string PropertyName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(this.Key)) { return true; }  // Success, but default to true

            var targetProvider = (System.Windows.Markup.IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            _targetObject = targetProvider.TargetObject as FrameworkElement;
            if (_targetObject != null)
            {
                _targetObject.Unloaded += TargetObjectUnloaded;
                _targetObject.Loaded += TargetObjectLoaded;
            }
            var tp = targetProvider.TargetProperty;
            // The target arrives either as a CLR PropertyInfo or as a DependencyProperty. The
            // latter is mapped to the element's CLR wrapper property of the same name, so
            // OnUpdateValue can set it by reflection.
            if (tp is PropertyInfo)
            {
                _targetProperty = tp as PropertyInfo;
            }
            else if (_targetObject != null)
            {
                var dp = (DependencyProperty)targetProvider.TargetProperty;
                _targetProperty = _targetObject.GetType().GetProperty(dp.Name);
            }

            // DataContext may not be set yet when the markup is evaluated. Then true is returned,
            // and TargetObjectLoaded resolves the parameter and refreshes the value later.
            var viewModel = _targetObject?.DataContext as StepViewModel;
            if (viewModel != null)
            {
                _parameter = viewModel?.GetParameter(Key);

                AddListener();

                return GetValue();
            }
            return true;  // Success, but default to true
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty property name means every property changed, so it also triggers a refresh.
            if (e.PropertyName == PropertyName || e.PropertyName == string.Empty)
            {
                OnUpdateValue();
            }
        }

        private void TargetObjectLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = _targetObject?.DataContext as StepViewModel;
            if (viewModel != null)
            {
                _parameter = viewModel.GetParameter(Key);
            }

            // Loaded can follow an earlier Unloaded, so the listener is attached here again. A
            // DataContext set after ProvideValue is also picked up at this point.
            AddListener();

            OnUpdateValue();
        }

        private void TargetObjectUnloaded(object sender, RoutedEventArgs e)
        {
            // Only the Unloaded handler detaches itself; the Loaded handler stays attached to the
            // element.
            _targetObject.Unloaded -= TargetObjectUnloaded;

            RemoveListener();
        }

        private void AddListener()
        {
            var viewModel = _targetObject?.DataContext as StepViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void RemoveListener()
        {
            var viewModel = _targetObject?.DataContext as StepViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }

        public void OnUpdateValue()
        {
            try
            {
                if (_targetProperty == null || _targetObject == null)
                {
                    return;
                }

                var newValue = GetValue();
                // PropertyChanged may be raised on another thread. The value is computed on the
                // caller's thread, and only the property set is queued to the element's
                // dispatcher.
                if (!_targetObject.Dispatcher.CheckAccess())
                {
                    _targetObject.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _targetProperty.SetValue(_targetObject, newValue, null);
                    }));
                }
                else
                {
                    _targetProperty.SetValue(_targetObject, newValue, null);
                }
            }
            catch (Exception)
            {
                // The exception is swallowed so that updating never throws
            }
        }

        private bool GetValue()
        {
            // No parameter gives true, a parameter with IsEnabled false gives false, and an
            // enabled parameter gives true.
            return (_parameter == null || _parameter.IsEnabled);
        }
    }

}
