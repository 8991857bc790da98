/*
 * View model for the boot loader step, exposing two Prism commands whose can-execute checks gate
 * their actions. GetCurrentBios deletes any earlier Bios.bin under Resources\DownloadedBios in the
 * current working directory. It then has a trouble code helper, built on the container's
 * DiagnosticService, download the file to that path. It is enabled only when the ECU service can
 * query and its cached info reports a detected ECU, and UpdateBios only when Upload is ready with
 * a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Unity;
using Microsoft.Practices.Prism.Commands;

using Aura.Core.IO;
using Aura.Core.MVVM;
using Aura.Diagnostic.DataProviders.Providers;

namespace Aura.Installation.ViewModels
{
    public partial class BootLoaderViewModel : BaseViewModel
    {
        public BootLoaderViewModel(IUnityContainer container, IEnumerable<IProvider> dataProviders) : base(container, dataProviders)
        {
            this.UpdateBiosCommand = new DelegateCommand(UpdateBios, EnableUpdate);
            this.GetCurrentBiosCommand = new DelegateCommand(GetCurrentBios, EnableGetCurrentBios);
        }

        private void GetCurrentBios()
        {
            // The path is built from the process's current directory, not the executable's folder.
            var currentBiosFile = Directory.GetCurrentDirectory() + @"\Resources\DownloadedBios\Bios.bin";
            if (File.Exists(currentBiosFile))
            {
                try
                {
                    File.Delete(currentBiosFile);
                }
                catch (Exception ex)
                {
                    // A failed delete is only traced; the download still targets the same path.
                    Trace.WriteLine(ex.Message);
                }
            }

            var diagnosticService = Container.Resolve<Aura.Diagnostic.Services.DiagnosticService>();
            var diagnosticTroubleCode = new Micro4DiagnosticTroubleCode(diagnosticService);
            diagnosticTroubleCode.DownloadBinFile(currentBiosFile);
        }

        private bool EnableGetCurrentBios()
        {
            var ecuControlService = Container.Resolve<Aura.Core.Common.Interfaces.IEcuControlService>();
            if (!ecuControlService.CanQuery)
            {
                return false;
            }


            // CachedInfo is checked for null before EcuDetected is read from it.
            if (ecuControlService.CachedInfo == null)
            {
                return false;
            }

            if (!ecuControlService.CachedInfo.EcuDetected)
            {
                return false;
            }

            return true;
        }


        bool EnableUpdate()
        {
            if (Upload == null)
            {
                return false;
            }

            if (Upload.Status != UploadStatus.ReadyToUpload)
            {
                return false;
            }

            if (Upload.File == null)
            {
                return false;
            }

            return true;
        }

        private void UpdateBios()
        {
        }

    }
}
