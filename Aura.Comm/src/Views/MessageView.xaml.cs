using System.Windows;
using System.Windows.Input;
using Aura.Comm.ViewModels;

namespace Aura.Comm.Views
{
    /// <summary>
    /// A message over the width of its owner: connection progress (no buttons) or a question whose
    /// answer is the DialogResult. Esc closes it.
    /// </summary>
    public partial class MessageView : Window
    {
        public MessageView(double width, string title, MessageViewModel viewModel)
        {
            InitializeComponent();
            Width = width;
            TitleText.Text = title;
            Buttons.Visibility = Visibility.Collapsed;
            DataContext = viewModel;
        }

        public MessageView(double width, string title, string message, Visibility buttonsVisibility)
        {
            InitializeComponent();
            Width = width;
            TitleText.Text = title;
            Header.Content = message;
            Buttons.Visibility = buttonsVisibility;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void MessageView_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
