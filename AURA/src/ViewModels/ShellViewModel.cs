/*
 * Backs the shell's About, Update and Settings commands, each enabled only while the app view is
 * not busy. About and Settings remove any earlier view of their type from the main region, add a
 * fresh one from the service locator and activate it. Update creates and executes an UpdateTask.
 * Errors in any command go to LogService's error log, and the constructor hands the settings
 * action to DocumentationModule so that module can open settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AURA.Services;
using AURA.Views;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Extensions;
using Aura.Core.MVVM;
using Aura.Documentation;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using AURA.Models;

namespace AURA.ViewModels
{
    public class ShellViewModel : AuraViewModel
    {
        readonly IRegionManager _regionManager;

        public ShellViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;

            ViewSettingsCommand = new DelegateCommand(ViewSettingsCommandExecute, ViewSettingsCommandCanExecute);
            UpdateCommand = new DelegateCommand(UpdateCommandExecute, UpdateCommandCanExecute);
            ViewAboutCommand = new DelegateCommand(ViewAboutCommandExecute, ViewAboutCommandCanExecute);

            Version = SoftwareInfo.GetSoftwareVersion();
            // ViewSettingsCommandExecute ignores its argument, so the module may call it with any
            // value, null included.
            DocumentationModule.ShowSettingsView = ViewSettingsCommandExecute; //Připíchnutí volání nastavení
        }

        public string Version { get; private set; }

        #region About command

        private bool ViewAboutCommandCanExecute(object obj)
        {
            return !AppView.Instance.IsBusy;
        }

        private void ViewAboutCommandExecute(object obj)
        {
            try
            {
                AboutView view = ServiceLocator.Current.GetInstance<AboutView>();
                IRegion region = _regionManager.Regions[RegionNames.MainRegion];
                // ToList copies the matching views first, because removing from region.Views while
                // enumerating it would change the collection under iteration; afterwards the
                // region holds only the new AboutView of that type.
                foreach (AboutView old in region.Views.OfType<AboutView>().ToList())
                    region.Remove(old);
                region.Add(view);
                region.Activate(view);
            }
            catch (Exception exc)
            {
                // Any failure while resolving, removing or adding the view is logged and otherwise
                // dropped.
                LogService.WriteErrorLog(exc);
            }
        }

        #endregion
        #region Update command
        
        private bool UpdateCommandCanExecute(object o)
        {
            return !AppView.Instance.IsBusy;
        }

        private void UpdateCommandExecute(object o)
        {
            try
            {
                // A new UpdateTask is made on each invocation and is not kept once Execute
                // returns.
                var task = new UpdateTask();
                task.Execute();
            }
            catch (Exception exc)
            {
                LogService.WriteErrorLog(exc);
            }
        }

        #endregion
        #region Settings command

        private bool ViewSettingsCommandCanExecute(object o)
        {
            return !AppView.Instance.IsBusy;
        }

        private void ViewSettingsCommandExecute(object o)
        {
            try
            {
                SettingsView view = ServiceLocator.Current.GetInstance<SettingsView>();
                IRegion region = _regionManager.Regions[RegionNames.MainRegion];
                // Same replace-then-add pattern as About, leaving one SettingsView in the region.
                foreach (SettingsView old in region.Views.OfType<SettingsView>().ToList())
                    region.Remove(old);
                region.Add(view);
                region.Activate(view);
            }
            catch (Exception exc)
            {
                LogService.WriteErrorLog(exc);
            }
        }

        #endregion

        #region Commands

        public ICommand ViewAboutCommand { get; private set; }

        public ICommand UpdateCommand { get; private set; }

        public ICommand ViewSettingsCommand { get; private set; } 

        #endregion
    }
}
