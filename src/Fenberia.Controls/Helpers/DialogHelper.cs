/*
 * Resolves each dialog from the service locator under a fresh GUID key and fills it. It shows the
 * dialog without blocking and returns a task that completes when the window closes, so callers can
 * await a dialog while the UI thread keeps running.
 */
namespace Fenberia.Controls.Helpers
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using CommonServiceLocator;
    using Fenberia.Data;
    using Fenberia.Data.Enums;

    /// <summary>
    /// Opens the dialogs that the App registered; each task completes when its window closes.
    /// </summary>
    public static class DialogHelper
    {
        public static Task OpenAlertDialogAsync(string message)
        {
            var alert = ServiceLocator.Current.GetInstance<AlertWindow>(Guid.NewGuid().ToString());
            alert.Message = message;
            return ShowAsync(alert);
        }

        public static Task ShowUpdaterErrorAsync(NCUpdaterError error, string message, CommonData parameter = null)
        {
            var errorControl = ServiceLocator.Current.GetInstance<ErrorControl>(Guid.NewGuid().ToString());
            errorControl.Show(parameter);
            // The error control is hosted in a separately resolved PopupNonTopmost, whose
            // constructor sizes the window to this content and centres it.
            var popup = ServiceLocator.Current.GetInstance<PopupNonTopmost>(Guid.NewGuid().ToString());
            popup.Content = errorControl;
            return ShowAsync(popup);
        }

        private static Task ShowAsync(Window window)
        {
            // Show returns at once, so this task, not the call, marks when the user has closed the
            // window; TrySetResult tolerates a repeated Closed.
            var closed = new TaskCompletionSource<bool>();
            window.Closed += (sender, e) => closed.TrySetResult(true);
            window.Show();
            return closed.Task;
        }
    }
}
