/*
 * Modal dialog that asks for an integer cell value and a change mode of Absolute, Linear or
 * Percentage. ShowInput opens it and returns the DialogResult. The accept button, the cancel
 * button, Escape and the window's own close each leave DialogResult set to true or false. F1 to F3
 * pick the mode while the dialog is open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Aura.Installation.Views
{
	public partial class MapCellEditView : MetroWindow
	{
		/// <summary>
		/// Mode chosen with F1 to F3; it starts as Linear.
		/// </summary>
		public static DependencyProperty MaptableChangeTypeProperty = DependencyProperty.Register("MaptableChangeType", typeof(MaptableChange), typeof(MapCellEditView), new PropertyMetadata(MaptableChange.Linear));
		public MaptableChange MaptableChangeType
		{
			get { return (MaptableChange) GetValue(MaptableChangeTypeProperty); }
			set { SetValue(MaptableChangeTypeProperty, value); }
		}

		/// <summary>
		/// No default is given, so the value starts at 0.
		/// </summary>
		public static DependencyProperty CellValueProperty = DependencyProperty.Register("CellValue", typeof(int), typeof(MapCellEditView));

		public int CellValue
		{
			get { return (int)GetValue(CellValueProperty); }
			set { SetValue(CellValueProperty, value); }
		}

		public MapCellEditView()
		{
			InitializeComponent();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Closing without either button leaves DialogResult null, so it is set to false and
			// the caller sees a cancel.
			if (DialogResult == null)
			{
				DialogResult = false;
			}
		}

		public static bool ShowInput(out int newValue, out MaptableChange changeType)
		{
			var inputForm = new MapCellEditView();
			// Only an explicit true counts as accepted. The out values are read on cancel too, so
			// they hold whatever was last entered.
			var result = inputForm.ShowDialog() == true;
			newValue = inputForm.CellValue;
			changeType = inputForm.MaptableChangeType;
			return result;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Escape cancels, and F1, F2 and F3 select Absolute, Linear and Percentage. Each
			// handled key is kept from reaching the focused text box.
			if (e.Key == Key.Escape)
			{
				DialogResult = false;
				Close();
				e.Handled = true;
			}
			if (e.Key == Key.F1)
			{
				MaptableChangeType = MaptableChange.Absolute;
				e.Handled = true;
			}
			if (e.Key == Key.F2)
			{
				MaptableChangeType = MaptableChange.Linear;
				e.Handled = true;
			}
			if (e.Key == Key.F3)
			{
				MaptableChangeType = MaptableChange.Percentage;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Selecting all text on focus lets typing replace the old value.
		/// </summary>
		private void ValueTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			((TextBox)sender).SelectAll();
		}

		private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
		{
			ValueTextBox.SelectAll();
		}
	}
}
