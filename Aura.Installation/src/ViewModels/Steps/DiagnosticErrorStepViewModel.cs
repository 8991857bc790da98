using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.Views;
using MahApps.Metro.Controls.Dialogs;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// Diagnostic errors step. Errors holds one row per error the unit knows (the rows of command
    /// 0xF3, in Index order) with its status (0xF3), counter (0xF4) and action (0xF5) attached; a
    /// selected row shows its freeze frame (0xF7). Only the actions are written back, from the
    /// error settings window.
    /// </summary>
    public class DiagnosticErrorStepViewModel : StepViewModel
    {
        /// <summary>
        /// The three blocks share their keys. The actions come first in Model, so the step's key
        /// lookups (CancelEdit restoring the snapshot) find the action of a key.
        /// </summary>
        private static readonly EcuCommand[] ErrorCommands =
        {
            EcuCommand.DiagnosticCodeAction, EcuCommand.DiagnosticCodeStatus, EcuCommand.DiagnosticCodeCount
        };

        private DiagnosticErrorParamter _selectedErrorRow;
        private IList<IEcuParameter> _freezeFrame;
        private bool _isFreezeFrameVisible;

        /// <summary>
        /// The actions as last read or written. The settings window edits ActionModel.Value in
        /// place, so a difference from these values is a pending change to write.
        /// </summary>
        private Dictionary<string, long> _readActions = new Dictionary<string, long>();

        public DiagnosticErrorStepViewModel()
        {
            Errors = new MtObservableCollection<DiagnosticErrorParamter>();
            _freezeFrame = EcuParameterService.GetCommandParameters(EcuCommand.FreezeFrame).ToList();
            Model = ErrorCommands.SelectMany(x => EcuParameterService.GetCommandParameters(x)).ToList();

            ShowFreezeFrameCommand = new AsyncCommand(ShowFreezeFrameCommandExecute, ShowFreezeFrameCommandCanExecute);
            ClearErrorsCommand = new AsyncCommand(ClearErrorsCommandExecute, ClearErrorsCommandCanExecute);
            ShowErrorSettingsCommand = new AsyncCommand(ShowErrorSettingsCommandExecute, x => true);
        }

        public MtObservableCollection<DiagnosticErrorParamter> Errors { get; }

        /// <summary>
        /// The freeze-frame values of the error last shown; a new list after each read.
        /// </summary>
        public IList<IEcuParameter> FreezeFrame
        {
            get { return _freezeFrame; }
            private set
            {
                _freezeFrame = value;
                OnPropertyChanged(() => FreezeFrame);
            }
        }

        /// <summary>
        /// True once the unit has sent a freeze frame for the selected error.
        /// </summary>
        public bool IsFreezeFrameVisible
        {
            get { return _isFreezeFrameVisible; }
            set
            {
                _isFreezeFrameVisible = value;
                OnPropertyChanged(() => IsFreezeFrameVisible);
            }
        }

        public DiagnosticErrorParamter SelectedErrorRow
        {
            get { return _selectedErrorRow; }
            set
            {
                _selectedErrorRow = value;
                if (value == null)
                {
                    IsFreezeFrameVisible = false;
                }

                OnPropertyChanged(() => SelectedErrorRow);
            }
        }

        public int Function_Version
        {
            get { return EcuControlService.GetFunctionVersion(); }
        }

        public ICommand ShowFreezeFrameCommand { get; private set; }

        public ICommand ClearErrorsCommand { get; private set; }

        /// <summary>
        /// Opens the error settings window (actions, reset of the actions) over this step.
        /// </summary>
        public ICommand ShowErrorSettingsCommand { get; private set; }

        /// <summary>
        /// Rebuilds Errors, one row per error of the status block, and reads the status, counter
        /// and action blocks: from the unit through the control service, which also attaches
        /// them to the rows and adds rows for errors the unit has beyond the known ones; offline
        /// from the driver profile, attached here.
        /// </summary>
        public void InitErrorModel()
        {
            var online = EcuControlService.CanQuery;
            if (!online)
            {
                foreach (var command in ErrorCommands)
                {
                    // One list per command: the profile is searched for the command of the first
                    // parameter passed only.
                    DriverProfileService.LoadProfileParameters(Model.Where(x => x.Command == (byte)command).ToList());
                }
            }

            // The rows are filled before the grid gets them: their models raise no change.
            var rows = new MtObservableCollection<DiagnosticErrorParamter>();
            foreach (var parameter in Model.Where(x => x.Command == (byte)EcuCommand.DiagnosticCodeStatus).OrderBy(x => x.Index))
            {
                DiagnosticError error;
                if (!Enum.TryParse(parameter.Key, out error))
                {
                    error = DiagnosticError.UnknownError;
                }

                var row = new DiagnosticErrorParamter(parameter.Command, parameter.Key, (int)error, error, parameter.Index);
                if (!online)
                {
                    row.ErrorStatusModel = parameter;
                    row.CounterStatusModel = Model.FirstOrDefault(x => x.Command == (byte)EcuCommand.DiagnosticCodeCount && x.Key == parameter.Key);
                    row.ActionModel = Model.FirstOrDefault(x => x.Command == (byte)EcuCommand.DiagnosticCodeAction && x.Key == parameter.Key);
                }

                rows.Add(row);
            }

            if (online)
            {
                foreach (var command in ErrorCommands)
                {
                    EcuControlService.GetDiagnosticCodes((byte)command, Model, rows);
                }
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                Errors.Clear();
                foreach (var row in rows)
                {
                    Errors.Add(row);
                }
            });

            TakeActions();
            SelectedErrorRow = null;
        }

        protected override void OnInitialize()
        {
            InitErrorModel();
            BeginEdit();
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            OnInitialize();
        }

        protected override void OnDiagnosticElapsed()
        {
        }

        /// <summary>
        /// Also writable when an action was edited in the settings window.
        /// </summary>
        protected override bool WriteParametersCommandCanExecute(object arg)
        {
            return base.WriteParametersCommandCanExecute(arg)
                || (!IsBusy && EcuControlService.CanQuery && Actions.Any(x => !_readActions.ContainsKey(x.Key) || _readActions[x.Key] != x.Value));
        }

        /// <summary>
        /// Statuses and counters are the unit's own: only the action block is sent.
        /// </summary>
        public override void ParametersWrite()
        {
            EcuControlService.SetParameters((byte)EcuCommand.DiagnosticCodeAction, Actions.ToList());
        }

        /// <summary>
        /// The actions are read again, so the list shows what the unit keeps.
        /// </summary>
        protected override void ParametersWritten()
        {
            InitErrorModel();
        }

        protected override void ParametersCancelled()
        {
            TakeActions();
        }

        private IEnumerable<IEcuParameter> Actions
        {
            get { return Model.Where(x => x.Command == (byte)EcuCommand.DiagnosticCodeAction); }
        }

        private void TakeActions()
        {
            _readActions = Actions.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First().Value);
        }

        private bool ClearErrorsCommandCanExecute(object arg)
        {
            return !IsBusy && EcuControlService.CanQuery;
        }

        /// <summary>
        /// After a confirmation, clears the unit's errors (0xF3 [01]; counters and actions stay)
        /// and reads the list again.
        /// </summary>
        private async void ClearErrorsCommandExecute(object obj)
        {
            if (await NotificationService.ShowAskMessage(Strings.ClearElementErrorsQuestion, Strings.DiagnosticErrorStep) != MessageDialogResult.Affirmative)
            {
                return;
            }

            try
            {
                IsBusy = true;
                EcuControlService.ClearErrorStatus(Model, Errors);
                InitErrorModel();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The window works on this step: its grid shows Errors, its write button writes the actions
        /// through WriteParametersCommand.
        /// </summary>
        private void ShowErrorSettingsCommandExecute(object obj)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    AppView.ShowOverlay();
                    var window = new DiagnosticErrorSettingsView { DataContext = this, Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
                finally
                {
                    AppView.HideOverlay();
                }
            });
        }

        private bool ShowFreezeFrameCommandCanExecute(object arg)
        {
            return !IsBusy && EcuControlService.CanQuery;
        }

        /// <summary>
        /// Asks the unit for the freeze frame of the error passed (or the selected one), by its
        /// code. A unit without a frame for it leaves the frame hidden.
        /// </summary>
        private void ShowFreezeFrameCommandExecute(object obj)
        {
            var error = obj as DiagnosticErrorParamter ?? SelectedErrorRow;
            if (error == null)
            {
                IsFreezeFrameVisible = false;
                return;
            }

            try
            {
                IsBusy = true;
                var frame = EcuParameterService.GetCommandParameters(EcuCommand.FreezeFrame).ToList();
                var showFreezeFrameGrid = false;
                EcuControlService.GetFrameParameters((byte)EcuCommand.FreezeFrame, frame, ref showFreezeFrameGrid, (byte)error.Code);
                FreezeFrame = frame;
                IsFreezeFrameVisible = showFreezeFrameGrid;
            }
            catch (Exception ex)
            {
                IsFreezeFrameVisible = false;
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
