/*
 * Serves as both the menu service and the notification service through the main window itself:
 * modules add their entries to MainMenu, and MahApps dialogs are shown over this window. Each
 * dialog call is passed to the window's dispatcher and returns the dialog's task, so callers on
 * any thread can await the answer. Closing is blocked by AppView.CanExit, and the Exit menu item
 * goes through the same Closing check.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Aura.Core.Common;
using Aura.Core.Services;
using AURA.ViewModels;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace AURA.Views
{
    /// <summary>
    /// The main window: the menu the modules fill, the main and status regions, and the dialogs
    /// of the notification service, which may be asked for from any thread.
    /// </summary>
    public partial class ShellView : MetroWindow, IMenuService, INotificationService
    {
        public ShellView(ShellViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public Menu GetMenu()
        {
            return MainMenu;
        }

        public MenuItem GetMenuItem(string headerTitle)
        {
            // Headers are compared with object Equals, so only an item whose Header is that exact
            // string matches; the first match wins, and null comes back when none does.
            return MainMenu.Items.OfType<MenuItem>().FirstOrDefault(x => Equals(x.Header, headerTitle));
        }

        public void Add(MenuItem menuItem, int? index = null)
        {
            // An index equal to Count inserts at the end, and one larger than Count appends
            // instead of being passed to Insert.
            if (index.HasValue && index.Value <= MainMenu.Items.Count)
            {
                MainMenu.Items.Insert(index.Value, menuItem);
            }
            else
            {
                MainMenu.Items.Add(menuItem);
            }
        }

        public Task ShowMessage(string message, string title = null)
        {
            // Dispatcher.Invoke runs the lambda synchronously on the UI thread and hands back the
            // Task it creates, not the dialog's outcome; a null title is shown as an empty one.
            return Dispatcher.Invoke(() => this.ShowMessageAsync(title ?? string.Empty, message));
        }

        public Task<MessageDialogResult> ShowAskMessage(string message, string title, MessageDialogStyle style = MessageDialogStyle.AffirmativeAndNegative)
        {
            return Dispatcher.Invoke(() => this.ShowMessageAsync(title, message, style));
        }

        public Task<ProgressDialogController> ShowProgress(string message, string title)
        {
            return Dispatcher.Invoke(() => this.ShowProgressAsync(title, message));
        }

        public void CloseProgress(ProgressDialogController controller)
        {
            // A null or already closed controller is ignored; CloseAsync is not awaited, so this
            // returns before the dialog has finished closing.
            if (controller != null && controller.IsOpen)
            {
                controller.CloseAsync();
            }
        }

        private void ExitMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The program stays open while the unit's firmware is being written.
        /// </summary>
        private void ShellView_OnClosing(object sender, CancelEventArgs e)
        {
            // Setting Cancel keeps the window open, both for the title bar's close button and for
            // the Close call from the Exit menu item.
            e.Cancel = !AppView.CanExit;
        }
    }
}
