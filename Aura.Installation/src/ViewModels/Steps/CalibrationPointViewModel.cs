/*
 * Presents one point of a calibration line as bindable X and Y values over two ECU parameters,
 * with a LineControlViewModel as parent. Edits are written to each parameter's ValueDivided and
 * reported to the parent's own parent through NotifyParameterChanged, and change notifications are
 * raised through the application dispatcher. In multiplier mode Y is shown and edited as a ratio
 * to X, and the point at index 1 keeps point 0 updated because point 0 can borrow its ratio.
 */
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Installation.Models.Correction;
using System;
using System.Windows;
using Aura.Diagnostic;

namespace Aura.Installation.ViewModels.Steps
{
    public class CalibrationPointViewModel : AuraViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationPointViewModel"/> class.
        /// </summary>
        /// <param name="modelx">The modelx.</param>
        /// <param name="modely">The modely.</param>
        /// <param name="parent">The parent.</param>
        public CalibrationPointViewModel(IEcuParameter modelx, IEcuParameter modely, LineControlViewModel parent)
        {
            // All three arguments are required; the X and Y getters and setters dereference them
            // without null checks.
            if (modelx == null) throw new ArgumentNullException("modelx");
            if (modely == null) throw new ArgumentNullException("modely");
            if (parent == null) throw new ArgumentNullException("parent");
            ModelY = modely;
            Parent = parent;
            ModelX = modelx;

        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public IEcuParameter ModelY { get; }

        public LineControlViewModel Parent { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public IEcuParameter ModelX { get; }

        /// <summary>
        /// The new double is converted to decimal and compared with the stored value, so the
        /// parameter write, the parent notification and the change event happen only on a real
        /// difference.
        /// </summary>
        public double X
        {
            get { return (double)ModelX.ValueDivided; }
            set
            {
                if (ModelX.ValueDivided != (decimal)value)
                {
                    ModelX.ValueDivided = (decimal)value;
                    Parent.Parent.NotifyParameterChanged();
                    Application.Current.Dispatcher.Invoke(() => OnPropertyChanged(() => X));
                }
            }
        }

        public double Y
        {
            get
            {
                // In multiplier mode Y is shown as the ratio Y/X rounded to 2 places: X=2, Y=3
                // gives 1.5. At X=0 the ratio is undefined, so the point borrows the value of
                // point 1, and point 1 itself shows 0.
                if (Parent.Parent.IsMultiplierMode)
                {
                    if (ModelX.ValueDivided == 0)
                    {
                        return Parent.IndexOf(this) == 1 ? 0 : Parent[1].Y;
                    }
                    return Math.Round((double)ModelY.ValueDivided / (double)ModelX.ValueDivided, 2);
                }
                else
                {
                    return (double)ModelY.ValueDivided;
                }
            }
            // In multiplier mode the entered ratio is turned back into a stored Y of X times the
            // ratio, rounded to 2 places: X=2 with 1.5 stores 3.0, and with X=0 the stored Y
            // becomes 0 whatever is entered. The point at index 1 always invalidates point 0, even
            // when nothing changed, because a point 0 with X=0 shows point 1's ratio.
            set
            {
                if (Parent.Parent.IsMultiplierMode)
                {
                    var newVal = Math.Round((double)ModelX.ValueDivided * value, 2);
                    if (ModelY.ValueDivided != (decimal)newVal)
                    {
                        ModelY.ValueDivided = (decimal)newVal;
                        Parent.Parent.NotifyParameterChanged();
                        Application.Current.Dispatcher.Invoke(() => OnPropertyChanged(() => Y));
                    }
                    if (Parent.IndexOf(this) == 1)
                    {
                        Parent[0].Invalidate();
                    }
                }
                else
                {
                    if (ModelY.ValueDivided != (decimal)value)
                    {
                        ModelY.ValueDivided = (decimal)value;
                        Parent.Parent.NotifyParameterChanged();
                        Application.Current.Dispatcher.Invoke(() => OnPropertyChanged(() => Y));
                    }
                }
            }
        }

        /// <summary>
        /// Raises change events for both X and Y on the dispatcher without touching the models, so
        /// bindings re-read derived values such as a borrowed ratio.
        /// </summary>
        public void Invalidate()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnPropertyChanged(() => X);
                OnPropertyChanged(() => Y);
            });
        }
    }
}
