/*
 * Adds a documentation entry point to a Prism shell. Initialize creates a navigation button bound
 * to a command that shows the documentation view, and adds three entries to an existing Window
 * menu. The string parameters "41", "51" and "52" on those entries are parsed in
 * SwitchWindowCommandExecute and select the documentation view, the firmware update view, or the
 * static ShowSettingsView callback, which other code assigns. Views are resolved through the
 * service locator, added to the main region and activated there. Initialize ends by opening
 * whichever window the "default_window" setting names, using the same numeric codes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Aura.Comm.Views;
using Aura.Core;
using Aura.Core.Attached;
using Aura.Core.Common.Interfaces;
using Aura.Core.Exceptions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Documentation.ViewModels;
using Aura.Documentation.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace Aura.Documentation
{
    public class DocumentationModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly ILogService _logService;
        public ICommand ShowDocumentationViewCommand { get; private set; }
        /// <summary>
        /// Static, so it is shared by every instance. Code 52 invokes it with null; while it is
        /// unassigned, choosing Settings does nothing.
        /// </summary>
        public static Action<object> ShowSettingsView = null;

        public DocumentationModule(IRegionManager regionManager,ILogService logService)
        {
            _regionManager = regionManager;
            _logService = logService;
        }

        public void Initialize()
        {
            // The command is created first because the button below binds to it when it is
            // constructed.
            ShowDocumentationViewCommand = new DelegateCommand(ShowDocumentationViewCommandExecute, ShowDocumentationViewCommandCanExecute);
            var documentationButton = new Button
            {
                Command = ShowDocumentationViewCommand,
                Content = Resources.Strings.Documentation,
                ToolTip = Resources.Strings.DocumentationTooltip
            };

            
            // Pack URI to an image resource compiled into the Aura.Documentation assembly,
            // attached to the button through the ControlImage attached property.
            Uri iconUri = new Uri("pack://application:,,,/Aura.Documentation;component/Resources/Images/documentation_icon.png", UriKind.RelativeOrAbsolute);
            ControlImage.SetImage(documentationButton, BitmapFrame.Create(iconUri));
            

            // The factory returns the one button built above, so the region always shows that
            // instance.
            _regionManager.RegisterViewWithRegion(
                RegionNames.NavigationRegion,
                 () => documentationButton
                );

            // The Window menu is found by its translated header, and the result is used without a
            // null check.
            var windowMenu = ServiceLocator.Current.GetInstance<IMenuService>().GetMenuItem(Resources.Strings.Window);

            // The string "41" reaches SwitchWindowCommandExecute as the command parameter and is
            // parsed there; 51 and 52 below follow the same route.
            var documentation = new MenuItem { Header = Resources.Strings.Documentation , CommandParameter="41", Command = new AsyncCommand(SwitchWindowCommandExecute, SwitchWindowCommandCanExecute, null), Tag = "documentation" };
            windowMenu.Items.Add(documentation);

            var FirmwareUpdate = new MenuItem { Header = Resources.Strings.UpdateFirmware, CommandParameter = "51", Command = new AsyncCommand(SwitchWindowCommandExecute, SwitchWindowCommandCanExecute, null), Tag = "firmware_update" };
            windowMenu.Items.Add(FirmwareUpdate);

            var settings = new MenuItem { Header = Resources.Strings.Settings, CommandParameter = "52", Command = new AsyncCommand(SwitchWindowCommandExecute, SwitchWindowCommandCanExecute, null), Tag = "settings" };
            windowMenu.Items.Add(settings);
            // With no stored setting, null is passed and nothing opens. A stored "51", for
            // example, opens the firmware update view at startup.
            SwitchWindowCommandExecute(CustomSettings.GetValue<string>("default_window", null));
        }

        /// <summary>
        /// Returns early when a FirmwareUpdateView is among the active views. Otherwise it resolves
        /// an instance, adds it to the main region and activates it. Any exception is logged, not
        /// rethrown.
        /// </summary>
        private void ShowFirmwareUpdateViewCommandExecute()
        {
            try
            {
                if (_regionManager.Regions[RegionNames.MainRegion].ActiveViews.Any(x => x is FirmwareUpdateView))
                {
                    return;
                }

                var view = ServiceLocator.Current.GetInstance<FirmwareUpdateView>();
                _regionManager.AddToRegion(RegionNames.MainRegion,view);
                _regionManager.Regions[RegionNames.MainRegion].Activate(view);
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
            }
        }

        private bool ShowDocumentationViewCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Searches all views in the region, active or not, so an existing DocumentationView is
        /// reactivated and no second copy is added.
        /// </summary>
        private void ShowDocumentationViewCommandExecute()
        {
            try
            {
                //check if view is added
                var existing = _regionManager.Regions[RegionNames.MainRegion].Views.FirstOrDefault(x => x is DocumentationView);
                if (existing != null)
                {
                    _regionManager.Regions[RegionNames.MainRegion].Activate(existing);
                    return;
                }

                //add view to main region and activate
                var view = ServiceLocator.Current.GetInstance<DocumentationView>();
                _regionManager.AddToRegion(RegionNames.MainRegion, view);
                _regionManager.Regions[RegionNames.MainRegion].Activate(view);
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
            }
        }

        private bool SwitchWindowCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Non-null input is parsed to an int and dispatched through the switch. A value that does
        /// not parse leaves i at 0, which falls to default and does nothing.
        /// </summary>
        private void SwitchWindowCommandExecute(object obj)
        {
            try
            {
                int i = 0;
                if (obj != null)
                {
                    int.TryParse(obj.ToString(), out i);

                    // Dispatcher.Invoke runs the region and view work on the UI thread, whichever
                    // thread the menu command executes on.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        switch (i)
                        {
                            case 41:
                                ShowDocumentationViewCommandExecute();
                                break;
                            case 51:
                                ShowFirmwareUpdateViewCommandExecute();
                                break;
                            case 52:
                                if (DocumentationModule.ShowSettingsView != null)
                                    DocumentationModule.ShowSettingsView(null);
                                break;
                            default:
                                break;
                        }
                    }));
                }
            }
            catch (Exception)
            {
                // Failures are written through an extension method that is given the current
                // method's metadata.
                System.Reflection.MethodBase.GetCurrentMethod().WriteExceptionToLine();
            }
        }
    }
}
