#pragma warning disable 1591
//------------------------------------------------------------------------------
// The XAML compiler's part of ReviewWinPage.xaml: a field for each x:Name and InitializeComponent.
// The XAML's event attributes are hooked as the page loads.
//------------------------------------------------------------------------------

namespace GarlaZa
{
    partial class ReviewWinPage : global::Windows.UI.Xaml.Controls.Page
    {
        private global::Windows.UI.Xaml.Controls.TextBlock tbCaption;
        private global::Windows.UI.Xaml.Controls.TextBlock tbBody;
        private global::Windows.UI.Xaml.Controls.Canvas canGray;
        private global::Windows.UI.Xaml.Controls.TextBox txtFeedback;
        private global::Windows.UI.Xaml.Controls.Button btnSend;
        private global::Windows.UI.Xaml.Controls.TextBlock txtSend;
        private global::Windows.UI.Xaml.Controls.Image img5StarsGray;
        private global::Windows.UI.Xaml.Controls.Image img5Stars;
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks"," 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///GarlaZa/ReviewWinPage.xaml"));

            tbCaption = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("tbCaption");
            tbBody = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("tbBody");
            canGray = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("canGray");
            txtFeedback = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("txtFeedback");
            btnSend = (global::Windows.UI.Xaml.Controls.Button)this.FindName("btnSend");
            txtSend = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("txtSend");
            img5StarsGray = (global::Windows.UI.Xaml.Controls.Image)this.FindName("img5StarsGray");
            img5Stars = (global::Windows.UI.Xaml.Controls.Image)this.FindName("img5Stars");
        }
    }
}
