/*
 * Backs the settings screen: it loads stored application settings and a list of installer
 * profiles, lets the user edit them, and writes them back. InitializeCommand fills backing fields
 * from CustomSettings and from the profile file Users/UsersInfo under the application base
 * directory; until it runs, the setting fields keep their initial values. Setting-property setters
 * record each new value in _changesDictionary through OnSettingsPropertyChanged, SaveCommand (also
 * run by ReleaseResources) writes those entries, and Cancel drops them and reloads. The installer
 * commands share the form fields and _isEditInstaller, saving and deleting a profile rewrite the
 * profile file, and the stored current-installer keys are written at once when the current profile
 * changes. A language change is written on its own and restarts the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AURA.Models;
using AURA.Views;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Extensions;
using Aura.Documentation.ViewModels;
using Aura.Installation.ViewModels;
using MahApps.Metro.Controls.Dialogs;

namespace AURA.ViewModels
{
    /// <summary>
    /// The view model for settings section.
    /// </summary>
    /// <seealso cref="Aura.Core.MVVM.AuraViewModel" />
    public class SettingsViewModel : AuraViewModel
    {
        private string _defaultSerialPort;
        /// <summary>
        /// Pending settings changes, keyed by the settings name. Only values recorded through
        /// OnSettingsPropertyChanged end up here, and only these are written by SaveCommand and
        /// SaveChangesToDB. Entries are removed only by Cancel, so each later save writes every key
        /// changed since construction or the last Cancel again.
        /// </summary>
        private Hashtable _changesDictionary;
        private string _currentLanguage;
        private string _updateServer;
        private string _companyname;
        private string _companyaddress;
        private string _companyphone;
        private string _companyemail;
        private string _companylogo;
        private int _defaultBaudRate;
        private string _installerfirstname;
        private string _installerlastname;
        private string _installerphoto;
        /// <summary>
        /// Shows the create/edit installer form; set true by CreateNewInstaller and EditInstaller,
        /// false by CancelInstaller, SaveInstallerInfo and DeleteInstaller.
        /// </summary>
        private bool _isVisibleCreateUser;
        /// <summary>
        /// True only between EditInstallerCommandExecute and the next save or create;
        /// SaveInstallerInfo reads it to replace the selected profile instead of appending a new
        /// one. CancelInstaller does not reset it, but create and edit both set it before the form
        /// is shown again.
        /// </summary>
        private bool _isEditInstaller;
        /// <summary>
        /// Drives the empty-list state of the view; set from the loaded profile count and again
        /// after saves and deletes.
        /// </summary>
        private bool _isEmptyInstallersList;
        /// <summary>
        /// Holds the CommandParameter text of the chosen start window, not the WindowInfoItem
        /// itself; CurrentWindow matches it against WindowsList by that text.
        /// </summary>
        private string _defaultWindow;
        private ObservableCollection<InstallerProfile> _installers;
        private InstallerProfile _selectedInstaller;
        private bool _isEnabled;
        /// <summary>
        /// Follows Installerfirstname: false whenever the first name is null or empty, true
        /// otherwise.
        /// </summary>
        private bool _isEnabledSaveButton;
        /// <summary>
        /// Starts true so the option is on before InitializeCommand loads it; the stored setting
        /// also defaults to true when absent.
        /// </summary>
        private bool _saveWithEnter = true;

        public ICommand LanguageChangeCommand { get; }

        /// <summary>
        /// Gets the initialize command.
        /// </summary>
        /// <value>
        /// The initialize command.
        /// </value>
        public ICommand InitializeCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the open file dialog command.
        /// </summary>
        /// <value>
        /// The open file dialog command.
        /// </value>
        public ICommand BrowseCompanyPhotoCommand { get; private set; }

        /// <summary>
        /// Gets the open installer photo file dialog command.
        /// </summary>
        /// <value>
        /// The open installer photo file dialog command.
        /// </value>
        public ICommand BrowseInstallerPhotoCommand { get; private set; }

        /// <summary>
        /// Gets the create new installer command.
        /// </summary>
        /// <value>
        /// The create new installer command.
        /// </value>
        public ICommand CreateNewInstallerCommand { get; set; }

        /// <summary>
        /// Gets the delete installer command.
        /// </summary>
        /// <value>
        /// The delete installer command.
        /// </value>
        public ICommand DeleteInstallerCommand { get; private set; }

        /// <summary>
        /// Gets the save installer command.
        /// </summary>
        /// <value>
        /// The save installer command.
        /// </value>
        public ICommand SaveInstallerCommand { get; private set; }

        /// <summary>
        /// Gets the cancel installer command.
        /// </summary>
        /// <value>
        /// The cancel installer command.
        /// </value>
        public ICommand CancelInstallerCommand { get; private set; }

        /// <summary>
        /// Gets the edit installer command.
        /// </summary>
        /// <value>
        /// The edit installer command.
        /// </value>
        public ICommand EditInstallerCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        public SettingsViewModel()
        {
            // Created before anything else because every settings setter writes into it.
            _changesDictionary = new Hashtable();

            // The port names are read once here, so a port attached after construction does not
            // appear in the list until a new view model is created.
            this.SystemSerialPorts = SerialPort.GetPortNames();

            this.WindowsList = new WindowsList().Windows;
            
            // The constructor only wires commands; no stored setting is read until
            // InitializeCommand runs.
            this.InitializeCommand = new DelegateCommand(this.InitializeCommandExecute, this.InitializeCommandCanExecute);

            // Save and language change are async commands; when there is something to write, both
            // show a progress dialog and set IsBusy while they run, which the CanExecute checks of
            // the browse, installer and language commands read.
            this.SaveCommand = new AsyncCommand(this.SaveCommandExecute, this.SaveCommandCanExecute);
            this.LanguageChangeCommand = new AsyncCommand(this.LanguageChangeCommandExecute, this.LanguageChangeCommandCanExecute);

            this.CancelCommand = new DelegateCommand(this.CancelCommandExecute, this.CancelCommandCanExecute);

            this.BrowseCompanyPhotoCommand = new DelegateCommand(this.BrowseCompanyPhotoCommandExecute, this.BrowseCompanyPhotoCommandCanExecute);

            this.BrowseInstallerPhotoCommand = new DelegateCommand(this.BrowseInstallerPhotoCommandExecute, this.BrowseInstallerPhotoCommandCanExecute);

            this.CreateNewInstallerCommand = new DelegateCommand(this.CreateNewInstallerCommandExecute, this.CreateNewInstallerCommandCanExecute);

            this.CancelInstallerCommand = new DelegateCommand(this.CancelInstallerCommandExecute, this.CancelInstallerCommandCanExecute);

            this.SaveInstallerCommand = new DelegateCommand(this.SaveInstallerCommandExecute, this.SaveInstallerCommandCanExecute);

            this.DeleteInstallerCommand = new DelegateCommand(this.DeleteInstallerCommandExecute, this.DeleteInstallerCommandCanExecute);


            this.EditInstallerCommand = new DelegateCommand(this.EditInstallerCommandExecute, this.EditInstallerCommandCanExecute);
        }

        public string UpdateServer
        {
            get
            {
                return this._updateServer;
            }
            set
            {
                this._updateServer = value;
                // Recorded on every assignment, even with an unchanged value, unlike
                // CurrentLanguage and SaveWithEnter, which record only on change.
                this.OnSettingsPropertyChanged("update_server", () => this.UpdateServer);
            }
        }

        public WindowInfoItem CurrentWindow
        {
            get
            {
                // Windows are matched by the string form of their CommandParameter; for example a
                // stored value "Home" selects the item whose parameter prints as "Home".
                var foundWindow = WindowsList.Find(x => x.CommandParameter.ToString() == _defaultWindow);

                // An unknown or unset stored value falls back to the first window, or to null if
                // WindowsList is empty.
                if (foundWindow == null)
                    return WindowsList.FirstOrDefault();
                return foundWindow;
            }
            set
            {
                // Requires a non-null item; only its CommandParameter text is kept and recorded
                // under "default_window".
                _defaultWindow = value.CommandParameter.ToString();
                this.OnSettingsPropertyChanged("default_window", () => this._defaultWindow);
            }
        }

        /// <summary>
        /// Gets or sets the user language.
        /// </summary>
        /// <value>
        /// The user language.
        /// </value>
        public string CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            set
            {
                // The equality check keeps a re-assigned identical value from recording a change
                // and from triggering the restart in OnLanguageChanged.
                if(this._currentLanguage != value)
                {
                    this._currentLanguage = value;
                    this.OnSettingsPropertyChanged("current_language", () => this.CurrentLanguage);
                    // Must follow the recording above: LanguageChangeCommandCanExecute only allows
                    // the command once "current_language" is in the pending table.
                    this.OnLanguageChanged();
                }
                
            }
        }

        /// <summary>
        /// Gets or sets the save with Enter.
        /// </summary>
        /// <value>
        /// The save with Enter.
        /// </value>
        public bool SaveWithEnter
        {
            get
            {
                return _saveWithEnter;
            }
            set
            {
                // Recorded only when the value actually changes; the new value reaches
                // StepViewModel.AutoSave only after SaveCommand has written it.
                if (this._saveWithEnter != value)
                {
                    this._saveWithEnter = value;
                    this.OnSettingsPropertyChanged("save_with_enter", () => this.SaveWithEnter);
                   }

            }
        }

        /// <summary>
        /// Gets the system serial ports.
        /// </summary>
        /// <value>
        /// The system serial ports.
        /// </value>
        public IEnumerable SystemSerialPorts { get; set; }
        /// <summary>
        /// Filled by InitializeCommand from the semicolon-separated "available_languages" app
        /// setting; if that read fails it keeps its previous value, null at first.
        /// </summary>
        public IEnumerable UserLanguages { get; private set; }

        /// <summary>
        /// Built once in the constructor; CurrentWindow searches it.
        /// </summary>
        public List<WindowInfoItem> WindowsList { get; private set; }
        /// <summary>
        /// Gets or sets the installers.
        /// </summary>
        /// <value>
        /// The installers.
        /// </value>
        public ObservableCollection<InstallerProfile> Installers
        {
            get { return this._installers; }
            set
            {
                this._installers = value;
                this.OnPropertyChanged(()=> this.Installers);
            }
        }
        /// <summary>
        /// Gets or sets the selected installer.
        /// </summary>
        /// <value>
        /// The selected installer.
        /// </value>
        public InstallerProfile SelectedInstaller
        {
            get { return _selectedInstaller; }
            set
            {
                // The field is set before the form fields are copied, and the change notification
                // is raised last, when the form fields already show the new selection.
                _selectedInstaller = value;
                // A selection copies its names and photo into the shared form fields; these copies
                // are not recorded as pending settings.
                if (_selectedInstaller != null)
                {
                    this.Installerfirstname = _selectedInstaller.InstallerFirstName;
                    this.Installerlastname = _selectedInstaller.InstallerLastName;
                    this.Installerphoto = _selectedInstaller.InstallerPhoto;
                    // IsEnabled is only updated here for a non-null selection; selecting null
                    // leaves it as it was.
                    this.IsEnabled = _selectedInstaller.CanDeleteOrEdit;
                }
                else
                {
                    // Clearing the first name here also turns IsEnabledSaveButton off through the
                    // Installerfirstname setter.
                    this.Installerfirstname = string.Empty;
                    this.Installerlastname = string.Empty;
                    this.Installerphoto = string.Empty;
                }
                this.OnPropertyChanged(() => this.SelectedInstaller);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                this.OnPropertyChanged(() => this.IsEnabled);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled save button.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabledSaveButton
        {
            get { return _isEnabledSaveButton; }
            set
            {
                _isEnabledSaveButton = value;
                this.OnPropertyChanged(() => this.IsEnabledSaveButton);
            }
        }
        /// <summary>
        /// Gets or sets the default serial port.
        /// </summary>
        /// <value>
        /// The default serial port.
        /// </value>
        public string DefaultSerialPort
        {
            get { return _defaultSerialPort; }
            set
            {
                // Like the other simple settings, the serial port is recorded on each assignment,
                // and the pending value replaces any earlier one under the same key.
                _defaultSerialPort = value;
                this.OnSettingsPropertyChanged("default_serialport", () => this.DefaultSerialPort);
            }
        }
        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        /// <value>
        /// The baud rate.
        /// </value>
        public int DefaultBaudRate
        {
            get { return _defaultBaudRate; }
            set
            {
                _defaultBaudRate = value;
                this.OnSettingsPropertyChanged("default_baudrate", () => this.DefaultBaudRate);
            }
        }
        /// <summary>
        /// Gets or sets the companyname.
        /// </summary>
        /// <value>
        /// The companyname.
        /// </value>
        public string Companyname
        {
            get { return _companyname; }
            set
            {
                _companyname = value;
                this.OnSettingsPropertyChanged("companyname", () => this.Companyname);
            }
        }
        /// <summary>
        /// Gets or sets the companyaddress.
        /// </summary>
        /// <value>
        /// The companyaddress.
        /// </value>
        public string Companyaddress
        {
            get { return _companyaddress; }
            set
            {
                _companyaddress = value;
                this.OnSettingsPropertyChanged("companyaddress", () => this.Companyaddress);
            }
        }
        /// <summary>
        /// Gets or sets the companyphone.
        /// </summary>
        /// <value>
        /// The companyphone.
        /// </value>
        public string Companyphone
        {
            get { return _companyphone; }
            set
            {
                _companyphone = value;
                this.OnSettingsPropertyChanged("companyphone", () => this.Companyphone);
            }
        }

        public string Companyemail
        {
            get { return _companyemail; }
            set
            {
                _companyemail = value;
                this.OnSettingsPropertyChanged("companyemail", () => this.Companyemail);
            }
        }
        /// <summary>
        /// Gets or sets the companylogo.
        /// </summary>
        /// <value>
        /// The companylogo.
        /// </value>
        public string Companylogo
        {
            get { return _companylogo; }
            set
            {
                _companylogo = value;
                this.OnSettingsPropertyChanged("companylogo", () => this.Companylogo);
            }
        }
        /// <summary>
        /// Gets or sets the installerfirstname.
        /// </summary>
        /// <value>
        /// The installerfirstname.
        /// </value>
        public string Installerfirstname
        {
            get { return _installerfirstname; }
            set
            {
                _installerfirstname = value;
                // For example, "" or null disables the save button, while any other text, even a
                // single space, enables it.
                if (Installerfirstname == null || Installerfirstname == string.Empty)
                {
                    IsEnabledSaveButton = false;
                }
                else
                {
                    IsEnabledSaveButton = true;
                }
                this.OnPropertyChanged(() => this.Installerfirstname);
            }
        }
        /// <summary>
        /// Gets or sets the installerlastname.
        /// </summary>
        /// <value>
        /// The installerlastname.
        /// </value>
        public string Installerlastname
        {
            get { return _installerlastname; }
            set
            {
                // The installer name and photo setters only update the form; they reach the stored
                // settings only through SaveInstallerInfo or DeleteInstallerCommandExecute.
                _installerlastname = value;
                this.OnPropertyChanged(() => this.Installerlastname);
            }
        }
        /// <summary>
        /// Gets or sets the installerphoto.
        /// </summary>
        /// <value>
        /// The installerphoto.
        /// </value>
        public string Installerphoto
        {
            get { return _installerphoto; }
            set
            {
                _installerphoto = value;
                this.OnPropertyChanged(() => this.Installerphoto);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible create user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible create user; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleCreateUser
        {
            get { return _isVisibleCreateUser; }
            set
            {
                _isVisibleCreateUser = value;
                this.OnPropertyChanged(() => this.IsVisibleCreateUser);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty installers list.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty installers list; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmptyInstallersList
        {
            get { return _isEmptyInstallersList; }
            set
            {
                _isEmptyInstallersList = value;
                this.OnPropertyChanged(() => this.IsEmptyInstallersList);
            }
        }

        /// <summary>
        /// Called from the CurrentLanguage setter; runs the language change command directly when
        /// its CanExecute allows, so picking a new language is saved and restarts the program
        /// without SaveCommand.
        /// </summary>
        private void OnLanguageChanged()
        {
            if (this.LanguageChangeCommand.CanExecute(null))
            {
                this.LanguageChangeCommand.Execute(null);
            }

        }
        /// <summary>
        /// Records one pending setting and notifies the view. The expression is compiled and
        /// invoked to read the value at this moment, and the result replaces any earlier entry
        /// under the same key, so the table holds only the latest value per key. For example,
        /// setting Companyname to "A" and then "B" leaves one entry, "companyname" = "B".
        /// </summary>
        private void OnSettingsPropertyChanged<T>(string key, System.Linq.Expressions.Expression<Func<T>> func)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // Compiling happens on every call; an expression that throws, such as one reading a
            // member of a null SelectedInstaller, stops the call before anything is recorded.
            T propertyValue = func.Compile().Invoke();

            _changesDictionary[key] = propertyValue;

            // The same expression is handed to the base notification so the view refreshes the
            // bound property.
            this.OnPropertyChanged(func);
        }
        /// <summary>
        /// Persists any pending changes when the view model is released; with an empty table
        /// SaveCommand returns without showing a dialog.
        /// </summary>
        public override void ReleaseResources()
        {
            SaveCommand.Execute(null);
        }
        /// <summary>
        /// Loads every setting and the installer list. An exception anywhere in the outer try is
        /// logged and stops the rest of the load, including the final refresh.
        /// </summary>
        private void InitializeCommandExecute(object o)
        {
            try
            {
                // Backing fields are assigned directly so the loaded values are neither recorded
                // in _changesDictionary nor announced one by one.
                _defaultSerialPort = CustomSettings.GetValue<string>("default_serialport");
                _defaultBaudRate = CustomSettings.GetValue<int>("default_baudrate");
                _currentLanguage = CustomSettings.GetValue<string>("current_language");
                _updateServer = CustomSettings.GetValue<string>("update_server");
                _defaultWindow = CustomSettings.GetValue<string>("default_window");
                // "save_with_enter" defaults to true when no value is stored.
                _saveWithEnter = CustomSettings.GetValue<bool>("save_with_enter", true);
                _companyname = CustomSettings.GetValue<string>("companyname");
                _companyaddress = CustomSettings.GetValue<string>("companyaddress");
                _companyphone = CustomSettings.GetValue<string>("companyphone");
                _companyemail = CustomSettings.GetValue<string>("companyemail");
                _companylogo = CustomSettings.GetValue<string>("companylogo");
                // The profile list is read from Users/UsersInfo under the application base
                // directory, the same file that SaveInstallerCommand and DeleteInstallerCommand
                // write.
                Installers = (ObservableCollection<InstallerProfile>)Serializer.DeserializeObjectFromFile(typeof(ObservableCollection<InstallerProfile>), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Users/UsersInfo"));
                // Read after the new list is set: the bound installer ComboBox then clears the
                // selection, and with it these fields.
                _installerfirstname = CustomSettings.GetValue<string>("installerfirstname");
                _installerlastname = CustomSettings.GetValue<string>("installerlastname");
                _installerphoto = CustomSettings.GetValue<string>("installerphoto");
                // A null result and an empty list both count as empty; SelectedInstaller is left
                // unchanged then.
                if (Installers == null || Installers.Count == 0)
                {
                    IsEmptyInstallersList = true;
                }
                else
                {
                    IsEmptyInstallersList = false;
                    // The profile whose first name, last name and photo all equal the stored keys
                    // becomes selected, otherwise the first profile. Either way the setter
                    // overwrites the three form fields just read with that profile's values.
                    this.SelectedInstaller = Installers.FirstOrDefault(x => x.InstallerFirstName == Installerfirstname &&
                                                                            x.InstallerLastName == Installerlastname && x.InstallerPhoto == Installerphoto)
                                             ?? Installers.FirstOrDefault();
                }

                try
                {
                    // A failure here, such as a missing value, is logged on its own so the rest of
                    // the load still completes.
                    string userLanguage = AppSettings.GetValue<string>("available_languages");
                    // For example "en;de" gives two entries, "en" and "de"; a trailing ';' adds an
                    // empty entry.
                    this.UserLanguages = userLanguage.Split(';');
                }
                catch(Exception ex1)
                {
                    LogService.WriteErrorLog(ex1);
                }

                // An empty property name tells WPF bindings that all properties changed, which
                // refreshes everything that was set through backing fields above.
                OnPropertyChanged(string.Empty);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        private bool InitializeCommandCanExecute(object o)
        {
            return true;
        }


        private bool CancelCommandCanExecute(object o)
        {
            return true;
        }

        private void CancelCommandExecute(object o)
        {
            // The pending edits are dropped and the stored values shown again.
            _changesDictionary.Clear();
            // Reloading also rereads the profile file and repeats the selection, so the installer
            // part of the screen shows the stored state too.
            InitializeCommandExecute(o);
        }
        private bool SaveCommandCanExecute(object o)
        {
            return true;
        }

        /// <summary>
        /// Handles the SaveCommand event
        /// </summary>
        private async void SaveCommandExecute(object o)
        {
            // Nothing pending means no dialog and no writes.
            if (this._changesDictionary.Count == 0)
            {
                return;
            }
            ProgressDialogController progress = null;
            try
            {
                // While IsBusy is set, the browse, installer and language commands report that
                // they cannot run; the finally block resets it.
                this.IsBusy = true;
                progress = await this.NotificationService.ShowProgress(Resources.Strings.SettingsSaving, Resources.Strings.Settings);

                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (string key in this._changesDictionary.Keys.OfType<string>())
                {
                    object propertyValue = this._changesDictionary[key];
                    CustomSettings.SetValue(key, propertyValue);
                    // Each write is followed by a 500 ms pause on the running thread, so three
                    // pending keys take at least 1.5 s.
                    Thread.Sleep(500);
                }

                // Set the static field from this view model.
                StepViewModel.AutoSave = CustomSettings.GetValue<bool>("save_with_enter", true);
            }
            catch (Exception e)
            {
                LogService.WriteErrorLog(e);
            }
            finally
            {
                if (progress != null)
                {
                    this.NotificationService.CloseProgress(progress);
                }
                // Runs whether the writes succeed or an exception was logged, so the dialog closes
                // and commands are re-enabled in both cases.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Handles the LanguageChangeCommand event
        /// </summary>
        private bool LanguageChangeCommandCanExecute(object arg)
        {
            // True only while no save is running and a language value is pending; once recorded,
            // the key stays until Cancel, so the check keeps passing afterwards.
            return !this.IsBusy && this._changesDictionary.ContainsKey("current_language");
        }

        /// <summary>
        /// Writes only "current_language"; other pending settings are not written on this path
        /// before the process ends.
        /// </summary>
        private async void LanguageChangeCommandExecute(object obj)
        {
            if (this._changesDictionary.Count == 0)
            {
                return;
            }

            ProgressDialogController progress = null;
            try
            {
                this.IsBusy = true;
                progress = await this.NotificationService.ShowProgress(Resources.Strings.SettingsSaving, Resources.Strings.Settings);

                if (this._changesDictionary.ContainsKey("current_language"))
                {
                    object propertyValue = this._changesDictionary["current_language"];
                    CustomSettings.SetValue("current_language", propertyValue);
                    progress.SetMessage(Resources.Strings.LanguageStartupChange);
                    // The restart message stays visible for 3 s before the restart.
                    Thread.Sleep(3000);
                    // Starts a new instance from the file of Application.ResourceAssembly and then
                    // kills this process, so in that case the finally block never gets to close
                    // the dialog.
                    System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
            catch (Exception e)
            {
                LogService.WriteErrorLog(e);
            }
            finally
            {
                if (progress != null)
                {
                    this.NotificationService.CloseProgress(progress);
                }
                this.IsBusy = false;
            }
        }

        private bool BrowseCompanyPhotoCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Browses the photo command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void BrowseCompanyPhotoCommandExecute(object obj)
        {
            try
            {
                // Exceptions from SetImagePath are logged here instead of reaching the command.
                this.SetImagePath("companylogo");
            }
            catch(Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        private bool BrowseInstallerPhotoCommandCanExecute(object obj)
        {
            return !IsBusy;
        }
        /// <summary>
        /// Browses the photo command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void BrowseInstallerPhotoCommandExecute(object obj)
        {
            try
            {
                this.SetImagePath("installerphoto");
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        private bool CreateNewInstallerCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Creates the new installer command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void CreateNewInstallerCommandExecute(object obj)
        {
            // Clearing the first name disables the save button until a first name is typed.
            this.Installerfirstname = string.Empty;
            this.Installerlastname = string.Empty;
            this.Installerphoto = string.Empty;
            this.IsVisibleCreateUser = true;
            // Marks create mode so SaveInstallerInfo appends a new profile.
            _isEditInstaller = false;
        }
        private bool CancelInstallerCommandCanExecute(object obj)
        {
            return !IsBusy;
        }
        /// <summary>
        /// Cancels the installer command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void CancelInstallerCommandExecute(object obj)
        {
            // Discards form input only; the profile list and stored settings are unchanged.
            this.Installerfirstname = string.Empty;
            this.Installerlastname = string.Empty;
            this.Installerphoto = string.Empty;
            this.IsVisibleCreateUser = false;
        }
        private bool SaveInstallerCommandCanExecute(object obj)
        {
            return !IsBusy;
        }
        /// <summary>
        /// Saves the installer command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SaveInstallerCommandExecute(object obj)
        {
            // Updates the list first and then writes the whole list, so the file is written from
            // the updated Installers.
            this.SaveInstallerInfo();
            Serializer.SerializeObjectToFile(Installers, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Users/UsersInfo"));
        }

        /// <summary>
        /// Applies the form to the profile list. In edit mode it replaces the selected profile,
        /// otherwise it appends a new one. When the edited profile is the stored current installer,
        /// or when the list holds exactly one profile afterwards, the current-installer keys are
        /// recorded and written at once through SaveChangesToDB.
        /// </summary>
        private void SaveInstallerInfo()
        {
            // A null list, as after a failed load, is replaced by an empty one so the add below
            // works.
            if (Installers == null)
            {
                Installers = new ObservableCollection<InstallerProfile>();
            }
            if (_isEditInstaller)
            {
                // Looks the selected profile up in the list; if it is not found, no profile
                // changes, but edit mode is still left below.
                var editableInstaller = Installers.FirstOrDefault(x => x == this.SelectedInstaller);
                if (editableInstaller != null)
                {
                    // The unedited values are compared with the stored current-installer keys;
                    // only if the edited profile is the current one are the new form values
                    // recorded for those keys.
                    if (editableInstaller.InstallerFirstName == CustomSettings.GetValue<string>("installerfirstname") &&
                        editableInstaller.InstallerLastName == CustomSettings.GetValue<string>("installerlastname") &&
                        editableInstaller.InstallerPhoto == CustomSettings.GetValue<string>("installerphoto"))
                    {
                        this.OnSettingsPropertyChanged("installerfirstname", () => this.Installerfirstname);
                        this.OnSettingsPropertyChanged("installerlastname", () => this.Installerlastname);
                        this.OnSettingsPropertyChanged("installerphoto", () => this.Installerphoto);
                        // Writes every pending entry, so unsaved settings such as company details
                        // are stored as well.
                        SaveChangesToDB();
                    }
                    // The edited profile is added as a new object and the old one removed, both on
                    // the UI thread; the edited entry therefore moves to the end, e.g. [A, B, C]
                    // with B edited becomes [A, C, B'].
                    Application.Current.Dispatcher.Invoke(new Action(() => Installers.Add(new InstallerProfile(Installerfirstname, Installerlastname, Installerphoto, true))));
                    Application.Current.Dispatcher.Invoke(new Action(() => Installers.Remove(editableInstaller)));
                    // LastOrDefault picks the entry just added, which also refreshes the form
                    // fields and IsEnabled.
                    this.SelectedInstaller = Installers.LastOrDefault();
                }
                
            }
            else
            {
                // Appended directly, without the dispatcher used in edit mode.
                Installers.Add(new InstallerProfile(Installerfirstname, Installerlastname, Installerphoto, true));
                // Selecting the new profile copies its values into the form, and the following
                // lines clear them again, which also disables the save button.
                this.SelectedInstaller = Installers.LastOrDefault();
                this.Installerfirstname = string.Empty;
                this.Installerlastname = string.Empty;
                this.Installerphoto = string.Empty;
            }

            // Both paths end by hiding the form and returning to create mode.
            this.IsVisibleCreateUser = false;
            _isEditInstaller = false;
            if (Installers.Count > 0)
            {
                IsEmptyInstallersList = false;

                // With exactly one profile it becomes the current installer; for example, saving
                // the first profile into an empty list records and writes its names and photo.
                if (Installers.Count == 1)
                {
                    // Any exception from recording or writing is discarded, and the profile stays
                    // in the list.
                    try
                    {
                        this.OnSettingsPropertyChanged("installerfirstname", () => this.SelectedInstaller.InstallerFirstName);
                        this.OnSettingsPropertyChanged("installerlastname", () => this.SelectedInstaller.InstallerLastName);
                        this.OnSettingsPropertyChanged("installerphoto", () => this.SelectedInstaller.InstallerPhoto);

                        SaveChangesToDB();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes every pending entry to CustomSettings without clearing the table, pausing 50 ms
        /// after each key.
        /// </summary>
        private void SaveChangesToDB()
        {
            if (_changesDictionary != null && _changesDictionary.Count > 0)
            {
                if (_changesDictionary.Count > 0)
                {
                    foreach (string key in _changesDictionary.Keys.OfType<string>())
                    {
                        var propertyValue = _changesDictionary[key];
                        CustomSettings.SetValue(key, propertyValue);
                        Thread.Sleep(50);
                    }
                }

            }

        }

        private bool DeleteInstallerCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Deletes the installer command executed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void DeleteInstallerCommandExecute(object obj)
        {
            // With no list, nothing is removed and no file is written.
            if (Installers == null)
            {
                return;
            }

            // Without a selection that is in the list nothing is removed, but the file is still
            // rewritten and reloaded below.
            if (this.SelectedInstaller != null && Installers.Contains(this.SelectedInstaller))
            {
                var isWriteToSettings = false;
                // Checked before removal, since removing changes SelectedInstaller.
                if (this.SelectedInstaller.InstallerFirstName == CustomSettings.GetValue<string>("installerfirstname") &&
                        this.SelectedInstaller.InstallerLastName == CustomSettings.GetValue<string>("installerlastname") &&
                        this.SelectedInstaller.InstallerPhoto == CustomSettings.GetValue<string>("installerphoto"))
                {
                    isWriteToSettings = true;
                }
                // Removal runs on the UI thread through the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() => Installers.Remove(this.SelectedInstaller)));

                // The first remaining profile is selected; e.g. deleting A from [A, B] selects B.
                this.SelectedInstaller = Installers.FirstOrDefault();

                if (this.SelectedInstaller != null)
                {
                    // Only when the deleted profile was the current installer does the new first
                    // profile take over the stored keys.
                    if (isWriteToSettings)
                    {
                        this.OnSettingsPropertyChanged("installerfirstname", () => this.SelectedInstaller.InstallerFirstName);
                        this.OnSettingsPropertyChanged("installerlastname", () => this.SelectedInstaller.InstallerLastName);
                        this.OnSettingsPropertyChanged("installerphoto", () => this.SelectedInstaller.InstallerPhoto);
                        this.SaveChangesToDB();
                    }
                }
                else
                {
                    // When the list becomes empty, the stored installer keys are cleared whether
                    // or not the deleted profile was the current one.
                    this.OnSettingsPropertyChanged("installerfirstname", () => string.Empty);
                    this.OnSettingsPropertyChanged("installerlastname", () => string.Empty);
                    this.OnSettingsPropertyChanged("installerphoto", () => string.Empty);
                    this.SaveChangesToDB();
                }

            }
            // The list is written and read straight back, so Installers holds freshly deserialized
            // objects afterwards.
            Serializer.SerializeObjectToFile(Installers, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Users/UsersInfo"));
            Installers = (ObservableCollection<InstallerProfile>)Serializer.DeserializeObjectFromFile(typeof(ObservableCollection<InstallerProfile>), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Users/UsersInfo"));
            // The selection made before the reload referred to the old collection, so the first
            // profile of the new one is selected.
            this.SelectedInstaller = Installers?.FirstOrDefault();
            // IsEmptyInstallersList is set only when the reloaded list is null or empty; otherwise
            // it keeps its value.
            if (Installers == null || Installers.Count == 0)
            {
                IsEnabled = false;
                IsEmptyInstallersList = true;
            }
            // Closes any open create or edit form.
            IsVisibleCreateUser = false;
        }

        private bool EditInstallerCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Edits the installer command execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void EditInstallerCommandExecute(object obj)
        {
            // Editing needs a list and a selection; otherwise the call does nothing.
            if (Installers == null || this.SelectedInstaller == null)
            {
                return;
            }

            // The selection must belong to Installers, because SaveInstallerInfo looks it up
            // there.
            if (this.SelectedInstaller != null && Installers.Contains(this.SelectedInstaller))
            {
                this.Installerfirstname = this.SelectedInstaller.InstallerFirstName;
                this.Installerlastname = this.SelectedInstaller.InstallerLastName;
                this.Installerphoto = this.SelectedInstaller.InstallerPhoto;
                this.IsVisibleCreateUser = true;
                // Tells SaveInstallerInfo to replace the selected profile instead of appending.
                _isEditInstaller = true;
            }
        }
        /// <summary>
        /// Lets the user pick a .png or .jpg file, copies it into the Users folder under the
        /// application base directory, and assigns the copy's path to the company logo or to the
        /// installer photo form field, depending on settingsName.
        /// </summary>
        private void SetImagePath(string settingsName)
        {


            // The folder name is appended by string concatenation; Path.Combine with one argument
            // returns it unchanged.
            string usersDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory+"Users");

            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Image files (*.png, *.jpg) | *.jpg; *.png"
            };

            // ShowDialog returns true only when the user confirms a file; cancelling leaves
            // everything as it was.
            if (dialog.ShowDialog() == true)
            {
                var photoName = Path.GetFileName(dialog.FileName);
                if (photoName != null)
                {
                    var newfileName = Path.Combine(usersDirectory, photoName);
                    try
                    {
                        // A file with the same name already in Users is kept and not overwritten:
                        // picking C:\pics\logo.png when Users\logo.png exists points the setting
                        // at the existing copy. A failed copy is ignored and the path is assigned
                        // anyway.
                        if (!File.Exists(newfileName))
                        {
                            File.Copy(dialog.FileName, newfileName);
                        }
                    }
                    catch { }
                    // The logo goes through Companylogo and so becomes a pending setting.
                    if (settingsName == "companylogo")
                    {
                        this.Companylogo = newfileName;
                    }
                    // The installer photo only fills the form; it is stored with the profile by
                    // SaveInstallerCommand.
                    if (settingsName == "installerphoto")
                    {
                        this.Installerphoto = newfileName;
                    }
                }
            }
        }
    }
}
