using Aura.Core.Models;
using Aura.Core.MVVM;

namespace Aura.Diagnostic.ViewModels
{
	/// <summary>
	/// The pult (the driver's switch panel) state, renewed from the working-mode reply on every
	/// diagnostic tick (from the timer thread; the mode is null before the first successful poll
	/// and after a failed one). No screen shows it, so nothing of the reply is kept.
	/// </summary>
	public class PultWidgetInfo : BaseViewModel
	{
		public PultWidgetInfo(WorkingModeInfo mode)
		{
		}

		public void Update(WorkingModeInfo mode)
		{
		}
	}
}
