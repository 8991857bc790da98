using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Installation.Models;
using Aura.Installation.Models.Correction;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// Map calibration: the 16 x 16 fuel map of the unit (command 0x1B, page n = row n, cells in Id
    /// order), its column headers (RPM, 0x19) and row headers (injection time, 0x1A). Edits go
    /// through the cells and headers (Models/Correction/FuelMap*), which report them here; the
    /// dirty rows and headers are written. The live operating point (rpm, petrol time) is raised
    /// through DrawPoint on every diagnostic tick.
    /// </summary>
    public class MapCalibrationViewModel : StepViewModel
    {
        private bool _isEnabledChangeValuesButton;

        public MapCalibrationViewModel()
        {
            ColumnHeaderModel = EcuParameterService.GetCommandParameters(EcuCommand.MapTableRpmHeaders).ToList();
            RowHeaderModel = EcuParameterService.GetCommandParameters(EcuCommand.MapTableTimeHeaders).ToList();
            CellModel = EcuParameterService.GetCommandParameters(EcuCommand.MapTable).OrderBy(x => x.Id).ToList();

            ColumnHeaders = ColumnHeaderModel.Select(x => new FuelMapColumnHeader(x) { Parent = this }).ToList();
            RowHeaders = RowHeaderModel.Select(x => new FuelMapRowHeader(x) { Parent = this }).ToList();
            MapRows = new ThreadSafeObservableCollection<FuelMapRow>();
            for (var i = 0; i * 16 < CellModel.Count; i++)
            {
                MapRows.Add(new FuelMapRow(CellModel.Skip(i * 16).Take(16).ToArray()) { Parent = this });
            }

            AddRange(ColumnHeaderModel);
            AddRange(RowHeaderModel);
            AddRange(CellModel);

            SetDiagnosticFilter("injectorcontrol", "allparameters", "rpm", "fuelavg", "gasavg", "injectortiming",
                "presscol", "diffpress", "tempgas", "tempvap", "pressvap", "volt", "correction", "lambda");

            ResetMapValuesCommand = new DelegateCommand(ResetMapValuesCommandExecute, x => !IsBusy);
            RecalculateColumnHeadersCommand = new DelegateCommand(RecalculateColumnHeadersCommandExecute, x => !IsBusy && x is int);
            RecalculateRowHeadersCommand = new DelegateCommand(RecalculateRowHeadersCommandExecute,
                x => !IsBusy && x is decimal && (decimal)x >= 10 && (decimal)x <= 25);
        }

        public event DrawPointHandler DrawPoint;

        public List<IEcuParameter> ColumnHeaderModel { get; }

        public List<IEcuParameter> RowHeaderModel { get; }

        public List<IEcuParameter> CellModel { get; }

        public IList<FuelMapColumnHeader> ColumnHeaders { get; }

        public IList<FuelMapRowHeader> RowHeaders { get; }

        /// <summary>
        /// The rows of MapGrid.
        /// </summary>
        public ThreadSafeObservableCollection<FuelMapRow> MapRows { get; }

        /// <summary>
        /// Set while the headers are recalculated from the last one: the values go in as given.
        /// </summary>
        public bool IsRecalculating { get; private set; }

        public bool IsEnabledChangeValuesButton
        {
            get { return _isEnabledChangeValuesButton; }
            set
            {
                _isEnabledChangeValuesButton = value;
                OnPropertyChanged(() => IsEnabledChangeValuesButton);
            }
        }

        public ICommand ResetMapValuesCommand { get; }

        /// <summary>
        /// Spreads the column headers evenly from the first to the new last one (parameter: the
        /// last header as entered, hundreds of RPM when 100 or less).
        /// </summary>
        public ICommand RecalculateColumnHeadersCommand { get; }

        /// <summary>
        /// Spreads the row headers evenly from the first (1 ms) to the new last one (10 to 25 ms).
        /// </summary>
        public ICommand RecalculateRowHeadersCommand { get; }

        internal void OnMapRowChanged(string title, string value = null, string oldvalue = null, string group = null)
        {
            OnParameterChanged(title, value, oldvalue, group, true, true);
        }

        /// <summary>
        /// A header changed: the cells are shown again against the new axis.
        /// </summary>
        public void ResetTableValues()
        {
            foreach (var row in MapRows)
            {
                row.Invalidate();
            }
        }

        protected override void OnInitialize()
        {
            GetParameters((byte)EcuCommand.MapTableRpmHeaders, ColumnHeaderModel);
            GetParameters((byte)EcuCommand.MapTableTimeHeaders, RowHeaderModel);
            for (var i = 0; i < MapRows.Count; i++)
            {
                GetParameters((byte)EcuCommand.MapTable, MapRows[i].Model, (byte)(i + 1));
            }

            Refresh();
            BeginEdit();
        }

        public override void ParametersWrite()
        {
            if (ColumnHeaders.Any(x => x.IsDirty))
            {
                EcuControlService.SetParameters((byte)EcuCommand.MapTableRpmHeaders, ColumnHeaderModel);
            }

            if (RowHeaders.Any(x => x.IsDirty))
            {
                EcuControlService.SetParameters((byte)EcuCommand.MapTableTimeHeaders, RowHeaderModel);
            }

            // One page per row with a changed cell, addressed by its row number 1..16.
            for (var i = 0; i < MapRows.Count; i++)
            {
                if (MapRows[i].Cells.Any(x => x.IsDirty))
                {
                    EcuControlService.SetParameters((byte)EcuCommand.MapTable, MapRows[i].Model, (byte)(i + 1));
                }
            }

            DriverProfileService.UpdateProfileParameters(Model);
        }

        protected override void ParametersWritten()
        {
            Refresh();
        }

        protected override void ParametersCancelled()
        {
            Refresh();
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            OnInitialize();
        }

        protected override void OnDiagnosticElapsed()
        {
            try
            {
                var rpm = DiagnosticViewModels.Find("rpm");
                var timing = DiagnosticViewModels.Find("fuelavg");
                if (rpm != null && timing != null)
                {
                    DrawPoint?.Invoke(rpm.Value, Math.Round(timing.Value, 2));
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The values as they are now become the baseline of the dirty marks.
        /// </summary>
        private void Refresh()
        {
            foreach (var header in ColumnHeaders)
            {
                header.OldValue = header.Value;
                header.IsDirty = false;
                header.Tooltip = null;
                header.Invalidate();
            }

            foreach (var header in RowHeaders)
            {
                header.OldValue = header.Value;
                header.IsDirty = false;
                header.Tooltip = null;
                header.Invalidate();
            }

            foreach (var row in MapRows)
            {
                row.Reset();
            }
        }

        /// <summary>
        /// Zeroes every cell; the changes are written (or kept in the profile offline) at once.
        /// </summary>
        private void ResetMapValuesCommandExecute(object obj)
        {
            CanSaveParamtersImidiatly = false;
            try
            {
                foreach (var row in MapRows)
                {
                    row.Clean();
                }
            }
            finally
            {
                CanSaveParamtersImidiatly = true;
            }

            if (!EcuControlService.CanQuery)
            {
                SetProfileParameters();
            }
            else if (AutoSave)
            {
                WriteParametersCommand.Execute(null);
            }
        }

        private void RecalculateColumnHeadersCommandExecute(object obj)
        {
            var last = (int)obj;
            if (last <= 100)
            {
                last *= 100;
            }

            last = Math.Max(600, Math.Min(9000, last));
            var first = ColumnHeaders[0].Value;
            IsRecalculating = true;
            CanSaveParamtersImidiatly = false;
            try
            {
                for (var i = 1; i < ColumnHeaders.Count; i++)
                {
                    ColumnHeaders[i].Value = (int)Math.Round((first + (last - first) * i / (double)(ColumnHeaders.Count - 1)) / 100) * 100;
                }
            }
            finally
            {
                IsRecalculating = false;
                CanSaveParamtersImidiatly = true;
            }

            // Written once, not per header (offline each header went into the profile already).
            if (EcuControlService.CanQuery && AutoSave)
            {
                WriteParametersCommand.Execute(null);
            }
        }

        private void RecalculateRowHeadersCommandExecute(object obj)
        {
            var last = Math.Round((decimal)obj, 1);
            var first = RowHeaders[0].Value;
            IsRecalculating = true;
            CanSaveParamtersImidiatly = false;
            try
            {
                for (var i = 1; i < RowHeaders.Count; i++)
                {
                    RowHeaders[i].Value = Math.Round(first + (last - first) * i / (RowHeaders.Count - 1), 1);
                }
            }
            finally
            {
                IsRecalculating = false;
                CanSaveParamtersImidiatly = true;
            }

            // Written once, not per header (offline each header went into the profile already).
            if (EcuControlService.CanQuery && AutoSave)
            {
                WriteParametersCommand.Execute(null);
            }
        }
    }
}
