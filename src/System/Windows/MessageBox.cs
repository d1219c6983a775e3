/*
 * Wraps the UWP MessageDialog behind WPF-style MessageBox calls. Each requested button becomes a
 * command whose callback writes the choice into a captured local, which is returned after the
 * dialog ends. One overload maps MessageBoxButton flags to a MessageBoxResult. The other two take
 * labels and return the chosen label, and one of them closes the dialog after a timeout.
 */
using System.Threading.Tasks;

namespace System.Windows // This namespace needed to make it compatible with WPF API.
{
    /// <summary>
    /// MessageBox wrapper for UWP.
    /// </summary>
    public class MessageBox
    {
        public static async Task<MessageBoxResult> ShowAsync(string messageBoxText, string caption, MessageBoxButton button)
        {
            var messageDialog = new global::Windows.UI.Popups.MessageDialog(messageBoxText, caption);

            MessageBoxResult result = MessageBoxResult.None;

            // Each flag is tested on its own, so combined values add buttons in OK, Yes, No,
            // Cancel order. The result stays None if no command runs.
            if (button.HasFlag(MessageBoxButton.OK))
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand("OK", cmd => result = MessageBoxResult.OK));

            if (button.HasFlag(MessageBoxButton.Yes))
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand("Yes", cmd => result = MessageBoxResult.Yes));

            if (button.HasFlag(MessageBoxButton.No))
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand("No", cmd => result = MessageBoxResult.No));

            if (button.HasFlag(MessageBoxButton.Cancel))
            {
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand("Cancel", cmd => result = MessageBoxResult.Cancel));
                // Cancel is the last command added, so its index is Count-1.
                messageDialog.CancelCommandIndex = (uint)(messageDialog.Commands.Count - 1);
            }

            await messageDialog.ShowAsync();

            return result;
        }

        public static async Task<string> ShowAsync(string messageBoxText, string caption, TimeSpan ts, params string[] buttons)
        {
            var messageDialog = new global::Windows.UI.Popups.MessageDialog(messageBoxText, caption);

            string result = null;
            foreach (string button in buttons)
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand(button, cmd => result = button));

            var task = messageDialog.ShowAsync();

            // Runs ceil(ts.TotalSeconds) passes and sleeps a second only while the dialog is still
            // open. For example, 2.5 s gives three passes, so it waits at most about 3 s.
            for (int i = 0; i < ts.TotalSeconds; i++)
            {
                if (task.Status == global::Windows.Foundation.AsyncStatus.Started)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // Closes a dialog still open after the wait, and result stays null if nothing was
            // chosen.
            task.Cancel();

            return result;
        }

        public static async Task<string> ShowAsync(string messageBoxText, string caption, params string[] buttons)
        {
            var messageDialog = new global::Windows.UI.Popups.MessageDialog(messageBoxText, caption);

            string result = null;
            foreach (string button in buttons)
                messageDialog.Commands.Add(new global::Windows.UI.Popups.UICommand(button, cmd => result = button));

            var task = messageDialog.ShowAsync();

            await task;

            return result;
        }
    }
}
