/*
 * Walks the branches of the start and exit flows, the promotional tile and popup limits, the
 * banner, the launch arguments, the rate page and the purchase offers. Each test sets the shared
 * AdSettings.Instance after Detach. It then calls one entry point and waits, through Until and
 * UntilPrinted, for the asynchronous result in Output. Settle lets pending work finish before a
 * test asserts that nothing more was printed. Input stands in for taps and dialog answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using GarlaZa.Business;
using GarlaZa.Data;
using Windows.ApplicationModel.Store;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.UI;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;

namespace GarlaZa.Tests
{
    /// <summary>
    /// The rules and branches of the start, the exit, the banner, the launch arguments, the rate
    /// page and the purchase offers.
    /// </summary>
    public class FlowTests : Harness
    {
        [Fact]
        public void NothingRunsOnceBoughtAndAStartReminderReplacesTheStartPopup()
        {
            Detach();
            var settings = AdSettings.Instance;
            // Once AlreadyBought is true, start and stop do nothing at all: the run count stays 0
            // and nothing is printed.
            settings.AlreadyBought = true;
            var layoutRoot = new Grid();
            Show(layoutRoot);

            Root.OnAppStart(layoutRoot, 99);
            Assert.True(Root.OnAppStop("", "", false));
            Settle();
            Assert.Equal(0, settings.RunCount);
            Assert.Equal("", Output);

            settings.AlreadyBought = false;
            settings.MoreAppsReminderType = AdTypeEnum.PopupOnStart;
            settings.MoreAppsReminderCaption = "More apps";
            settings.MoreAppsReminderBody = "See more?";
            settings.Ad.IsOnStartPopup = true;
            settings.PopupAppsToPromo[PopupEnum.OnStart].Add(App(2, "guid-2"));
            // The start reminder is shown in place of the start popup, even though the ad allows
            // that popup and has an app for it.
            Root.OnAppStart(layoutRoot, 99);
            UntilPrinted("[dialog] More apps: See more? [OK]");
            Until(() => AdInstallLogic.WasFinished);
            Assert.DoesNotContain("Try app 2", Output);
        }

        [Fact]
        public void OneStartReminderAtATimeRateFirstThenMoreAppsThenPin()
        {
            Detach();
            var settings = AdSettings.Instance;
            settings.RateReminderCaption = "Rate";
            settings.MoreAppsReminderCaption = "More apps";
            settings.MoreAppsReminderBody = "See more?";
            settings.PinToStartReminderCaption = "Pin";
            settings.Ad.PublisherTitle = "Greenleaf Apps";
            var frame = Show(new Grid());

            // The three flags allow rate, more apps and pin in that order, and only the first is
            // shown. The rate reminder opens the ReviewWinPage.
            PopupReminderShowLogic.Run(true, true, true);
            Until(() => frame.Content is ReviewWinPage);
            // With rate not allowed, the next reminder is the more-apps dialog, which marks itself
            // as already shown.
            PopupReminderShowLogic.Run(false, true, true);
            UntilPrinted("[dialog] More apps: See more? [OK]");
            Assert.True(settings.MoreAppsReminderIsAlreadyShowed);
            Input("OK");
            // The store search uses the publisher title.
            UntilPrinted("[launch] ms-windows-store:Search?query=Greenleaf Apps");
            // With an empty rate caption, the rate reminder skips its page and opens the store
            // review directly, so no second dialog appears.
            settings.RateReminderCaption = "";
            settings.RateReminderIsAlreadyShowed = false;
            PopupReminderShowLogic.Run(true, false, false);
            UntilPrinted("[launch] ms-windows-store://REVIEW/?PFN=");

            Assert.True(settings.RateReminderIsAlreadyShowed);
            Assert.Equal(1, Count(Output, "[dialog]"));
        }

        [Fact]
        public void AtExitReminderTilesComeOneAtATimeBeforeThePromotionalTile()
        {
            Detach();
            var settings = AdSettings.Instance;
            settings.RateReminderType = settings.MoreAppsReminderType = settings.PinToStartReminderType = AdTypeEnum.Tile;
            settings.TileRateTitle = "Rate us";
            settings.TileMoreAppsTitle = "More apps";
            settings.Ad.IsTile = true;
            settings.TileAdCountAllowed = 1;
            settings.TileAdTitle = "Try this app";
            settings.TileAppsToPromo.Add(App(2, "guid-2"));

            // Each exit pins at most one tile, in this order: rate, more apps, pin, then the
            // promotional tile once the three reminders are used up.
            for (var exit = 0; exit < 4; exit++)
                Root.OnAppStop("ms-appx:///Assets/Logo.png", "pinned", true);

            // Only the part before the first '&' is kept, because the later parameters vary.
            var tiles = SecondaryTile.FindAllAsync().AsTask().Result.Select(t => t.DisplayName + " " + t.Arguments.Split('&')[0]).ToArray();
            Assert.Equal(new[]
            {
                "Rate us http://sample.site/ActionPage.xaml?type=Rate",
                "More apps http://sample.site/ActionPage.xaml?type=MoreApps",
                " pinned",
                "Try this app http://sample.site/ActionPage.xaml?type=InstallIsRequired",
            }, tiles);
        }

        [Theory]
        [InlineData("")]
        [InlineData("not a tile app")]
        [InlineData("count reached")]
        [InlineData("too soon")]
        [InlineData("other app installed")]
        [InlineData("every app shown or succeeded")]
        public void APromotionalTileKeepsToItsLimits(string limit)
        {
            Detach();
            var settings = AdSettings.Instance;
            // Each case breaks exactly one rule. The empty case breaks none and must pin.
            settings.Ad.IsTile = limit != "not a tile app";
            settings.TileAdCountAllowed = 2;
            // The count blocks when TileRunCount has reached TileAdCountAllowed: 2 of 2 blocks,
            // while 1 of 2 passes.
            settings.TileRunCount = limit == "count reached" ? 2 : 1;
            settings.TileAdTimeoutInMunutes = 60;
            // With a 60-minute timeout, a tile made 59 minutes ago is too recent and one made 61
            // minutes ago is not.
            settings.LastDateTileCreatedTicks = DateTime.Now.AddMinutes(limit == "too soon" ? -59 : -61).Ticks;
            settings.OtherAppInstalled = limit == "other app installed";
            settings.TileAppsToPromo.Add(App(2, "guid-2"));
            settings.TileAppsToPromo.Add(App(3, "guid-3"));
            // App 2 was already shown, so app 3 is the only candidate. Putting 3 among the
            // successes leaves none.
            settings.TileAppsToPromo[0].AlreadyShowed = true;
            if (limit == "every app shown or succeeded")
                settings.SuccessIds.Add(3);

            TileCreateLogic.Run();

            var tiles = SecondaryTile.FindAllAsync().AsTask().Result;
            if (limit == "")
                Assert.Contains("adid=3&", tiles.Single().Arguments);
            else
                Assert.Empty(tiles);
        }

        [Fact]
        public void APopupShowsOnlyWhenItsKindIsOnAndNoOtherAppIsInstalled()
        {
            Detach();
            var settings = AdSettings.Instance;
            // Both popup reports are certain at 100.
            settings.RCAdInAppCountOnClose_Popup = settings.RCAdInAppClickCountOnClose_Popup = 100;
            var apps = settings.PopupAppsToPromo[PopupEnum.OnClose];
            apps.AddRange(new[] { App(2, "guid-2"), App(3, "guid-3"), App(4, "guid-4") });
            apps[0].AlreadyShowed = true;
            settings.SuccessIds.Add(3);

            // The first call is blocked because the close popup is off for the ad. The second is
            // blocked because another app is installed.
            PopupShowLogic.Run(PopupEnum.OnClose);
            settings.Ad.IsOnClosePopup = settings.OtherAppInstalled = true;
            PopupShowLogic.Run(PopupEnum.OnClose);
            Settle();
            Assert.Equal("", Output);

            settings.OtherAppInstalled = false;
            // App 2 was already shown and app 3 already succeeded, so app 4 is chosen.
            PopupShowLogic.Run(PopupEnum.OnClose);
            UntilPrinted("[dialog] Try app 4: Open app 4? [OK][Cancel]");
            UntilPrinted("[server] /v3.0/Ad_PopupShowed.aspx");
            Input("Cancel");
            // App 5 has a Url and an empty caption, so it opens the address directly without a
            // dialog, and that counts as the click.
            apps.Add(new AppToPromo { Id = 5, Url = "http://five.example/", MessageBoxCaption = "", MessageBoxBody = "Open five?" });
            PopupShowLogic.Run(PopupEnum.OnClose);
            UntilPrinted("[launch] http://five.example/");
            UntilPrinted("popup=OnClose&prc=2");

            // Cancel on app 4's dialog is neither a launch nor a click, so each of these appears
            // once.
            Assert.Equal(1, Count(Output, "[launch]"));
            Assert.Equal(1, Count(Output, "[dialog]"));
            Assert.Equal(1, Count(Output, "Ad_PopupClicked.aspx"));
        }

        /// <summary>
        /// Each expected string is split on '|' and every piece must be printed, in order. An empty
        /// string means nothing may be printed at all.
        /// </summary>
        [Theory]
        [InlineData("type=ShowApp&adid=2&url=http%3A%2F%2Ftwo.example%2F&trc=4", "[launch] http://two.example/|Ad_ToastClicked.aspx|externaladid=2&trc=4|[exit]")]
        [InlineData("type=Rate", "[navigate] GarlaZa.ReviewWinPage")]
        [InlineData("type=MoreApps", "[launch] ms-windows-store:Search?query=Greenleaf|Ad_TileReminderClicked.aspx|rt=moreapps|[exit]")]
        [InlineData("type=InstallIsRequired&adid=2&title=Two", "")]
        [InlineData("type=Unknown&adid=2&appguid=guid-2", "")]
        public void LaunchArgumentsPickTheAction(string query, string printed)
        {
            Detach();
            AdSettings.Instance.RCAdInAppClickCount_Toast = AdSettings.Instance.RCAdInAppClickCount_Tile = 100;
            AdSettings.Instance.Ad.PublisherTitle = "Greenleaf";
            Show(new Grid());

            ActionWinPageSubstitutor.Run("http://sample.site/ActionPage.xaml?" + query);

            foreach (var part in printed.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                UntilPrinted(part);
            Settle();
            if (printed == "")
                Assert.Equal("", Output);
        }

        [Fact]
        public void MoreAppsFromATileAsksFirstAndExitsEitherWay()
        {
            Detach();
            AdSettings.Instance.MoreAppsReminderCaption = "More apps";
            AdSettings.Instance.MoreAppsReminderBody = "See more?";

            ActionWinPageSubstitutor.Run("http://sample.site/ActionPage.xaml?type=MoreApps");

            UntilPrinted("[dialog] More apps: See more? [Yes]");
            // No exit happens while the question is still open.
            Assert.DoesNotContain("[exit]", Output);
            Input("Yes");
            // The more-apps dialog offers only Yes, so the app exits after the search either way.
            UntilPrinted("[launch] ms-windows-store:Search?query=");
            UntilPrinted("[exit]");
        }

        [Fact]
        public void TheBannerCornersAskToRemoveTheAdAndOpenTheInfoPage()
        {
            Detach();
            var banner = ShowBanner();
            var text1 = (TextBlock)banner.FindName("tbText1");
            Until(() => text1.Text == "Plant Doctor");

            // A tap at the banner's top-right corner asks to remove the ad. Cancel leaves the
            // banner in place.
            Input("tap visibleAreaChecker 1360 5");
            UntilPrinted("[dialog] Remove this ad: Install the advertised app and this ad goes away. Open it? [OK][Cancel]");
            Input("Cancel");
            // A tap at the bottom-right corner opens the info page and nothing else.
            Input("tap visibleAreaChecker 1360 75");
            UntilPrinted("[launch] http://promoapps.example/info.aspx?video=Win_Banner");
            Assert.Equal(Visibility.Visible, banner.Visibility);
            Assert.Equal(1, Count(Output, "[launch]"));

            // DisableForever hides the banner and marks the app as bought.
            banner.DisableForever();
            Assert.Equal(Visibility.Collapsed, banner.Visibility);
            Assert.True(AdSettings.Instance.AlreadyBought);
        }

        [Fact]
        public void ACoveredBannerWarnsAndStops()
        {
            Detach();
            // A black border over the bottom 40 pixels covers part of the banner.
            var banner = ShowBanner(new Border { Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)), Height = 40, VerticalAlignment = VerticalAlignment.Bottom });
            var text1 = (TextBlock)banner.FindName("tbText1");

            Until(() => text1.Text == "Banner is not totally visible");
            // After Settle the warning is still shown, so rotation stopped instead of moving on to
            // the next ad.
            Settle();

            Assert.Equal("Banner is not totally visible", text1.Text);
        }

        [Fact]
        public void TheBannerHidesOnceAnotherAppOfTheAccountIsOnTheDevice()
        {
            Detach();
            // Records an install of ad 2 on this same device, so the server reports another app of
            // the same account.
            new HttpClient().GetStringAsync(ServerUrl + "v3.0/Ad_Install.aspx?adid=2&deviceid=" + new EasClientDeviceInformation().Id).Wait();
            // Clears the private run-once flag, because an earlier test in the process may already
            // have run the check.
            typeof(InstallationLogic).GetField("_alreadyRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

            var banner = ShowBanner();

            Until(() => banner.Visibility == Visibility.Collapsed);
            Until(() => AdInstallLogic.WasFinished);
            // InstallationLogic.Result is 1 and OtherAppInstalled is set, and either one hides the
            // banner.
            Assert.Equal(1, InstallationLogic.Result);
            Assert.True(AdSettings.Instance.OtherAppInstalled);
        }

        [Fact]
        public void TheBannerAsksForInternetClientWhenTheManifestLacksIt()
        {
            Detach();
            var manifest = Path.Combine(AppContext.BaseDirectory, "AppxManifest.xml");
            var declared = File.ReadAllText(manifest);
            try
            {
                var withCapability = new Banner { AdId = "99" };
                Show(withCapability);
                // With the capability declared, the banner shows no warning text right after Show.
                Assert.Equal("", ((TextBlock)withCapability.FindName("tbText1")).Text);
                withCapability.DisableForever();
                Until(() => AdInstallLogic.WasFinished);

                // Removes the internetClient capability from the manifest file, which the banner
                // checks when it is shown.
                File.WriteAllText(manifest, declared.Replace("internetClient", "location"));
                var without = new Banner { AdId = "99" };
                Show(without);
                Assert.Equal("Please enable 'internetClient'", ((TextBlock)without.FindName("tbText1")).Text);
                Assert.Equal("capability in manifest", ((TextBlock)without.FindName("tbText2")).Text);
                without.DisableForever();
            }
            finally
            {
                // Writes the original manifest back even when an assertion fails, so later tests
                // see the capability again.
                File.WriteAllText(manifest, declared);
            }
        }

        [Fact]
        public void ATopRatingOpensTheStoreReviewAndTheClickIsReportedOnce()
        {
            Detach();
            AdSettings.Instance.RCClickCount_Rating = 100;
            var frame = new Frame();
            // Sets the frame as the window content directly, without the Show helper.
            Window.Current.Content = frame;
            frame.Navigate(typeof(ReviewWinPage));

            // A tap at x 700 gives five stars, which opens the store review and exits.
            Input("tap canGray 700 80");
            UntilPrinted("[launch] ms-windows-store://REVIEW/?PFN=");
            UntilPrinted("[exit]");
            UntilPrinted("rating=5&");
            // A second tap is not reported again, and the feedback box stays hidden for a top
            // rating.
            Input("tap canGray 700 80");
            Settle();

            Assert.Equal(1, Count(Output, "RatingClicked.aspx"));
            Assert.Equal(Visibility.Collapsed, ((TextBox)((Page)frame.Content).FindName("txtFeedback")).Visibility);
        }

        [Fact]
        public void APaidProductCountsAsBought()
        {
            Detach();
            // The product's license is already active, so buying succeeds without a store request.
            CurrentApp.LicenseInformation.ProductLicenses["paid"].IsActive = true;
            var good = false;

            // The first callback runs on success and the second on failure.
            InAppPurchaseLogic.BuyProduct("paid", "Paid", (o, e) => good = true, (o, e) => { });

            Until(() => good);
            Assert.True(AdSettings.Load().AlreadyBought);
            // AlreadyBought answers per product from its license.
            Assert.True(InAppPurchaseLogic.AlreadyBought("paid"));
            Assert.False(InAppPurchaseLogic.AlreadyBought("unpaid"));
            Assert.DoesNotContain("[store]", Output);
        }

        [Fact]
        public void BuyOrRateOffersTheAppForARating()
        {
            Detach();
            AdSettings.Instance.BuyType = BuyTypeEnum.BuyProductOrRateApp;

            // The rate offer gives the app for a five-star rating. Choosing it marks the app
            // bought locally while the product license stays inactive.
            InAppPurchaseLogic.BuyProduct("rate", "Garden Pro");

            UntilPrinted("[dialog] Rate us 5 stars: Trial has now expired. But we have time-limited offer for you. Rate us 5 stars and get this app for free. [Buy][Rate 5 stars]");
            Input("Rate 5 stars");
            UntilPrinted("[launch] ms-windows-store://REVIEW/?PFN=");
            UntilPrinted("[server] /v3.0/Ad_RatingClicked.aspx");
            Assert.True(AdSettings.Instance.AlreadyBought);
            Assert.False(CurrentApp.LicenseInformation.ProductLicenses["rate"].IsActive);
        }

        [Fact]
        public void BuyOrDownloadOffersTheBestMatchingOtherApp()
        {
            Detach();
            var settings = AdSettings.Instance;
            settings.BuyType = BuyTypeEnum.BuyProductOrDownloadOtherApp;
            // With no apps to offer, the download branch falls back to the failure dialog.
            InAppPurchaseLogic.BuyProduct("download", "Garden Pro");
            UntilPrinted("[dialog] Failed: 'Garden Pro' was not purchased. [OK]");

            var best = App(2, "guid-2");
            // App 2, given Match 5, is chosen over app 3, even though the two sit in different
            // lists.
            best.Match = 5;
            settings.BannerAppsToPromo.Add(App(3, "guid-3"));
            settings.TileAppsToPromo.Add(best);
            InAppPurchaseLogic.BuyProduct("download", "Garden Pro");
            UntilPrinted("[Buy][Download other app]");
            Input("Download other app");

            UntilPrinted("[launch] ms-windows-store://pdp/?PRODUCTID=guid-2");
            UntilPrinted("[exit]");
            // The report names the chosen app as the external ad.
            UntilPrinted("externaladid=2");
            Assert.Contains("[server] /v3.0/Ad_DownloadOtherClicked.aspx", Output);
        }

        [Fact]
        public void APaidPurchaseIsReportedOnce()
        {
            Detach();
            // A call with false sends nothing. The first call with true reports the purchase and
            // saves PurchaseAddedRequestSent, which stops the second call from sending it again.
            PurchaseAddLogic.RunIfRequired(false, "Pro");
            PurchaseAddLogic.RunIfRequired(true, "Pro");
            PurchaseAddLogic.RunIfRequired(true, "Pro");

            UntilPrinted("fn=Pro&istest=False");
            Settle();
            Assert.Equal(1, Count(Output, "Ad_PurchaseAdded.aspx"));
            Assert.True(AdSettings.Load().PurchaseAddedRequestSent);
        }
    }
}
