// Stand-in for the Windows Runtime: colours, brushes, images, transforms and the visual tree's hit
// testing, topmost first.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }
}

namespace Windows.UI.Text
{
    public struct FontWeight
    {
        public ushort Weight { get; set; }
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }
}

namespace Windows.UI.Xaml.Media
{
    public enum Stretch { None = 0, Fill = 1, Uniform = 2, UniformToFill = 3 }

    public class Brush { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class ImageSource { }

    public class Transform { }

    /// <summary>
    /// A translation from one element's coordinates to another's.
    /// </summary>
    public class GeneralTransform
    {
        private readonly double _x, _y;

        internal GeneralTransform(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public Rect TransformBounds(Rect rect)
        {
            return new Rect(rect.X + _x, rect.Y + _y, rect.Width, rect.Height);
        }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return ((UIElement)reference).ParentElement;
        }

        /// <summary>
        /// The visible, hit-testable elements of subtree that meet the rectangle, topmost first:
        /// later siblings over earlier ones, children over their parents. As in Windows, a panel,
        /// border or user control without a Background is not hit itself, but its children are.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            var hits = new List<UIElement>();
            Collect(subtree, intersectingRect, hits);
            hits.Reverse();
            return hits;
        }

        private static void Collect(UIElement element, Rect rect, List<UIElement> hits)
        {
            if (element.Visibility == Visibility.Collapsed || !element.IsHitTestVisible)
                return;
            if (element.Box.Overlaps(rect) && Painted(element))
                hits.Add(element);
            foreach (var child in element.VisualChildren)
                Collect(child, rect, hits);
        }

        private static bool Painted(UIElement element)
        {
            return element is Panel ? ((Panel)element).Background != null
                : element is Border ? ((Border)element).Background != null
                : !(element is UserControl) || ((UserControl)element).Background != null;
        }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public Uri UriSource { get; set; }
    }
}
