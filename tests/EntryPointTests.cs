/*
 * Drives each public call an app makes, as the sample app wires it, from start to the visible
 * result. Each test checks what lands in the shared Output log: dialog text, tile pins, launches,
 * exits and the server paths that were requested. It also checks the settings those calls save.
 * UntilPrinted waits for a line to appear because the work behind each call runs asynchronously.
 * Input plays a user's taps and dialog answers into the running UI.
 */
using System;
using System.Linq;
using GarlaZa.Business;
using GarlaZa.Data;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace GarlaZa.Tests
{
    /// <summary>
    /// One test for each thing an app calls, through the library as the example joins it.
    /// </summary>
    public class EntryPointTests : Harness
    {
        [Fact]
        public void AppStartDownloadsTheSettingsThenShowsTheRunTimePopup()
        {
            Detach();
            // Shortens the delay before the run-time reminder so the test does not wait for the
            // default.
            Config.WaitSecondsBeforeReminder = 2;
            var layoutRoot = new Grid();
            Show(layoutRoot);

            Root.OnAppStart(layoutRoot, 1);

            // Installed is set only after the downloaded settings are saved, so the title and
            // banner list can be read from storage straight after.
            Until(() => AdSettings.Load().Installed);
            var stored = AdSettings.Load();
            Assert.Equal("Pocket Garden Planner", stored.Ad.Title);
            Assert.Equal(new long[] { 2, 3, 4 }, stored.BannerAppsToPromo.Select(a => a.Id));
            UntilPrinted("[dialog] Play Star Runner: A fast space game. Have a look? [OK][Cancel]");
            UntilPrinted("[server] /v3.0/Ad_PopupShowed.aspx");
        }

        [Fact]
        public void AppExitShowsTheClosePopupThenPinsAPromotionalTile()
        {
            Detach();
            var settings = AdSettings.Instance;
            // The ad must allow both the close popup and the tile, or OnAppStop skips them.
            settings.Ad.IsOnClosePopup = settings.Ad.IsTile = true;
            settings.PopupAppsToPromo[PopupEnum.OnClose].Add(App(2, "guid-2"));
            settings.TileAppsToPromo.Add(App(3, "guid-3"));
            settings.TileAdCountAllowed = 1;
            settings.TileAdTitle = "Try this app";
            // Setting the tile count chance to 100 guarantees the tile-created report is sent.
            settings.RCAdInAppCount_Tile = 100;

            // OnAppStop returns at once, and the popup and the tile follow asynchronously.
            Assert.True(Root.OnAppStop("ms-appx:///Assets/Logo.png", "", false));

            UntilPrinted("[dialog] Try app 2: Open app 2? [OK][Cancel]");
            // The tile's arguments carry the action type, the ad id, the encoded title and the app
            // guid that the launch page parses later.
            UntilPrinted("[tile] pinned Try this app http://sample.site/ActionPage.xaml?type=InstallIsRequired&adid=3&title=App+3&appguid=guid-3&");
            UntilPrinted("[server] /v3.0/Ad_TileCreated.aspx");
            Assert.Single(SecondaryTile.FindAllAsync().AsTask().Result);
        }

        [Fact]
        public void TheBannerRotatesTheServersAdsAndATapOpensThePromotedApp()
        {
            Detach();
            var banner = ShowBanner();
            // tbText1 shows the current ad's first text, so the two waits prove the banner changed
            // from one ad to the next.
            var text1 = (TextBlock)banner.FindName("tbText1");

            Until(() => text1.Text == "Plant Doctor");
            Assert.Equal(Orientation.Horizontal, ((StackPanel)banner.FindName("spText")).Orientation);
            Until(() => text1.Text == "Star Runner");
            UntilPrinted("[server] /v3.0/Ad_BannerShowed.aspx");
            // A tap in the middle of the banner's visible area opens the promoted app. The click
            // is reported and the banner collapses.
            Input("tap visibleAreaChecker 600 40");

            UntilPrinted("[launch] ");
            UntilPrinted("[server] /v3.0/Ad_BannerClicked.aspx");
            Assert.Equal(Visibility.Collapsed, banner.Visibility);
        }

        [Fact]
        public void LaunchFromAPromotionalTileOpensThePromotedAppAndExits()
        {
            Detach();
            var settings = AdSettings.Instance;
            settings.Ad.IsTile = settings.TileAutoDelete = true;
            settings.TileAdCountAllowed = 1;
            settings.RCAdInAppClickCount_Tile = 100;
            settings.TileAppsToPromo.Add(App(2, "guid-2"));
            // Creates a real promotional tile so that its own arguments, not hand-written ones,
            // drive the launch.
            TileCreateLogic.Run();
            var arguments = SecondaryTile.FindAllAsync().AsTask().Result.Single().Arguments;

            // The tile arguments send this launch to the store page of the promoted app and then
            // end the app.
            ActionWinPageSubstitutor.Run(arguments);

            UntilPrinted("[launch] ms-windows-store://pdp/?PRODUCTID=guid-2");
            UntilPrinted("[exit]");
            UntilPrinted("[server] /v3.0/Ad_TileClicked.aspx");
            // TileAutoDelete removes the tile once it has been used.
            Assert.Empty(SecondaryTile.FindAllAsync().AsTask().Result);
        }

        [Fact]
        public void TheRatePageStarsFollowThePointerAndALowRatingAsksForFeedback()
        {
            Detach();
            AdSettings.Instance.RateReminderCaption = "Do you like it?";
            // Both rating reports are certain at 100.
            AdSettings.Instance.RCCount_Rating = AdSettings.Instance.RCClickCount_Rating = 100;
            var frame = Show(new Grid());

            frame.Navigate(typeof(ReviewWinPage));
            var page = (Page)frame.Content;
            Assert.Equal("Do you like it?", ((TextBlock)page.FindName("tbCaption")).Text);
            UntilPrinted("[server] /v3.0/RatingShowed.aspx");
            Input("move canGray 300 80");
            // The star image width follows the pointer's x position within canGray.
            Assert.Equal(300, ((Image)page.FindName("img5Stars")).Width);
            // A tap at x 100 gives one star. A low rating shows the feedback box instead of
            // opening the store.
            Input("tap canGray 100 80");
            UntilPrinted("rating=1&rrid=0");
            Assert.Equal(Visibility.Visible, ((TextBox)page.FindName("txtFeedback")).Visibility);
            // Sending the feedback leaves the rate page.
            Input("tap btnSend 5 5");

            Assert.IsNotType<ReviewWinPage>(frame.Content);
        }

        [Fact]
        public void BuyingStaysUnpaidAndTheOfferEndsTheApp()
        {
            Detach();
            // The store in this environment never completes payment, so the call ends in the
            // failure dialog and, after OK, in exit.
            InAppPurchaseLogic.BuyProduct("pro", "Garden Pro");

            UntilPrinted("[store] purchase of pro requested: not paid");
            UntilPrinted("[dialog] Failed: 'Garden Pro' was not purchased. [OK]");
            Input("OK");
            UntilPrinted("[exit]");
            Assert.False(AdSettings.Instance.AlreadyBought);
        }
    }
}
