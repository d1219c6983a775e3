// Stand-in for the Windows Runtime: the element types that the library's XAML and code use, with
// the properties they read and write.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Text;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public enum Orientation { Vertical = 0, Horizontal = 1 }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public double FontSize { get; set; }
    }

    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                if (_content is UIElement)
                    ((UIElement)_content).ParentElement = null;
                _content = value;
                Adopt(value as UIElement);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return _content is UIElement ? new[] { (UIElement)_content } : base.VisualChildren; } }
    }

    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set
            {
                _content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return _content != null ? new[] { _content } : base.VisualChildren; } }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
    }

    /// <summary>
    /// Shows one page at a time and keeps the pages navigated from, for GoBack.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly Stack<Page> _backStack = new Stack<Page>();

        public bool CanGoBack { get { return _backStack.Count > 0; } }

        public bool Navigate(Type sourcePageType)
        {
            return Navigate(sourcePageType, null);
        }

        /// <summary>
        /// The parameter is ignored and neither OnNavigatedTo nor OnNavigatedFrom is called.
        /// Windows instead passes the parameter to the new page in NavigationEventArgs.Parameter.
        /// This stub also always returns true, where Windows returns false for a cancelled
        /// navigation.
        /// </summary>
        public bool Navigate(Type sourcePageType, object parameter)
        {
            var page = (Page)Activator.CreateInstance(sourcePageType);
            if (Content is Page)
                _backStack.Push((Page)Content);
            Show(page);
            return true;
        }

        public void GoBack()
        {
            // Shows the same page object that was left, whereas Windows by default
            // (NavigationCacheMode.Disabled) builds a new instance of the page type.
            Show(_backStack.Pop());
        }

        private void Show(Page page)
        {
            Console.WriteLine("[navigate] " + page.GetType().FullName);
            page.Frame = this;
            Content = page;
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly Panel _owner;

        internal UIElementCollection(Panel owner) { _owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Children.OrderBy(child => (int)child.GetValue(Canvas.ZIndexProperty)).ToList(); }
        }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.Register("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Border : FrameworkElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set
            {
                _child = value;
                Adopt(value);
            }
        }

        public Brush Background { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }

        internal override IEnumerable<UIElement> VisualChildren { get { return _child != null ? new[] { _child } : base.VisualChildren; } }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class Button : ContentControl { }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }
}

namespace Windows.UI.Xaml.Shapes
{
    public class Line : FrameworkElement { }

    public class Path : FrameworkElement { }
}
