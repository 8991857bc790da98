namespace Aura.Core.Services
{
    using System.Threading.Tasks;
    using MahApps.Metro.Controls.Dialogs;

    /// <summary>
    /// Message, question and progress dialogs of the main window. Callers pass the message first,
    /// then the title.
    /// </summary>
    public interface INotificationService
    {
        Task ShowMessage(string message, string title = null);

        Task<MessageDialogResult> ShowAskMessage(string message, string title, MessageDialogStyle style = MessageDialogStyle.AffirmativeAndNegative);

        Task<ProgressDialogController> ShowProgress(string message, string title);

        void CloseProgress(ProgressDialogController controller);
    }
}
