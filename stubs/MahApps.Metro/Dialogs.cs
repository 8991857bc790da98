// Stand-in for MahApps.Metro's dialog types: the results, styles and the progress controller
// that the program's notification service hands out.
namespace MahApps.Metro.Controls.Dialogs
{
    using System;
    using System.Threading.Tasks;

    public enum MessageDialogResult
    {
        Negative = 0,
        Affirmative = 1
    }

    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1
    }

    /// <summary>
    /// Holds the title and message of an open progress dialog and tells its view when they change.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly Action<ProgressDialogController> _changed;

        public ProgressDialogController(string title, string message, Action<ProgressDialogController> changed)
        {
            Title = title;
            Message = message;
            _changed = changed;
            IsOpen = true;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool IsOpen { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
            _changed?.Invoke(this);
        }

        public void SetMessage(string message)
        {
            Message = message;
            _changed?.Invoke(this);
        }

        public Task CloseAsync()
        {
            IsOpen = false;
            _changed?.Invoke(this);
            return Task.FromResult(0);
        }
    }
}
