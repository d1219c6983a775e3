/*
 * Small wrappers that start an action on the thread pool, block for a delay, or queue an action on
 * a control's UI dispatcher.
 */
using System;
using Windows.UI.Xaml;

namespace GarlaZa.Common
{
    class ThreadHelper
    {
        public static void Run(Action method)
        {
            System.Threading.Tasks.Task.Run(() => method.DynamicInvoke());
        }

        public static void Sleep(TimeSpan ts)
        {
            // Waits synchronously, so the calling thread is held for the whole span.
            System.Threading.Tasks.Task.Delay(ts).Wait();
        }

        public static void RunDispatcher(FrameworkElement control, Action method)
        {
            // Does nothing if the control or its dispatcher is null; RunAsync isn't awaited, so
            // this returns before the action runs.
            if (control != null && control.Dispatcher != null)
                control.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, new Windows.UI.Core.DispatchedHandler(() => method.DynamicInvoke()));
        }
    }
}
