// Stand-in for the Windows Runtime: the window's dispatcher, a queue run by the UI loop, and the
// user's input, read as lines.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority { Normal = 0 }

    public enum CoreProcessEventsOption { ProcessAllIfPresent = 2, ProcessUntilQuit = 3 }

    public sealed class CoreDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private volatile bool _quit;

        /// <summary>
        /// The priority argument is ignored: every callback goes into one first-in, first-out
        /// queue, whereas Windows orders dispatched work by priority.
        /// </summary>
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var operation = new AsyncOperation<object>();
            _queue.Add(() =>
            {
                try
                {
                    agileCallback();
                    operation.Source.TrySetResult(null);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[error] " + e.Message);
                    operation.Source.TrySetException(e);
                }
            });
            return operation;
        }

        /// <summary>
        /// Runs what is queued: all of it and returns, or everything until Quit.
        /// </summary>
        public void ProcessEvents(CoreProcessEventsOption options)
        {
            Action action;
            if (options == CoreProcessEventsOption.ProcessAllIfPresent)
            {
                while (_queue.TryTake(out action))
                    action();
                return;
            }
            while (!_quit)
                _queue.Take()();
        }

        internal void Quit()
        {
            _quit = true;
            _queue.Add(() => { });
        }
    }

    /// <summary>
    /// Resumes awaits of the UI loop on the UI loop.
    /// </summary>
    internal sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly CoreDispatcher _dispatcher;

        internal DispatcherSynchronizationContext(CoreDispatcher dispatcher) { _dispatcher = dispatcher; }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => d(state));
        }
    }

    public sealed class CoreWindow
    {
        private readonly CoreDispatcher _dispatcher = new CoreDispatcher();

        public CoreDispatcher Dispatcher { get { return _dispatcher; } }

        /// <summary>
        /// Gives the current window's CoreWindow on any thread, whereas Windows gives null on a
        /// thread that has no window.
        /// </summary>
        public static CoreWindow GetForCurrentThread()
        {
            return Window.Current.CoreWindow;
        }

        /// <summary>
        /// One line of the user's input: a command of an open dialog, "tap NAME X Y",
        /// "move NAME X Y", "screen", "close" or "exit".
        /// </summary>
        internal void Input(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || MessageDialog.Answer(line))
                return;
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "tap":
                case "move":
                    var root = Window.Current.Content as FrameworkElement;
                    var target = root == null || words.Length < 4 ? null : root.FindName(words[1]) as FrameworkElement;
                    if (target == null)
                    {
                        Console.WriteLine("[input] no element: " + line);
                        return;
                    }
                    for (FrameworkElement element = target; element != null; element = element.ParentElement)
                        if (element.Visibility == Visibility.Collapsed)
                        {
                            Console.WriteLine("[input] collapsed: " + line);
                            return;
                        }
                    var box = target.Box;
                    var point = new Point(box.X + double.Parse(words[2], CultureInfo.InvariantCulture), box.Y + double.Parse(words[3], CultureInfo.InvariantCulture));
                    if (words[0] == "tap")
                        target.RaiseTapped(new TappedRoutedEventArgs(point));
                    else
                        target.RaisePointerMoved(new PointerRoutedEventArgs(point));
                    break;
                case "screen":
                    Print(Window.Current.Content as FrameworkElement, "");
                    break;
                case "close":
                    Application.Current.RaiseSuspending();
                    break;
                case "exit":
                    Application.Current.Exit();
                    break;
                default:
                    Console.WriteLine("[input] not understood: " + line);
                    break;
            }
        }

        private static void Print(FrameworkElement element, string indent)
        {
            if (element == null)
                return;
            var box = element.Box;
            var text = element is TextBlock ? ((TextBlock)element).Text : element is TextBox ? ((TextBox)element).Text : null;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[screen] {0}{1} {2} {3},{4} {5}x{6}{7}{8}", indent, element.GetType().Name, element.Name,
                box.X, box.Y, box.Width, box.Height, element.Visibility == Visibility.Collapsed ? " Collapsed" : "",
                string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
            foreach (var child in element.VisualChildren.OfType<FrameworkElement>())
                Print(child, indent + "  ");
        }
    }
}
