/*
 * Models a menu entry that may hold child entries and turns a run of its command into an event
 * whose CommandName is the command parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Aura.Core.MVVM;

namespace Aura.Installation.Models
{
    public class UserMenu : AuraViewModel
    {
        #region Fields

        private bool _isEnabled = true;

        private ICommand _command;
        private ObservableCollection<UserMenu> _items;

        #endregion

        #region Ctor

        public UserMenu()
        {
        }

        #endregion

        #region Public Properties

        public string Header { get; set; }

        public string LastName { get; set; }
        public string PhotoPath { get; set; }
        public string FirstName { get; set; }

        public string CommandParameter { get; set; }

        public ICommand Command
        {
            get
            {
                // Created on first read and reused after that; its can-execute check reads
                // IsEnabled on each query, and running it passes the string parameter to
                // OnMenuItemClick.
                return _command ?? (_command = new DelegateCommand<string>(OnMenuItemClick, x => IsEnabled));
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public ObservableCollection<UserMenu> Items
        {
            get
            {
                // Created on first access, so Items and HasChildren never see null.
                return _items ?? (_items = new ObservableCollection<UserMenu>());
            }
        }

        public bool HasChildren
        {
            get { return Items.Count > 0; }
        }

        #endregion
        #region Public Events

        public event UserMenuHandler UserMenuClick;
        public event UserMenuHandler UserMenuHeaderClick;

        /// <summary>
        /// Raises one event at most: UserMenuClick when it has handlers, otherwise
        /// UserMenuHeaderClick if that has any; with neither, the click is dropped.
        /// </summary>
        public virtual void OnFileMenuClick(object sender, UserMenuEventArgs args)
        {
            if (UserMenuClick != null)
            {
                UserMenuClick(sender, args);
            }
            else
            {
                if (UserMenuHeaderClick != null)
                {
                    UserMenuHeaderClick(sender, args);
                }
            }
        }

        public virtual void OnMenuItemClick(string parameter)
        {
            // The object initializer replaces the empty CommandName set by the parameterless
            // constructor.
            OnFileMenuClick(this, new UserMenuEventArgs { CommandName = parameter });
        }
        #endregion
    }

    public class UserMenuEventArgs : EventArgs
    {
        #region Ctor

        /// <summary>
        /// Sets CommandName to an empty string rather than leaving it null.
        /// </summary>
        public UserMenuEventArgs() : this(string.Empty)
		{
		}

        public UserMenuEventArgs(string commandName)
        {
            CommandName = commandName;
        }
        #endregion
        #region Public Properties

        public string CommandName { get; set; }
        #endregion
    }
}
