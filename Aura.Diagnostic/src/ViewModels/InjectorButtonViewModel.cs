/*
 * Backs one injector button linked to a gas injector. Refresh marks it active when the parent's
 * value is above zero or when WorkingModeInfo.IsEnabledValveStatic returns true for Index - 1, so
 * button 1 queries 0.
 */
using System;
using System.Windows;
using Aura.Comm.ViewModels;
using Aura.Core.Models;
using Aura.Core.MVVM;

namespace Aura.Diagnostic.ViewModels
{
	public class InjectorButtonViewModel : AuraViewModel
	{
		private bool _isActive;
		private DateTime _lastChanged;
		private Visibility _visibility;

		public InjectorButtonViewModel(int index, string title)
		{
			if (title == null)
				throw new ArgumentNullException(nameof(title));
			Index = index;
			Title = title;
		}

		public GasInjectorViewModel Parent { get; set; }
		public int Index { get; }
		public string Title { get; }

		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				if (_isActive == value) return;
				// A change within one second of the last accepted change is dropped, not delayed.
				// For example, true at 0 s and false at 0.5 s leaves it true. The first change
				// always passes because _lastChanged starts at its minimum.
				if (DateTime.Now - _lastChanged < TimeSpan.FromSeconds(1)) return;
				_isActive = value;
				OnPropertyChanged(() => IsActive);
				_lastChanged = DateTime.Now;
			}
		}

		public void Refresh()
		{
			if (Parent != null)
			{
				IsActive = Parent.Value > 0 || WorkingModeInfo.IsEnabledValveStatic(Index - 1);
			}
		}

		public Visibility Visibility
		{
			get { return _visibility; }
			set
			{
				_visibility = value;
				OnPropertyChanged(() => Visibility);
			}
		}
	}
}
