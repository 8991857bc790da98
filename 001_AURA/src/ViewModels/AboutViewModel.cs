using System.Windows.Input;
using Aura.Core.Extensions;
using Aura.Core.MVVM;

namespace AURA.ViewModels
{
    /// <summary>
    /// The about screen: the program's version.
    /// </summary>
    public class AboutViewModel : AuraViewModel
    {
        public AboutViewModel()
        {
            InitializeCommand = new DelegateCommand(InitializeCommandExecute);
        }

        public ICommand InitializeCommand { get; private set; }

        public string Version { get; private set; }

        private void InitializeCommandExecute(object obj)
        {
            Version = SoftwareInfo.GetSoftwareVersion();
            OnPropertyChanged(() => Version);
        }
    }
}
