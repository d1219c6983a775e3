// Stand-in for the Windows Runtime: builds a component's element tree from its .xaml file in the
// app's output folder. Attributes are set (enums, numbers, Thickness, brushes, image sources,
// attached Grid.Row), markup extensions such as {ThemeResource ...} and property elements are
// skipped, x:Names are kept for FindName and event attributes are hooked to the component.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    public partial class Application
    {
        private static readonly Dictionary<string, Type> ElementTypes = typeof(FrameworkElement).Assembly.GetTypes()
            .Where(type => typeof(FrameworkElement).IsAssignableFrom(type)).ToDictionary(type => type.Name);

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/'));
            Build((FrameworkElement)component, component, XDocument.Load(path).Root);
        }

        private static void Build(FrameworkElement element, object component, XElement xaml)
        {
            foreach (var attribute in xaml.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.LocalName != "Class"))
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                if (value.StartsWith("{"))
                    continue;
                var dot = name.IndexOf('.');
                var evt = element.GetType().GetEvent(name);
                var property = element.GetType().GetProperty(name);
                // An attribute that is not dotted, names no event and no writable property falls
                // through every branch and is skipped silently, where the XAML parser reports an
                // error.
                if (dot > 0)
                {
                    var dp = (DependencyProperty)ElementTypes[name.Substring(0, dot)].GetField(name.Substring(dot + 1) + "Property").GetValue(null);
                    element.SetValue(dp, Convert(value, dp.PropertyType));
                }
                else if (evt != null)
                {
                    var handler = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    evt.AddEventHandler(element, handler.CreateDelegate(evt.EventHandlerType, component));
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(element, Convert(value, property.PropertyType));
                }
            }
            foreach (var childXaml in xaml.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                var child = (FrameworkElement)Activator.CreateInstance(ElementTypes[childXaml.Name.LocalName]);
                Build(child, component, childXaml);
                if (element is Panel)
                    ((Panel)element).Children.Add(child);
                else if (element is Border)
                    ((Border)element).Child = child;
                else if (element is ContentControl)
                    ((ContentControl)element).Content = child;
                else
                    ((UserControl)element).Content = child;
            }
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Thickness))
            {
                var parts = value.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            // Only Transparent and hex colours are read: the alpha of #AARRGGBB is dropped and
            // other named colours throw, unlike XAML, which knows all named colours.
            if (type == typeof(Brush))
                return new SolidColorBrush(value == "Transparent" ? Color.FromArgb(0, 0, 0, 0)
                    : Color.FromArgb(0xFF, byte.Parse(value.Substring(value.Length - 6, 2), NumberStyles.HexNumber),
                        byte.Parse(value.Substring(value.Length - 4, 2), NumberStyles.HexNumber), byte.Parse(value.Substring(value.Length - 2), NumberStyles.HexNumber)));
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(value));
            return global::System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
