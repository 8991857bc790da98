// Stand-in for MahApps.Metro's DialogManager: the window's message dialog is a plain message box,
// its progress dialog a small window that shows the controller's title and message until it is
// closed.
namespace MahApps.Metro.Controls.Dialogs
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative)
        {
            var buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            // This stub shows a modal message box and hands back a finished task, while MahApps
            // shows the dialog inside the window and completes the task only when the user
            // answers.
            var result = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message)
        {
            var text = new TextBlock { Margin = new Thickness(20), TextWrapping = TextWrapping.Wrap };
            var dialog = new Window
            {
                Owner = window,
                Content = text,
                Width = 400,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            var controller = new ProgressDialogController(title, message, c => dialog.Dispatcher.Invoke(() =>
            {
                dialog.Title = c.Title;
                text.Text = c.Message;
                if (!c.IsOpen)
                {
                    dialog.Close();
                }
            }));
            dialog.Title = title;
            text.Text = message;
            dialog.Show();
            return Task.FromResult(controller);
        }
    }
}
