/*
 * Registers the communication services as container singletons, then builds the Connection, Tools
 * and Theme menus, each item paired with a Ctrl key binding on the main window and sharing one
 * command with it. Most can-execute checks read the shared EcuControlService.Instance. A
 * background device search starts at load and reports through four callbacks that marshal to the
 * UI dispatcher and drive one shared MessageView. Theme changes pass through CanChangeTheme: the
 * theme items' Click handler sets it, and the theme command reads it, then saves, applies and
 * broadcasts the theme. Restart and reset-defaults confirm first, switch injectors off, show a
 * progress dialog and turn response errors into messages.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Comm.Models;
using Aura.Comm.Models.ECU;
using Aura.Comm.ViewModels;
using Aura.Comm.Views;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Controls;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using FastWpfGrid;
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;

namespace Aura.Comm
{
	public class CommunicationModule : IModule
	{
		private readonly IRegionManager _regionManager;
		private readonly ILogService _logService;
		private readonly IUnityContainer _unityContainer;
		private readonly INotificationService _notificationService;
		/// <summary>
		/// Static members are shared by every instance of the module; each constructor run replaces
		/// the two menu items and the key binding below with fresh objects.
		/// </summary>
		public static KeyBinding ChangeMethodKeyBinding;
		public static MenuItem ChangeMethodMenuItem;
		public static MenuItem LoadDefaultConfigMenuItem;
		public static MessageView MessagesView;
		/// <summary>
		/// Gates ChangeThemeCommandExecute. The theme Click handler sets it true when an item
		/// becomes checked and false when the already-checked item is clicked again; Initialize
		/// raises it only around the startup theme call.
		/// </summary>
		public bool CanChangeTheme;
		/// <summary>
		/// Color callbacks, each called with "Light" or "Dark" after a theme is applied; any left
		/// null is skipped.
		/// </summary>
		public static Action<string> ColorCorrectionTab;
		public static Action<string> ColorOscTab;
		public static Action<string> ColorLineMapTab;
		public static Action<string> ColorShellView;
		public static Action<string> ColorAdaptView;
		public static Action<string> ColorFastWpfGrid;
		/// <summary>
		/// Last applied theme; after any change it holds only "Light" or "Dark".
		/// </summary>
		public static string ThemeName;

		public static ICommand ChangeMethodCommand { get; set; }

		public CommunicationModule(IRegionManager regionManager, ILogService logService, IUnityContainer unityContainer, INotificationService notificationService)
		{
			_regionManager = regionManager;
			_logService = logService;
			_unityContainer = unityContainer;
			_notificationService = notificationService;
			
			// Created here rather than in Initialize so the static references exist before
			// Initialize configures them.
			ChangeMethodKeyBinding = new KeyBinding();
			ChangeMethodMenuItem = new MenuItem();
			LoadDefaultConfigMenuItem = new MenuItem();
		}

		public void Initialize()
		{
			// ContainerControlledLifetimeManager keeps one instance of each service for the
			// container's lifetime, so every Resolve returns the same object.
			_unityContainer.RegisterType<IDiagnosticService, DiagnosticService>(new ContainerControlledLifetimeManager());
			_unityContainer.RegisterType<IEcuControlService, EcuControlService>(new ContainerControlledLifetimeManager());
			_unityContainer.RegisterType<IEcuParameterService, EcuParametersService>(new ContainerControlledLifetimeManager());

			var menu = _unityContainer.Resolve<IMenuService>();
			// Every key binding below attaches to this window, so MainWindow must already exist
			// when Initialize runs.
			var window = Application.Current.MainWindow;
			

			//setting connection menu item
			var mainItem = new MenuItem { Header = Resources.Menus.Connection };
			menu.Add(mainItem, 1);                   
				
			//setting connect item
			var connectItem = new MenuItem
			{
				Header = Resources.Menus.Connect,
				InputGestureText = "CTRL+C",
				ToolTip = Resources.Strings.ConnectTooltip
			};

			var connectKeyBinding = new KeyBinding { Key = Key.C, Modifiers = ModifierKeys.Control };
			window.InputBindings.Add(connectKeyBinding);

			// The menu item and the key binding share one DelegateCommand, so both follow the same
			// can-execute check.
			connectItem.Command = connectKeyBinding.Command = new DelegateCommand(ConnectCommandExecute, ConnectCommandCanExecute);
			mainItem.Items.Add(connectItem);

			var disconenctKeyBinding = new KeyBinding();
			var disconnectItem = new MenuItem
			{
				ToolTip = Resources.Strings.DisconnectTooltip,
				Header = Resources.Menus.Disconnect,
				InputGestureText = "CTRL+D"
			};

			disconenctKeyBinding.Key = Key.D;
			disconenctKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(disconenctKeyBinding);
			disconnectItem.Command = disconenctKeyBinding.Command = new DelegateCommand(DisconnectCommandExecute, DisconnectCommandCanExecute);
			mainItem.Items.Add(disconnectItem);

			//tools menu
			var toolsMainMenuItem = menu.GetMenuItem(Resources.Menus.Tools);

			var firmwareKeyBinding = new KeyBinding();
			var firmwareMenuItem = new MenuItem
			{
				ToolTip = Resources.Strings.FirmawareUpdateTooltip,
				Header = Resources.Menus.FirmawareUpdate,
				InputGestureText = "CTRL+F"
			};

			firmwareKeyBinding.Key = Key.F;
			firmwareKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(firmwareKeyBinding);
			firmwareMenuItem.Command = firmwareKeyBinding.Command = new DelegateCommand(FirmwareViewCommandExecute, FirmwareViewCommandCanExecute);
			toolsMainMenuItem.Items.Add(firmwareMenuItem);


			var defaultConfigKeyBinding = new KeyBinding();
			LoadDefaultConfigMenuItem.ToolTip = Resources.Strings.LoadDefaultConfigToolTip;
			LoadDefaultConfigMenuItem.Header = Resources.Menus.LoadDefaultConfig;
			LoadDefaultConfigMenuItem.InputGestureText = "CTRL+Y";
			LoadDefaultConfigMenuItem.IsEnabled = true;
			defaultConfigKeyBinding.Key = Key.Y;
			defaultConfigKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(defaultConfigKeyBinding);
			// Connect and Disconnect use DelegateCommand, while this item and restart use
			// AsyncCommand around their async void handlers.
			LoadDefaultConfigMenuItem.Command = defaultConfigKeyBinding.Command =
				new AsyncCommand(LoadDefaultCommandExecute, LoadDefaultCommandCanExecute);
			toolsMainMenuItem.Items.Add(LoadDefaultConfigMenuItem);


			var restartDeviceKeyBinding = new KeyBinding();
			var restartDeviceMenuItem = new MenuItem
			{
				ToolTip = Resources.Strings.RestartDeviceToolTip.Replace("\\n", Environment.NewLine),
				Header = Resources.Menus.RestartDevice,
				InputGestureText = "CTRL+R"
			};

			restartDeviceKeyBinding.Key = Key.R;
			restartDeviceKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(restartDeviceKeyBinding);
			restartDeviceMenuItem.Command = restartDeviceKeyBinding.Command = new AsyncCommand(RestartDeviceCommandExecute, RestartDeviceCommandCanExecute);
			toolsMainMenuItem.Items.Add(restartDeviceMenuItem);

			//switch method
			ChangeMethodMenuItem.ToolTip = Resources.Strings.ChangeMethodMenuToolTip.Replace("\\n", Environment.NewLine);
			ChangeMethodMenuItem.Header = Resources.Menus.ChangeMethodMenu;
			ChangeMethodMenuItem.InputGestureText = "CTRL+M";
			// Starts disabled and gets no command in this method, unlike the other Tools items.
			ChangeMethodMenuItem.IsEnabled = false;
			ChangeMethodKeyBinding.Key = Key.M;
			ChangeMethodKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(ChangeMethodKeyBinding);
			
			toolsMainMenuItem.Items.Add(ChangeMethodMenuItem);	

			var menuEditModeKeyBinding = new KeyBinding();
			var menuEditMode = new MenuItem
			{
				ToolTip = Resources.Strings.EditModeToolTip.Replace("\\n", Environment.NewLine),
				Header = Resources.Menus.EditModeMenu,
				InputGestureText = "CTRL+E",
				IsCheckable = true,				
			};

			menuEditModeKeyBinding.Key = Key.E;
			menuEditModeKeyBinding.Modifiers = ModifierKeys.Control;
			window.InputBindings.Add(menuEditModeKeyBinding);
			menuEditMode.Command = menuEditModeKeyBinding.Command = new DelegateCommand(EditModeCommandExecute, EditModeCommandCanExecute);
			toolsMainMenuItem.Items.Add(menuEditMode);

			//theme change
			var themeSettings = new MenuItem { Header = Resources.Menus.Theme };
			menu.Add(themeSettings, 3);

			var lightTheme = new MenuItem
			{
				IsCheckable = true,
				IsChecked = true
			};
			// Both theme items share this handler, which keeps exactly one of them checked.
			lightTheme.Click += ThemeMenuItem_Click;
			lightTheme.Header = Resources.Menus.LightTheme;
			lightTheme.ToolTip = Resources.Strings.LightThemeTooltip;
			lightTheme.CommandParameter  = "Light";
			lightTheme.Command = new DelegateCommand(ChangeThemeCommandExecute, ChangeThemeCommandCanExecute);
			themeSettings.Items.Add(lightTheme);


			var darkTheme = new MenuItem
			{
				IsCheckable = true,				
			};
			darkTheme.Click += ThemeMenuItem_Click;
			darkTheme.Header = Resources.Menus.DarkTheme;
			darkTheme.ToolTip = Resources.Strings.DarkThemeTooltip;
			darkTheme.CommandParameter = "Dark";
			darkTheme.Command = new DelegateCommand(ChangeThemeCommandExecute, ChangeThemeCommandCanExecute);
			themeSettings.Items.Add(darkTheme);


			// A stored value other than "Dark" or "Light", including none, leaves the initializer
			// state, with Light checked.
			var theme = CustomSettings.GetValue<string>("theme");
			switch (theme)
			{
				case "Dark":
					lightTheme.IsChecked = false;
					darkTheme.IsChecked = true;
					break;
				case "Light":
					lightTheme.IsChecked = true;
					darkTheme.IsChecked = false;
					break;
			}
			 
			// Ctrl+F8 opens the communication window; it has no menu item and no can-execute
			// check.
			Application.Current.MainWindow.InputBindings.Add(new KeyBinding
			{
				Command = new DelegateCommand(CommunicationViewCommandExecute),
				Key = Key.F8,
				Modifiers = ModifierKeys.Control
			});

			_regionManager.RegisterViewWithRegion(RegionNames.StatusRegion, typeof(CommunicationStatusView));		    

			// The search runs off the UI thread; its callbacks go through Dispatcher.Invoke.
			// UseFakeProgress is true only for this startup search, and false when the user
			// connects.
			Task.Factory.StartNew(() =>
			{
				var searchTask = ServiceLocator.Current.GetInstance<SearchDeviceTask>();
				searchTask.InvokeMessages = InvokeMessages;
				searchTask.SetMessageAndProgressBar = SetMessageAndProgressBar;
				searchTask.SetMessage = SetMessage;
				searchTask.CloseMessages = CloseMessages;		        
			    searchTask.UseFakeProgress = true;
				searchTask.Execute();
			});

            InvalidFirmwareNotification.Initialize();

		    // Forces the gate open so the stored theme is applied at startup, then closes it so
		    // later command runs depend on the Click handler. With no stored value, null is saved
		    // and ThemeName falls back to "Light".
		    CanChangeTheme = true;
			ChangeThemeCommandExecute(theme);
            CanChangeTheme = false;
		}

		/// <summary>
		/// When Click runs, WPF has already toggled the checkable item. Example: Light is checked
		/// and the user clicks Light, so it becomes unchecked; the else branch re-checks it and
		/// blocks the theme command. If the user clicks Dark, it becomes checked, Light is
		/// unchecked and the change is allowed.
		/// </summary>
		void ThemeMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Assumes the sender is a MenuItem nested in a parent MenuItem; otherwise the casts
			// give null and the next lines throw.
			MenuItem clickedMenuItem = sender as MenuItem;
			MenuItem clickedMenuItemParent = clickedMenuItem.Parent as MenuItem;
			int menuIndexOnAnyLevel = clickedMenuItemParent.Items.IndexOf(clickedMenuItem);
			var items = clickedMenuItemParent.Items;
			if(clickedMenuItem.IsChecked)
			{
				foreach(var i in items)
				{
					if(!clickedMenuItem.Equals(i))
						(i as MenuItem).IsChecked = false;
                    CanChangeTheme = true;
				}
			}
			else
			{
                CanChangeTheme = false;
				clickedMenuItem.IsChecked = true;
			}
		    
            
		}		

		/// <summary>
		/// Invoke message box. 
		/// </summary>
		public void InvokeMessages(string text)
		{
			// Dispatcher.Invoke runs the body on the UI thread and blocks the calling thread until
			// it finishes. Exceptions are logged and not passed back to the search task.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				try
				{
					// Reuses the window while it is loaded; otherwise creates a new one as wide as
					// the main window and owned by it.
					if (MessagesView != null && MessagesView.IsLoaded)
						MessagesView.Header.Content = text;
					else
						MessagesView = new MessageView(Application.Current.MainWindow.ActualWidth, String.Empty, new MessageViewModel())
						{
							Owner = Application.Current.MainWindow,
							Header = { Content = text }
						};

					MessagesView.Show();
				}
				catch (Exception ex)
				{
					_logService.WriteErrorLog(ex);
				}
			}));
		}

		/// <summary>
		/// Set message and bind progressbar to message box.
		/// </summary>
		public void SetMessageAndProgressBar(string text)
		{
			// Relies on InvokeMessages having created MessagesView; if it is null, the exception
			// is caught and logged and nothing is shown.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				try
				{							
						MessagesView.Header.Content = text;
						MessagesView.ProgressBar.Visibility = Visibility.Visible;
					MessagesView.Show();					
				}
				catch (Exception ex)
				{
					_logService.WriteErrorLog(ex);
				}
			}));
		}

	/// <summary>
	/// Set message to message box.
	/// </summary>
		public void SetMessage(string text)
	{
		Application.Current.Dispatcher.Invoke(new Action(() =>
		{
			try
			{
				// Changes only the header text, leaving the progress bar and visibility as they
				// are.
				MessagesView.Header.Content = text;				
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}));
	}

	/// <summary>
	/// Close message
	/// </summary>
	public void CloseMessages()
	{
		Application.Current.Dispatcher.Invoke(new Action(() =>
		{
			try
			{
				// After closing, the IsLoaded check in InvokeMessages decides whether the next
				// message needs a new window.
				MessagesView.Close();
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}));
	}
		

		private bool EditModeCommandCanExecute(object obj) 
		{ 
			return true; 
		}
		/// <summary>
		/// Finds the Edit Mode item by comparing header text with the resource string, so renaming
		/// the header without the resource breaks the lookup, though the mode still toggles.
		/// </summary>
		private void EditModeCommandExecute(object obj)
		{
			var menuService = _unityContainer.Resolve<IMenuService>();
			var firstItem = menuService?.GetMenuItem(Resources.Menus.Tools);
			var editWidgetPanelItem =
				firstItem?.Items.OfType<MenuItem>()
					.FirstOrDefault(x => x.Header.ToString() == Resources.Menus.EditModeMenu);

			// Sets the check mark explicitly to match the new mode, because Ctrl+E runs this
			// command without toggling the item. Example: mode off → item checked, IsEditMode
			// true.
			if (Widget.IsEditMode)
			{
				if (editWidgetPanelItem != null)
					editWidgetPanelItem.IsChecked = false;
				Widget.IsEditMode = false;
			}
			else
			{
				if (editWidgetPanelItem != null)
					editWidgetPanelItem.IsChecked = true;
				Widget.IsEditMode = true;
			}
		}

		private bool RestartDeviceCommandCanExecute(object obj)
		{
			// Restart needs a live service that can currently send queries; the reset-defaults
			// check below is the same.
			return EcuControlService.Instance != null && EcuControlService.Instance.CanQuery;
		}

		private async void RestartDeviceCommandExecute(object obj)
		{
			// A Negative answer ends the command before anything is sent to the device.
			var restReqResult = await _notificationService.ShowAskMessage(Resources.Strings.AskForRestartDevice,
				Resources.Strings.RestartingDevice, MessageDialogStyle.AffirmativeAndNegative);
			if (restReqResult == MessageDialogResult.Negative)
				return;

			ProgressDialogController dialog = null;
			try
			{
				// Injectors are switched off first. There is a 50 ms pause before the progress
				// dialog and a 2 s pause after it, before the restart request.
				EcuControlService.Instance.SwitchInjectors(false);
				Thread.Sleep(50);
				dialog = await _notificationService.ShowProgress(Resources.Strings.RestartingDevice, Resources.Menus.RestartDevice);
				Thread.Sleep(2000);
				EcuControlService.Instance.RestartDevice();
			}
			catch (EcuResponseValidationException ex)
			{
				_logService.WriteErrorLog(ex);
				// A null dialog means the failure happened before the progress dialog opened; then
				// the error is only logged.
				if (dialog != null)
				{
					// Maps the response error to a message: unsupported protocol, unmet conditions
					// (the user is told to switch to petrol first) or a generic failure.
					if (ex.Error == RequestError.DeviceNotSupportProtocol)
						dialog?.SetMessage(Resources.Strings.NotAvailableInThisFW);
					else if (ex.Error == RequestError.FailureConditionsNotMet)
						dialog?.SetMessage(Resources.Strings.GoToPetrolFirst);
					else
						dialog?.SetMessage(Resources.Strings.UnableToRestartDevice);
					// Keeps the error message visible for 2 s before the finally block closes the
					// dialog.
					await Task.Delay(2000);
				}
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
				if (dialog != null)
				{
					dialog?.SetMessage(Resources.Strings.UnableToRestartDevice);
					await Task.Delay(2000);
				}
			}
			finally
			{
				// Closes the dialog only if it was opened, on success and failure alike.
				if(dialog != null)
					_notificationService.CloseProgress(dialog);				
			}
		}

		private bool LoadDefaultCommandCanExecute(object obj)
		{
			return EcuControlService.Instance != null && EcuControlService.Instance.CanQuery;
		}

		private async void LoadDefaultCommandExecute(object obj)
		{
			var restReqResult = await _notificationService.ShowAskMessage(Resources.Strings.AskForResetDefaults.Replace("\\n", Environment.NewLine),
				Resources.Strings.ResetingDefaults, MessageDialogStyle.AffirmativeAndNegative);
			if (restReqResult == MessageDialogResult.Negative)
				return;

			ProgressDialogController dialog = null;
			try
			{
				EcuControlService.Instance.SwitchInjectors(false);
				Thread.Sleep(50);
				dialog = await _notificationService.ShowProgress(Resources.Strings.ResetingDefaults, Resources.Menus.LoadDefaultConfig);
				Thread.Sleep(2000);
				EcuControlService.Instance.ResetDefaults();
			}			
			catch (EcuResponseValidationException ex)
			{
				_logService.WriteErrorLog(ex);
				if (dialog != null)
				{
					// Unmet conditions get the switch-to-petrol hint; any other error appends the
					// enum name, so DeviceNotSupportProtocol ends the text with ":
					// DeviceNotSupportProtocol".
					if (ex.Error == RequestError.FailureConditionsNotMet)
						dialog?.SetMessage($"{Resources.Strings.UnableToResetDefaults}: {Resources.Strings.GoToPetrolFirst}");
					else
						dialog?.SetMessage($"{Resources.Strings.UnableToResetDefaults}: {ex.Error}");
					await Task.Delay(2000);
				}
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
				if (dialog != null)
				{
					dialog?.SetMessage(Resources.Strings.UnableToResetDefaults);
					await Task.Delay(2000);
				}
			}
			finally
			{
				if(dialog != null)
					_notificationService.CloseProgress(dialog);
			}
		}

		/// <summary>
		/// Command to display communication window
		/// </summary>
		private void CommunicationViewCommandExecute(object o)
		{
			try
			{
				ServiceLocator.Current.GetInstance<CommunicationView>().Show();
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}

		private bool DisconnectCommandCanExecute(object o)
		{
			// Disconnect also requires AppView.CanExit, the same flag that gates Connect.
			return EcuControlService.Instance != null && EcuControlService.Instance.CanDisconnect && AppView.CanExit;
		}

		private void DisconnectCommandExecute(object o)
		{
			try
			{
				EcuControlService.Instance.Disconnect();
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}

		private bool ConnectCommandCanExecute(object o)
		{
			// Connect is allowed when the service exists and either reports CanConnect or has no
			// connection yet, and AppView.CanExit is true. A null Instance always gives false.
			if (EcuControlService.Instance != null)
				if (EcuControlService.Instance.CanConnect || EcuControlService.Instance.Connection == null)
					return AppView.CanExit;
			return false;
		}

		private void ConnectCommandExecute(object o)
		{
			try
			{
				var searchTask = ServiceLocator.Current.GetInstance<SearchDeviceTask>();
				searchTask.InvokeMessages = InvokeMessages;
				searchTask.SetMessageAndProgressBar = SetMessageAndProgressBar;
				searchTask.SetMessage = SetMessage;
				searchTask.CloseMessages = CloseMessages;		        
			    // A user-started search runs without the fake progress used at startup.
			    searchTask.UseFakeProgress = false;				
				searchTask.Execute();
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}

		private bool FirmwareViewCommandCanExecute(object o)
		{
			return true;
		}

		private void FirmwareViewCommandExecute(object o)
		{
			try
			{
				// Only one firmware view may be in the main region. A repeated command activates it
				// without adding another.
				var existing = _regionManager.Regions[RegionNames.MainRegion].Views.FirstOrDefault(x => x is FirmwareUpdateView);
				if (existing != null)
				{
					_regionManager.Regions[RegionNames.MainRegion].Activate(existing);
					return;
				}
				var view = ServiceLocator.Current.GetInstance<FirmwareUpdateView>();
				_regionManager.AddToRegion(RegionNames.MainRegion, view);
				_regionManager.Regions[RegionNames.MainRegion].Activate(view);
			}
			catch (Exception ex)
			{
				_logService.WriteErrorLog(ex);
			}
		}
		
		private bool ChangeThemeCommandCanExecute(object obj)
		{
			return true;
		}
		private void ChangeThemeCommandExecute(object obj)
		{
			if (CanChangeTheme)
			{
				// The raw parameter is saved before it is checked. Example: "Blue" is stored as
				// is, but ThemeName becomes "Light" and MahApps gets "BaseLight".
				CustomSettings.SetValue("theme", (string)obj);
				ThemeName = (string)obj;
				if (((string)obj != "Light") && ((string)obj != "Dark"))
					ThemeName = "Light";

				FastGridControl.AppTheme = ThemeName;
                // The MahApps app theme name is built by prefixing "Base", giving "BaseLight" or
                // "BaseDark".
                ThemeManager.ChangeAppTheme(Application.Current,"Base" + ThemeName);

                // The callbacks run after the app theme has changed; each gets the normalized
                // name.
                ColorCorrectionTab?.Invoke(ThemeName);
                ColorOscTab?.Invoke(ThemeName);
                ColorLineMapTab?.Invoke(ThemeName);
                ColorShellView?.Invoke(ThemeName);
			    ColorFastWpfGrid?.Invoke(ThemeName);
			    ColorAdaptView?.Invoke(ThemeName);
			}
		}
	}
}
