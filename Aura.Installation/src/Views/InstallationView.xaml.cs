/*
 * Runs an installation wizard in which each tab of TabControl is one step, chosen through Back and
 * Next buttons, F-keys and code that sets SelectedIndex. The constructor stores the view model as
 * the data context and cancels every change of the tab items view's current item. On load it
 * places keyboard focus and runs the view model's initialize command. Each selection change reads
 * the step content's DisableScrollArrows flag to show or hide the scroll arrows. Closing is
 * refused while the selected step's view model is busy, and after closing the step view models
 * release their resources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Core.Controls;
using Aura.Installation.ViewModels;

namespace Aura.Installation.Views
{
	public partial class InstallationView : BaseView
	{
		/// <summary>
		/// Attached flag that a step's content sets to hide the scroll arrows; it defaults to
		/// false, so the arrows show unless a step turns them off.
		/// </summary>
		public static readonly DependencyProperty DisableScrollArrowsProperty =
			DependencyProperty.RegisterAttached("DisableScrollArrows", typeof(bool), typeof(InstallationView), new PropertyMetadata(false));
		
		public static void SetDisableScrollArrows(DependencyObject element, bool value)
		{
			element.SetValue(DisableScrollArrowsProperty, value);
		}
		public static bool GetDisableScrollArrows(DependencyObject element)
		{
			// A null element reads as false, so selection handling can pass content that is not a
			// DependencyObject.
			return (element != null) && (bool)element.GetValue(DisableScrollArrowsProperty);
		}

		private InstallationViewModel _viewModel;

		public InstallationView(InstallationViewModel viewModel)
		{
			InitializeComponent();

			DataContext = _viewModel = viewModel;

			TabControl.Items.CurrentChanging += Items_CurrentChanging;
		}

		protected override void OnClosing(CanExecuteRoutedEventArgs e)
		{
			// Closing is allowed unless the selected step's view model reports IsBusy; content
			// without such a view model never blocks it.
			var viewModel = (((FrameworkElement)TabControl.SelectedContent)?.DataContext as Core.MVVM.BaseViewModel);

			if (viewModel != null)
			{
				e.CanExecute = !viewModel.IsBusy;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			try
			{
				// Each tab gets its own try so one failing step does not stop the rest; only
				// StepViewModel data contexts are released.
				foreach (var tabItem in TabControl.Items.OfType<TabItem>())
				{
					try
					{
						((Core.MVVM.BaseViewModel)((tabItem.Content as FrameworkElement)?.DataContext as StepViewModel))?.ReleaseResources();
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void Items_CurrentChanging(object sender, CurrentChangingEventArgs e)
		{
			e.Cancel = true;
		}

		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			// Moves one index back and stays put when already on the first step.
			var index = TabControl.SelectedIndex - 1;
			if (index < 0)
			{
				return;
			}

			TabControl.SelectedIndex = index;
		}

		private void NextButton_Click(object sender, RoutedEventArgs e)
		{
			// Scans forward for the next visible step, and items that are not TabItems count as
			// selectable. Example: on step 1 with step 2 collapsed and step 3 visible, step 3 is
			// selected; if nothing visible follows, the selection stays.
			for (var index = TabControl.SelectedIndex + 1; index < TabControl.Items.Count; index++)
			{
				var item = TabControl.Items[index] as TabItem;
				if (item == null || item.Visibility == Visibility.Visible)
				{
					TabControl.SelectedIndex = index;
					return;
				}
			}
		}

		private void ScrollButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var item = TabControl.SelectedItem as TabItem;

				if (item?.Content != null)
				{
					// Scrolls the first ScrollViewer found in the step's content down by 50 units.
					var scrollviewer = FindInVisualTreeDown(item.Content as DependencyObject, typeof(ScrollViewer)) as ScrollViewer;
					scrollviewer?.ScrollToVerticalOffset(scrollviewer.VerticalOffset + 50);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Depth-first search in visual-tree order that returns the first element whose runtime
		/// type equals type exactly, so subclasses do not match; null comes back when obj is null
		/// or nothing matches.
		/// </summary>
		public static DependencyObject FindInVisualTreeDown(DependencyObject obj, Type type)
		{
			if (obj != null)
			{
				if (obj.GetType() == type)
				{
					return obj;
				}
				for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
				{
					var child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
					var item = FindInVisualTreeDown(child, type);
					if (item != null)
					{
						return item;
					}
				}
			}
			return null;
		}

		private void BaseView_KeyDown(object sender, KeyEventArgs e)
		{
			// F-keys are consecutive in the Key enum, so F1 maps to step 0 and F3 to step 2; keys
			// before F1 give a negative index and are ignored.
			var index = ((int)e.Key) - ((int)Key.F1);
			if (index >= 0 && index < TabControl.Items.Count)
			{
				var item = TabControl.Items[index] as TabItem;
				if (item != null)
				{
					// Hidden steps cannot be reached by key, and the key is left unhandled.
					if (item.Visibility != Visibility.Visible)
					{
						return;
					}
					
					TabControl.SelectedIndex = index;
					e.Handled = true;
				}
			}
		}

		private void InstallationView_OnLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// A SelectedIndex of 0 or -1 means the first step or none, so focus goes to the
				// first tab; the cast of the item to IInputElement sits inside the try.
				if (TabControl.Items.Count > 0 && TabControl.SelectedIndex <= 0)
				{
					Keyboard.Focus((IInputElement)TabControl.Items[0]);
				}
				else
				{
					Keyboard.Focus(TabControl);
				}
			}
			catch(Exception)
			{ }
			

			if (_viewModel != null)
			{
				// Initialization runs after loading, and only when the command allows it.
				if (_viewModel.InitializeCommand.CanExecute(null))
				{
					_viewModel.InitializeCommand.Execute(null);
				}
			}
		}


		private void TabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from selectors inside the steps, so only the tab
			// control's own changes are handled.
			if (sender != e.OriginalSource)
			{
				return;
			}

			// Step selection changed
			var item = TabControl.SelectedItem as TabItem;

			if (item == null)
			{
				return;
			}

			var disableArrows = GetDisableScrollArrows(item.Content as DependencyObject);
			ScrollBorder.Visibility = disableArrows ? Visibility.Collapsed : Visibility.Visible;
		}

		private void InstallationView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Tab header font follows window width: below 1000 gives 13, 1000 up to 1300 gives 17,
			// and 1300 or more gives 22. For example, a window 1280 wide gives 17.
			if (e.NewSize.Width < 1000)
			{ 
				foreach (TabItem item in this.TabControl.Items)
				{
					item.FontSize = 13;
				}
			}
			else if (1000 <= e.NewSize.Width && e.NewSize.Width < 1300)
			{
				foreach (TabItem item in this.TabControl.Items)
				{
					item.FontSize = 17;
				}
			}
			else
			{
				foreach (TabItem item in this.TabControl.Items)
				{
					item.FontSize = 22;
				}
			}
		}
	}
}
