/*
 * Extends the chart point info with per-point Y values, Y label texts, X and Y labels and a
 * visibility value. Each is kept in a private field and exposed through a property whose setter
 * raises OnPropertyChanged with the property's name, but only when the new value differs from the
 * stored one, so bound views refresh only on real changes.
 */
using System.Collections.Generic;
using Syncfusion.UI.Xaml.Charts;
using System.Windows;

namespace Aura.Diagnostic.Behaviors
{
    /// <summary>
    /// Кастомный класс для отображения информации о точке
    /// </summary>
    public class ChartCustomInfo : ChartPointInfo
    {
        private IList<double> _yValues;
        private Visibility _visibility;
        private List<string> _ylabelValues;
        private string _labelX;
        private string _labelY;

        /// <summary>
        /// Список значений
        /// </summary>
        public IList<double> YValues
        {
            get
            {
                return _yValues;
            }
            set
            {
                // For a list this equality check compares references. Assigning the same list
                // instance again after editing its contents raises no notification, so a new list
                // instance is needed.
                if (value == _yValues)
                {
                    return;
                }
                _yValues = value;
                OnPropertyChanged("YValues");
            }
        }

        /// <summary>
        /// Видимость
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                // Visibility is an enum, so values are compared, and setting Visible twice in a
                // row notifies once.
                if (value != _visibility)
                {
                    _visibility = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }

        /// <summary>
        /// Список значений лейблов
        /// </summary>
        public List<string> LabelYValues
        {
            get
            {
                return _ylabelValues;
            }
            set
            {
                // As with YValues, the comparison is by reference, not by list contents.
                if (value != _ylabelValues)
                {
                    _ylabelValues = value;
                    OnPropertyChanged("LabelYValues");
                }
            }
        }

        /// <summary>
        /// Лейбл для параметра Х
        /// </summary>
        public string LabelX
        {
            get
            {
                return _labelX;
            }
            set
            {
                // String inequality compares contents, so assigning an equal but distinct string,
                // or null over null, raises nothing.
                if (value != _labelX)
                {
                    _labelX = value;
                    OnPropertyChanged("LabelX");
                }
            }
        }

        /// <summary>
        /// Лейбл для параметра Y
        /// </summary>
        public string LabelY
        {
            get
            {
                return _labelY;
            }
            set
            {
                if (value != _labelY)
                {
                    _labelY = value;
                    OnPropertyChanged("LabelY");
                }
            }
        }
    }
}
