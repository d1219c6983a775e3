/*
 * Shows how a host app drives the library. Launching initialises purchases and ties every
 * suspension to Root.OnAppStop. It then either passes tile launch arguments to
 * ActionWinPageSubstitutor or shows MainPage, which puts a Buy button and a Banner in a grid and
 * hands that grid to Root.OnAppStart on its first Loaded.
 */
using System;
using GarlaZa;
using GarlaZa.Business;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GarlaZa.Example
{
    /// <summary>
    /// The host's part, as an app that embeds the library does it: the start, the page with the
    /// banner and a Buy button, the launch from a tile, and the exit.
    /// </summary>
    public class App : Application
    {
        public static void Main()
        {
            Application.Start(p => new App());
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            InAppPurchaseLogic.Init();
            Suspending += (sender, e) => Root.OnAppStop("ms-appx:///Assets/Logo.png", "", false);
            var frame = new Frame();
            Window.Current.Content = frame;
            // A non-empty Arguments string goes to ActionWinPageSubstitutor.Run and the frame is
            // not navigated here, so MainPage and its Root.OnAppStart call do not run on that
            // path.
            if (!string.IsNullOrEmpty(args.Arguments))
                ActionWinPageSubstitutor.Run(args.Arguments);
            else
                frame.Navigate(typeof(MainPage));
            Window.Current.Activate();
        }
    }

    public class MainPage : Page
    {
        /// <summary>
        /// Loaded can fire again whenever the page re-enters the visual tree, so this flag limits
        /// Root.OnAppStart to one call per page instance.
        /// </summary>
        private bool _started;

        public MainPage()
        {
            var buy = new Button { Name = "btnBuy", Content = new TextBlock { Text = "Buy" }, Width = 200, Height = 60 };
            buy.Tapped += (sender, e) => InAppPurchaseLogic.BuyProduct("RemoveAds", "Pocket Garden Planner");
            var banner = new Banner { AdId = "1", Height = 80, VerticalAlignment = VerticalAlignment.Bottom };
            var layoutRoot = new Grid();
            layoutRoot.Children.Add(buy);
            layoutRoot.Children.Add(banner);
            Content = layoutRoot;
            Loaded += (sender, e) =>
            {
                if (_started)
                    return;
                _started = true;
                Root.OnAppStart(layoutRoot, 1);
            };
        }
    }
}
