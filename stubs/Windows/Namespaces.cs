// Stand-in for the Windows Runtime: namespaces that the library names in its usings and takes
// nothing from.
namespace Windows.Foundation.Collections { internal static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Data { internal static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Navigation { internal static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Controls.Primitives { internal static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Media.Animation { internal static class NamespaceMarker { } }
