// Stand-in for the Windows Runtime: message dialogs, printed with their commands and answered by an
// input line that names a command.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        string Label { get; }
        UICommandInvokedHandler Invoked { get; }
    }

    public sealed class UICommand : IUICommand
    {
        public UICommand(string label, UICommandInvokedHandler action)
        {
            Label = label;
            Invoked = action;
        }

        public string Label { get; private set; }
        public UICommandInvokedHandler Invoked { get; private set; }
    }

    public sealed class MessageDialog
    {
        /// <summary>
        /// The dialogs on screen, newest last.
        /// </summary>
        internal static readonly List<MessageDialog> Open = new List<MessageDialog>();

        private AsyncOperation<IUICommand> _operation;

        public MessageDialog(string content) : this(content, "") { }

        public MessageDialog(string content, string title)
        {
            Content = content;
            Title = title;
            Commands = new List<IUICommand>();
        }

        public string Content { get; private set; }
        public string Title { get; private set; }
        public IList<IUICommand> Commands { get; private set; }
        /// <summary>
        /// DefaultCommandIndex and CancelCommandIndex are only stored here; the Windows Runtime
        /// dialog uses them for Enter and Escape.
        /// </summary>
        public uint DefaultCommandIndex { get; set; }
        public uint CancelCommandIndex { get; set; }

        /// <summary>
        /// With no commands added, this stub supplies no Close button as the Windows Runtime dialog
        /// does, so only Cancel ends such a dialog.
        /// </summary>
        public IAsyncOperation<IUICommand> ShowAsync()
        {
            _operation = new AsyncOperation<IUICommand>();
            _operation.Canceled = () =>
            {
                lock (Open) Open.Remove(this);
                Console.WriteLine("[dialog] closed: " + Title);
            };
            lock (Open) Open.Add(this);
            Console.WriteLine("[dialog] " + Title + ": " + Content + " " + string.Concat(Commands.Select(c => "[" + c.Label + "]")));
            return _operation;
        }

        /// <summary>
        /// Invokes the command with this label on the newest open dialog that has one; false when
        /// none has.
        /// </summary>
        internal static bool Answer(string label)
        {
            MessageDialog dialog;
            lock (Open)
            {
                dialog = Open.LastOrDefault(d => d.Commands.Any(c => c.Label == label));
                if (dialog == null)
                    return false;
                Open.Remove(dialog);
            }
            var command = dialog.Commands.First(c => c.Label == label);
            if (command.Invoked != null)
                command.Invoked(command);
            dialog._operation.Source.TrySetResult(command);
            return true;
        }
    }
}
