/*
 * Decides whether a marker element is hidden by other elements on screen. IsElementObstructed
 * finds the Page and Frame above the target, hit-tests the marker's bounds in Frame coordinates
 * against the Page, and reports obstruction when the first element hit is neither the marker nor
 * inside it. That first hit is returned as the culprit. In test mode the code also climbs to the
 * highest ancestor still covering the marker and paints a translucent red Border over it. Any
 * exception, or a missing Page or Frame, yields false, meaning not obstructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace GarlaZa.Common
{
    internal static class ObstructionDetector
    {
        /// <summary>
        /// Starts from the parent, so target itself never counts; returns null when no Page lies
        /// above it.
        /// </summary>
        private static Page GetPage(DependencyObject target)
        {
            // Traverse the visual tree upward until we find a page or hit the root
            DependencyObject parent = VisualTreeHelper.GetParent(target);
            while (parent != null && !(parent is Page))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as Page;
        }

        private static Frame GetFrame(DependencyObject target)
        {
            // Traverse the visual tree upward until we find a frame or hit the root
            DependencyObject parent = VisualTreeHelper.GetParent(target);

            while (parent != null && !(parent is Frame))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as Frame;
        }

        /// <summary>
        /// Returns bounds unchanged, so rectangles stay in Frame coordinates.
        /// </summary>
        private static Rect TransformBoundsToPortrait(Rect bounds, Page page)
        {
            return bounds;
        }

        /// <summary>
        /// target only locates the Page and Frame; visibilityCheckMarker is the element actually
        /// tested. culpritElement stays null unless a cover is found.
        /// </summary>
        public static bool IsElementObstructed(FrameworkElement target, FrameworkElement visibilityCheckMarker, out FrameworkElement culpritElement, bool isTest)
        {
            culpritElement = null;

            try
            {
                var page = GetPage(target);

                if (page != null)
                {
                    var frame = GetFrame(target);

                    if (frame != null)
                    {
                        try
                        {
                            // Negated because IsElementOnTop reports visibility; an error during
                            // hit-testing, such as an empty hit list, counts as not obstructed.
                            return !IsElementOnTop(frame, page, visibilityCheckMarker, out culpritElement, isTest);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Climbs from the covering element while its parent still lies above the target, returning
        /// the highest covering ancestor; the climb ends at the visual root.
        /// </summary>
        private static FrameworkElement GetRootCoveringElement(Frame frame, Page page, FrameworkElement target,
            DependencyObject culpritElement)
        {
            // Each step compares the marker against the parent's own hit list. The cast throws
            // when a parent is not a FrameworkElement, and IsElementObstructed then returns false.
            while (VisualTreeHelper.GetParent(culpritElement) != null &&
                   IsElementOnTop(frame, page, target, (FrameworkElement)VisualTreeHelper.GetParent(culpritElement)))
            {
                culpritElement = VisualTreeHelper.GetParent(culpritElement);
            }

            return (FrameworkElement)culpritElement;
        }

        private static bool IsElementOnTop(Frame frame, Page page, FrameworkElement firstElement, FrameworkElement secondElement)
        {
            var firstTransform = firstElement.TransformToVisual(frame);
            var secondTransform = secondElement.TransformToVisual(frame);

            var firstRect = TransformBoundsToPortrait(firstTransform.TransformBounds(new Rect(0, 0, firstElement.ActualWidth, firstElement.ActualHeight)), page);
            var secondRect = TransformBoundsToPortrait(secondTransform.TransformBounds(new Rect(0, 0, secondElement.ActualWidth, secondElement.ActualHeight)), page);

            var firstIntersections = VisualTreeHelper.FindElementsInHostCoordinates(firstRect, page).ToList();
            var secondIntersections = VisualTreeHelper.FindElementsInHostCoordinates(secondRect, page).ToList();

            // True when secondElement appears earlier in its hit list than firstElement does in
            // its own list, meaning secondElement is treated as above. IndexOf gives -1 for a
            // missing element, so a secondElement absent from its list counts as above any
            // firstElement that was found.
            return firstIntersections.Count > 0 && secondIntersections.Count > 0 &&
                   firstIntersections.IndexOf(firstElement) > secondIntersections.IndexOf(secondElement);
        }

        /// <summary>
        /// Visibility text check tagged with a specific name has to be filtered out as it may produce false outcomes.
        /// </summary>
        private static List<UIElement> RemoveVisibilityCheckWarningText(List<UIElement> covers)
        {
            // Matches are collected first and removed afterwards because a List cannot be changed
            // while foreach enumerates it; every entry with that name is dropped.
            var elementsToRemove = new List<UIElement>();

            foreach (var cover in covers) if (((FrameworkElement)cover).Name == "VisibilityCheckWarningText") elementsToRemove.Add(cover);

            foreach (var elementToRemove in elementsToRemove) covers.Remove(elementToRemove);

            return covers;
        }

        private static bool IsElementOnTop(Frame frame, Page page, FrameworkElement marker,
            out FrameworkElement culpritElement, bool isTest)
        {
            culpritElement = null;
            // The rectangle is inset by one pixel on each side, so elements that only touch the
            // marker's edges are not hit.
            var covers = RemoveVisibilityCheckWarningText(VisualTreeHelper.FindElementsInHostCoordinates(
                TransformBoundsToPortrait(marker.TransformToVisual(frame)
                    .TransformBounds(new Rect(1, 1, marker.ActualWidth - 2, marker.ActualHeight - 2)), page), page)
                .ToList());

            // The first hit is taken as the topmost. The marker is visible when that hit is the
            // marker or one of its descendants, and First throws on an empty list.
            var result = IsElementChildOf(covers.First(), marker);

            if (result == false)
            {
                culpritElement = (FrameworkElement)covers.First();

                // The covering root is only used to place the test marker.
                var childToRemove = GetRootCoveringElement(frame, page, marker, covers.First());
                if (isTest)
                {
                    AddCollisionMarker(childToRemove);
                }
            }

            return result;
        }

        private static void AddCollisionMarker(FrameworkElement culpritFrameworkElement)
        {
            // Copies the culprit's size, margin, alignment and transform so the red Border lands
            // on the same spot within the same parent.
            var border = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(200, 255, 0, 0)),
                Margin = culpritFrameworkElement.Margin,
                Width = culpritFrameworkElement.ActualWidth,
                Height = culpritFrameworkElement.ActualHeight,
                VerticalAlignment = culpritFrameworkElement.VerticalAlignment,
                HorizontalAlignment = culpritFrameworkElement.HorizontalAlignment,
                RenderTransform = culpritFrameworkElement.RenderTransform,
                RenderTransformOrigin = culpritFrameworkElement.RenderTransformOrigin
            };

            border.SetValue(Grid.RowProperty, (int)culpritFrameworkElement.GetValue(Grid.RowProperty));
            border.SetValue(Grid.ColumnProperty, (int)culpritFrameworkElement.GetValue(Grid.ColumnProperty));

            // One above the culprit's ZIndex, so the Border draws over it.
            border.SetValue(Canvas.ZIndexProperty, (int)culpritFrameworkElement.GetValue(Canvas.ZIndexProperty) + 1);

            // Only a Panel parent can take the Border; otherwise nothing is added.
            if (culpritFrameworkElement.Parent is Panel)
            {
                ((Panel)culpritFrameworkElement.Parent).Children.Add(border);

            }
        }

        private static bool IsElementChildOf(DependencyObject element, DependencyObject parent)
        {
            // Walks up from element; returns true if parent is element itself or any of its visual
            // ancestors.
            while (element != null)
            {
                if (element == parent)
                {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return false;
        }
    }
}
