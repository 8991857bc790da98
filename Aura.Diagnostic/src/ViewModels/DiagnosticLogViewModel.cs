/*
 * Wraps a DiagnosticLog for display. A null model is refused, and ToString joins the log's title
 * and timestamp into one label.
 */
using System;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Properties;

namespace Aura.Diagnostic.ViewModels
{
	public class DiagnosticLogViewModel : AuraViewModel
	{
		public DiagnosticLog Model { get; }
		public DiagnosticLogViewModel([NotNull] DiagnosticLog model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));
			Model = model;
		}
		public string Title => Model.Title;
		public DateTime Timestamp => Model.Timestamp;
		public override string ToString()
		{
			// HH is the 24-hour clock, so a log at 3 pm shows 15 for the hour, with seconds after
			// it.
			return $"{Title} ({Timestamp:yyyy-MM-dd HH:mm:ss})";
		}
	}
}
