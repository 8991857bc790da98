using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;

namespace Aura.Diagnostic.ViewModels
{
	/// <summary>
	/// What the pult (the driver's switch panel) shows, taken from the latest working-mode reply:
	/// the mode the unit runs in and the mode that was set. Mode is null before the first
	/// successful poll and after a failed one; the modes are then null too.
	/// </summary>
	public class PultWidgetInfo : BaseViewModel
	{
		public PultWidgetInfo(WorkingModeInfo mode)
		{
			Update(mode);
		}

		public WorkingModeInfo Mode { get; private set; }

		public WorkingMode? CurrentWorkingMode => Mode?.CurrentWorkingMode;

		public WorkingMode? SetWorkingMode => Mode?.SetWorkingMode;

		/// <summary>
		/// Called on every diagnostic tick, from the timer thread.
		/// </summary>
		public void Update(WorkingModeInfo mode)
		{
			Mode = mode;
			OnPropertyChanged(() => Mode);
			OnPropertyChanged(() => CurrentWorkingMode);
			OnPropertyChanged(() => SetWorkingMode);
		}
	}
}
