namespace Aura.Installation.ViewModels
{
    using System.Windows.Input;
    using Aura.Core.MVVM;
    using Aura.Installation.ViewModels.Steps;
    using Microsoft.Practices.Prism.Regions;
    using Resources;

    /// <summary>
    /// InstallationViewModel
    /// </summary>
    public class InstallationViewModel : AuraViewModel
    {
        #region Vars

        /// <summary>
        /// Region Manager.
        /// </summary>
        private readonly IRegionManager _regionManager;

        #endregion Vars

        #region Properties

        /// <summary>
        /// Gets or sets the property Adaptation.
        /// </summary>
        public AdaptationViewModel AdaptationVM { get; set; }        
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationViewModel"/> class.
        /// </summary>
        /// <param name="regionManager">Region manager</param>
        public InstallationViewModel(IRegionManager regionManager)
        {
            this._regionManager = regionManager;

            this.InitializeCommand = new DelegateCommand(this.InitializeCommandExecute, this.InitializeCommandCanExecute);
            // The adaptation step gets its own view model, created once here and kept for the
            // lifetime of this view model.
            this.AdaptationVM = new AdaptationViewModel();
            
        }
        #endregion Constructor

        #region Commands

        /// <summary>
        /// Can execute <see cref="InitializeCommand"/>.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        /// <returns>Indication if the command can execute</returns>
        private bool InitializeCommandCanExecute(object obj)
        {
            // The command stays disabled while the view model reports it is busy; the UI only
            // re-queries this when the command's CanExecute state is re-evaluated.
            return !this.IsBusy;
        }

        /// <summary>
        /// Executes <see cref="InitializeCommand"/>.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void InitializeCommandExecute(object obj)
        {            
        }

        /// <summary>
        /// Gets the InitializeCommand.
        /// </summary>
        public ICommand InitializeCommand { get; private set; }
        #endregion Commands        
    }
}
