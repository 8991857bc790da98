using Aura.Core.Common.Interfaces;
using Aura.Core.Services;
using Aura.Diagnostic.ViewModels;

namespace AURA.ViewModels
{
    /// <summary>
    /// The about screen: the program's version and the versions of the connected unit, read by the
    /// diagnostic module's device information.
    /// </summary>
    public class AboutViewModel : DeviceInfoViewModel
    {
        public AboutViewModel(IEcuControlService ecuControlService, ILogService logService)
            : base(ecuControlService, logService)
        {
        }
    }
}
