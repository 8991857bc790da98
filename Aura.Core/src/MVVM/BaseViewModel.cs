namespace Aura.Core.MVVM
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Property change notification for every view model and model, plus the busy flag that the
    /// commands of a screen check.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Frees what the view model holds (subscriptions, timers) when its view closes.
        /// </summary>
        public virtual void ReleaseResources()
        {
        }

        /// <summary>
        /// An empty name tells bindings that every property changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Takes the name of the member the lambda reads, field or property; any other body
        /// notifies all properties.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property?.Body as MemberExpression;
            OnPropertyChanged(member?.Member.Name ?? string.Empty);
        }
    }
}
