// Stand-in for the Windows Runtime: taps and pointer moves, at a point in window coordinates.
using Windows.Foundation;
using Windows.UI.Input;

namespace Windows.UI.Xaml.Input
{
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public delegate void PointerEventHandler(object sender, PointerRoutedEventArgs e);

    public sealed class TappedRoutedEventArgs : RoutedEventArgs
    {
        private readonly Point _point;

        internal TappedRoutedEventArgs(Point point) { _point = point; }

        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo)
        {
            return Relative(_point, relativeTo);
        }

        internal static Point Relative(Point point, UIElement relativeTo)
        {
            var box = relativeTo == null ? new Rect() : relativeTo.Box;
            return new Point(point.X - box.X, point.Y - box.Y);
        }
    }

    public sealed class PointerRoutedEventArgs : RoutedEventArgs
    {
        private readonly Point _point;

        internal PointerRoutedEventArgs(Point point) { _point = point; }

        public bool Handled { get; set; }

        public PointerPoint GetCurrentPoint(UIElement relativeTo)
        {
            return new PointerPoint { Position = TappedRoutedEventArgs.Relative(_point, relativeTo) };
        }
    }
}

namespace Windows.UI.Input
{
    /// <summary>
    /// Only Position is carried; the Windows Runtime PointerPoint also has PointerId, Timestamp and
    /// Properties.
    /// </summary>
    public sealed class PointerPoint
    {
        public Point Position { get; internal set; }
    }
}
