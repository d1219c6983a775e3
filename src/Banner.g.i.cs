#pragma warning disable 1591
//------------------------------------------------------------------------------
// The XAML compiler's part of Banner.xaml: a field for each x:Name and InitializeComponent.
//------------------------------------------------------------------------------

namespace GarlaZa
{
    partial class Banner : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        private global::Windows.UI.Xaml.Controls.Border brdImage;
        private global::Windows.UI.Xaml.Controls.Image imgImage;
        private global::Windows.UI.Xaml.Controls.Border brdText;
        private global::Windows.UI.Xaml.Controls.StackPanel spText;
        private global::Windows.UI.Xaml.Controls.TextBlock tbText1;
        private global::Windows.UI.Xaml.Controls.TextBlock tbText2;
        private global::Windows.UI.Xaml.Controls.Grid grClose;
        private global::Windows.UI.Xaml.Shapes.Line ln1;
        private global::Windows.UI.Xaml.Shapes.Line ln2;
        private global::Windows.UI.Xaml.Controls.Canvas grInfo;
        private global::Windows.UI.Xaml.Shapes.Path info;
        private global::Windows.UI.Xaml.Controls.Border visibleAreaChecker;
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks"," 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///GarlaZa/Banner.xaml"));

            LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            brdImage = (global::Windows.UI.Xaml.Controls.Border)this.FindName("brdImage");
            imgImage = (global::Windows.UI.Xaml.Controls.Image)this.FindName("imgImage");
            brdText = (global::Windows.UI.Xaml.Controls.Border)this.FindName("brdText");
            spText = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("spText");
            tbText1 = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("tbText1");
            tbText2 = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("tbText2");
            grClose = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("grClose");
            ln1 = (global::Windows.UI.Xaml.Shapes.Line)this.FindName("ln1");
            ln2 = (global::Windows.UI.Xaml.Shapes.Line)this.FindName("ln2");
            grInfo = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("grInfo");
            info = (global::Windows.UI.Xaml.Shapes.Path)this.FindName("info");
            visibleAreaChecker = (global::Windows.UI.Xaml.Controls.Border)this.FindName("visibleAreaChecker");
        }
    }
}
