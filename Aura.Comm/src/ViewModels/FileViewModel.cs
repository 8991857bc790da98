/*
 * Wraps a firmware file for display by copying its path and its header's product, version and
 * release date into strings. It also offers a command that opens the file's folder. The command is
 * built in the parameterless constructor, which the model constructor chains to. It acts on the
 * FileViewModel passed as its parameter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Aura.Comm.Models.Firmware;
using Aura.Core.MVVM;

namespace Aura.Comm.ViewModels
{
    public class FileViewModel : AuraViewModel
    {
        public FileViewModel()
        {
            OpenFolderCommand = new DelegateCommand(OpenFolderCommandExecute, OpenFolderCommandCanExecute);
        }
        public FileViewModel(FirmwareFile model)
            : this()
        {
            if (model == null)
                throw new ArgumentNullException("model");

            Model = model;
            FilePath = model.FilePath;
            Title = model.Header.Product.ToString();
            Version = model.Header.FirmwareVersion.ToVersionString();
            // Uses a fixed year-month-day pattern with dashes.
            ReleaseDate = model.Header.ReleaseDate.ToString("yyyy-MM-dd");
        }


        public override string ToString()
        {
            return Title;
        }

        public FirmwareFile Model { get; private set; }

        public string Title { get; set; }

        public string Version { get; set; }

        public string ReleaseDate { get; set; }

        public string FilePath { get; }

        #region Commands

        private bool OpenFolderCommandCanExecute(object obj)
        {
            // The command is disabled while busy and whenever its parameter is not a
            // FileViewModel; the path comes from that parameter, not from this instance.
            return !IsBusy && obj is FileViewModel;
        }


        private void OpenFolderCommandExecute(object obj)
        {
            try
            {
                var model = obj as FileViewModel;
                if (model != null)
                {
                    // Starts the directory path itself so the shell opens the folder; any
                    // exception from the launch is caught and ignored.
                    Process.Start(Path.GetDirectoryName(model.FilePath));
                }

            }
            catch (Exception)
            {
            }
        }


        public ICommand OpenFolderCommand { get; private set; }
        #endregion
    }
}
