// Stand-in for the Windows Runtime: the app, its window and the element tree, with a plain layout
// (a 1366x768 window; Stretch fills the parent less the margin, anything else takes its own size)
// and no renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams { }

    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs { }

    public enum Visibility { Visible = 0, Collapsed = 1 }

    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }

    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public partial class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }

        public event SuspendingEventHandler Suspending;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }

        /// <summary>
        /// Runs the UI loop on this thread: the app is launched with the process's arguments, and
        /// each line of standard input is handled on the loop. Exit or the end of input ends it.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            var dispatcher = Window.Current.Dispatcher;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher));
            callback(new ApplicationInitializationCallbackParams());
            dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () => Current.OnLaunched(new LaunchActivatedEventArgs(string.Join(" ", Environment.GetCommandLineArgs().Skip(1)))));
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var input = line;
                    dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => Window.Current.CoreWindow.Input(input));
                }
                dispatcher.RunAsync(CoreDispatcherPriority.Normal, dispatcher.Quit);
            }) { IsBackground = true }.Start();
            dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessUntilQuit);
        }

        public void Exit()
        {
            Console.WriteLine("[exit]");
            Window.Current.Dispatcher.Quit();
        }

        internal void RaiseSuspending()
        {
            if (Suspending != null)
                Suspending(this, new SuspendingEventArgs());
        }
    }

    public sealed class Window
    {
        private static readonly Window _current = new Window();
        private readonly CoreWindow _coreWindow = new CoreWindow();
        private UIElement _content;

        public static Window Current { get { return _current; } }

        public CoreWindow CoreWindow { get { return _coreWindow; } }

        public CoreDispatcher Dispatcher { get { return _coreWindow.Dispatcher; } }

        public UIElement Content
        {
            get { return _content; }
            set
            {
                _content = value;
                if (value != null)
                    value.RaiseLoaded();
            }
        }

        /// <summary>
        /// Does nothing in this stub; there is no window to show.
        /// </summary>
        public void Activate() { }
    }

    /// <summary>
    /// Holds only a default value; the Windows Runtime class also takes a PropertyChangedCallback,
    /// so SetValue here runs no change callbacks.
    /// </summary>
    public sealed class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }

        public object DefaultValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty() { }

        internal Type PropertyType { get; private set; }
        internal object DefaultValue { get; private set; }

        /// <summary>
        /// name and ownerType are ignored here; only the type and default value are kept.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { PropertyType = propertyType, DefaultValue = typeMetadata == null ? null : typeMetadata.DefaultValue };
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public CoreDispatcher Dispatcher { get { return Window.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            _values[dp] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            IsHitTestVisible = true;
            Opacity = 1;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public bool IsHitTestVisible { get; set; }
        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }

        public Size RenderSize { get { return new Size(Box.Width, Box.Height); } }

        public event TappedEventHandler Tapped;
        public event PointerEventHandler PointerMoved;

        /// <summary>
        /// Offsets by the two boxes only and ignores RenderTransform, which the Windows Runtime
        /// includes.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            var origin = visual == null ? new Rect() : visual.Box;
            return new GeneralTransform(Box.X - origin.X, Box.Y - origin.Y);
        }

        /// <summary>
        /// The parent in the tree, null for the window's content and elements outside it.
        /// </summary>
        internal FrameworkElement ParentElement { get; set; }

        /// <summary>
        /// The element's box in window coordinates.
        /// </summary>
        internal virtual Rect Box { get { return new Rect(); } }

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        internal IEnumerable<UIElement> Subtree
        {
            get { return new[] { this }.Concat(VisualChildren.SelectMany(child => child.Subtree)); }
        }

        /// <summary>
        /// Queues Loaded for this element and all below it, as they join the window's tree.
        /// </summary>
        internal void RaiseLoaded()
        {
            Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                foreach (var element in Subtree.OfType<FrameworkElement>().ToList())
                    element.OnLoaded();
            });
        }

        internal void RaiseTapped(TappedRoutedEventArgs e)
        {
            for (UIElement element = this; element != null && !e.Handled; element = element.ParentElement)
                if (element.Tapped != null)
                    element.Tapped(element, e);
        }

        internal void RaisePointerMoved(PointerRoutedEventArgs e)
        {
            for (UIElement element = this; element != null && !e.Handled; element = element.ParentElement)
                if (element.PointerMoved != null)
                    element.PointerMoved(element, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public FrameworkElement()
        {
            Width = Height = double.NaN;
            MaxWidth = MaxHeight = double.PositiveInfinity;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double MaxWidth { get; set; }
        public double MaxHeight { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        public FrameworkElement Parent { get { return ParentElement; } }

        public double ActualWidth { get { return Box.Width; } }
        public double ActualHeight { get { return Box.Height; } }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return Subtree.OfType<FrameworkElement>().FirstOrDefault(element => element.Name == name);
        }

        /// <summary>
        /// MinWidth, MinHeight, MaxWidth and MaxHeight play no part in this layout, unlike the
        /// Windows Runtime, which clamps sizes to them.
        /// </summary>
        internal override Rect Box
        {
            get
            {
                var room = ParentElement != null ? ParentElement.Box : Window.Current.Content == this ? new Rect(0, 0, 1366, 768) : new Rect();
                if (Visibility == Visibility.Collapsed)
                    return new Rect(room.X, room.Y, 0, 0);
                double x, y, width, height;
                Place(room.X, room.Width, Margin.Left, Margin.Right, Width, (int)HorizontalAlignment, out x, out width);
                Place(room.Y, room.Height, Margin.Top, Margin.Bottom, Height, (int)VerticalAlignment, out y, out height);
                return new Rect(x, y, width, height);
            }
        }

        /// <summary>
        /// Places one axis: alignment 0 is start, 1 center, 2 end, 3 stretch; a set size wins over
        /// stretch and is centred.
        /// </summary>
        private static void Place(double start, double room, double before, double after, double size, int alignment, out double position, out double length)
        {
            var free = Math.Max(0, room - before - after);
            // An element with no set size that does not stretch gets length 0 here, where the
            // Windows Runtime sizes it to its content; e.g. a Left-aligned child with NaN width in
            // a 1366-wide room gets width 0 at x equal to its left margin.
            length = !double.IsNaN(size) ? size : alignment == 3 ? free : 0;
            position = start + before + (alignment == 0 ? 0 : alignment == 2 ? free - length : alignment == 1 || !double.IsNaN(size) ? (free - length) / 2 : 0);
        }

        /// <summary>
        /// Makes child this element's child; it is loaded when this element is in the window.
        /// </summary>
        internal void Adopt(UIElement child)
        {
            if (child == null)
                return;
            child.ParentElement = this;
            FrameworkElement root = this;
            while (root.ParentElement != null)
                root = root.ParentElement;
            if (Window.Current.Content == root)
                child.RaiseLoaded();
        }

        internal void OnLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs());
        }
    }
}
