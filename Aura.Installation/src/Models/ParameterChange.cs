/*
 * Bindable record of one parameter change, holding its group, title, key, previous and new values
 * and a visibility flag. Each property setter stores the value and then calls the base class's
 * expression-based OnPropertyChanged, so bound views update after every assignment.
 */
using System.Runtime.CompilerServices;
using Aura.Core.Extensions;
using Aura.Core.MVVM;

namespace Aura.Installation.Models
{
    public class ParameterChange : BaseViewModel
    {
        string _group;
        string _title;
        string _oldValue;
        string _value;
        bool _isVisible;
        string _key;

        public ParameterChange()
        {
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // The setter doesn't compare the incoming value with the stored one, so assigning
                // the same value still triggers a notification.
                _isVisible = value;
                OnPropertyChanged(() => IsVisible);
            }
        }

        public string Group
        {
            get { return _group; }
            set
            {
                _group = value;
                OnPropertyChanged(() => Group);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public string OldValue
        {
            get { return _oldValue; }
            set
            {
                // Previous and new values are kept as separate strings; nothing in this class
                // compares them or derives one from the other.
                _oldValue = value;
                OnPropertyChanged(() => OldValue);
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                _key = value;
                OnPropertyChanged(() => Key);
            }
        }
    }
}
