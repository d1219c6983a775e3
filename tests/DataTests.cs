/*
 * Checks the layers under the public entry points, each against a fixed input. It downloads and
 * parses the server's answer into the stored settings and ranks the apps to promote. It also
 * filters apps by hour window, expands spin text and builds request addresses. Finally it checks
 * the settings round trip, the percentage chance of each report and the regions where the library
 * is off. Tests that talk to the server call Detach first, and Until waits for the asynchronous
 * work to finish before the assertions read the saved settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Xml.Serialization;
using GarlaZa.Business;
using GarlaZa.Common;
using GarlaZa.Data;
using Portable.Common;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Xunit;

namespace GarlaZa.Tests
{
    /// <summary>
    /// The rules beneath the entry points: the server's answer, the ranking, the hour windows, the
    /// texts, the request addresses and the stored settings.
    /// </summary>
    public class DataTests : Harness
    {
        [Fact]
        public void TheDownloadFillsTheSettingsAndEachListFromItsSection()
        {
            Detach();
            // The Ad id chooses which ad's answer the server sends. The reminder flag is set
            // beforehand to show that the download keeps a reminder the user already saw rather
            // than resetting it, while the more-apps flag stays false.
            AdSettings.Instance.Ad.Id = 1;
            AdSettings.Instance.RateReminderIsAlreadyShowed = true;

            AdInstallLogic.Run();

            // AdInstallLogic.Run returns before the download ends, so the test polls WasFinished
            // and then reads the settings back with Load instead of trusting the in-memory
            // instance.
            Until(() => AdInstallLogic.WasFinished);
            var settings = AdSettings.Load();
            Assert.Equal(AdTypeEnum.Tile, settings.RateReminderType);
            Assert.Equal(AdTypeEnum.PopupOnClose, settings.PinToStartReminderType);
            Assert.True(settings.RateReminderIsAlreadyShowed);
            Assert.False(settings.MoreAppsReminderIsAlreadyShowed);
            Assert.Equal(100, settings.RCClickCount_Rating);
            Assert.Equal(7, settings.RateReminderId);
            Assert.Equal(BuyTypeEnum.BuyProductOrDownloadOtherApp, settings.BuyType);
            Assert.Equal("EU", settings.ConfigParams["Region"]);
            Assert.Equal("Store", settings.ConfigParams["Channel"]);
            Assert.Equal("http://promoapps.example/sodd.aspx?ref=garden&lang=en", settings.SoddUrl);
            Assert.Equal("Remove this ad", settings.BannerRemoveAdCaption);
            Assert.Equal(60, settings.TileAdTimeoutInMunutes);
            Assert.Equal("More apps", settings.TileMoreAppsTitle);
            // Each popup kind and the tile get their own list from their own section of the
            // answer, and one app can appear in several lists, as apps 2 and 4 do here.
            Assert.Equal(new long[] { 2 }, settings.PopupAppsToPromo[PopupEnum.OnStart].Select(a => a.Id));
            Assert.Equal(new long[] { 3, 4 }, settings.PopupAppsToPromo[PopupEnum.OnRunTime].Select(a => a.Id));
            Assert.Equal(new long[] { 2, 4 }, settings.PopupAppsToPromo[PopupEnum.OnClose].Select(a => a.Id));
            Assert.Equal(new long[] { 2, 4 }, settings.TileAppsToPromo.Select(a => a.Id));
            Assert.Equal("{Heal|Save} your plants with Plant Doctor. Open it in the Store?", settings.PopupAppsToPromo[PopupEnum.OnStart][0].MessageBoxBody);
            var rainAlarm = settings.BannerAppsToPromo.Single(a => a.Id == 4);
            Assert.Equal("never miss the rain", rainAlarm.Text2);
            Assert.Equal(1, rainAlarm.Image1Position);
            // The image address is built from the server base plus the ad and image numbers.
            // Fields the answer leaves out stay null rather than defaulting to zero.
            Assert.Equal(ServerUrl + "v3.0/Ad_Image.aspx?adid=4&image=1", rainAlarm.Image1Url);
            Assert.Null(rainAlarm.Image2Url);
            Assert.Null(rainAlarm.FromHour);
        }

        [Fact]
        public void AMalformedResponseLeavesTheStoredSettings()
        {
            Detach();
            AdSettings.Instance.Ad.Title = "Stored";
            AdSettings.Save();
            // Fetches a real answer and cuts it at its last '=' so that the final value is
            // missing, which makes the parser index past the end of a split line.
            var response = new HttpClient().GetStringAsync(ServerUrl + "v3.0/Ad_Install.aspx?adid=1").Result;
            // ProcessResponse is private, so reflection reaches it. Invoke wraps whatever it
            // throws in TargetInvocationException, which is why the real error is read from
            // InnerException.
            var processResponse = typeof(AdInstallLogic).GetMethod("ProcessResponse", BindingFlags.NonPublic | BindingFlags.Static);

            var error = Assert.Throws<TargetInvocationException>(() => processResponse.Invoke(null, new object[] { response.Substring(0, response.LastIndexOf('=')) }));

            Assert.IsType<IndexOutOfRangeException>(error.InnerException);
            var stored = AdSettings.Load();
            // The parse fails before anything is saved, so the stored title survives and Installed
            // stays false.
            Assert.Equal("Stored", stored.Ad.Title);
            Assert.False(stored.Installed);
        }

        [Fact]
        public void MatchingRanksByAdDifferenceNudgedByTitleCategoryAndKeywords()
        {
            var ad = new AppToPromo { AppGuid = "self", Title = "Garden Planner", AppCategoryTitle = "Productivity", Keywords = "garden, plants" };
            var unrelated = new AppToPromo { Id = 1, AppGuid = "a", Title = "Star Runner", AppCategoryTitle = "Games", Keywords = "space", AdDifference = 20 };
            var similar = new AppToPromo { Id = 2, AppGuid = "b", Title = "Plant Care", AppCategoryTitle = "productivity", Keywords = " Garden ,plants,", AdDifference = 19 };
            var low = new AppToPromo { Id = 3, AppGuid = "c", Title = "Garden Planner", AppCategoryTitle = "Productivity", Keywords = "garden, plants", AdDifference = -10 };
            // Shares its AppGuid with the ad itself, so it is dropped even though its AdDifference
            // of 99 is the highest.
            var self = new AppToPromo { Id = 4, AppGuid = "self", Title = "Garden Planner", AppCategoryTitle = "Productivity", Keywords = "garden", AdDifference = 99 };

            // The result is sorted by Match, highest first. The spread is 20 - (-10) = 30.
            var ordered = MatchHelper.OrderAndFilter(new List<AppToPromo> { unrelated, low, self, similar }, ad);

            // The spread of 30 makes a full match worth 3: category 0.3 and keywords 1.2.
            Assert.Equal(new long[] { 2, 1, 3 }, ordered.Select(a => a.Id));
            // 19 + 0.3 for the category, compared without case, + 1.2 for the trimmed keywords
            // "garden" and "plants". The title differs, so it adds nothing: 19 + 1.5 = 20.5, which
            // ranks above unrelated at 20.
            Assert.Equal(20.5, similar.Match, 6);
            // A full match of title, category and keywords adds the whole 3: -10 + 3 = -7.
            Assert.Equal(-7, low.Match, 6);
        }

        [Fact]
        public void HourWindowsKeepAppsForTheCurrentHourAlsoAcrossMidnight()
        {
            var hour = DateTime.Now.Hour;
            // The +24 keeps the modulo non-negative when the hour is 0 and the offset is -1. When
            // the hour is 23, at(1) is 0, so window 2 crosses midnight.
            Func<int, int> at = offset => (hour + offset + 24) % 24;
            var apps = new List<AppToPromo>
            {
                new AppToPromo { Id = 1 },
                new AppToPromo { Id = 2, FromHour = hour, ToHour = at(1) },
                new AppToPromo { Id = 3, FromHour = hour, ToHour = hour },
                new AppToPromo { Id = 4, FromHour = hour, ToHour = at(-1) },
                new AppToPromo { Id = 5, FromHour = at(1), ToHour = at(2) },
                new AppToPromo { Id = 6, FromHour = at(1), ToHour = hour },
            };

            // An app with no hours always passes, and equal From and To hours pass as well. Window
            // 4 wraps all the way round to end one hour before now, so it passes. Windows 5 and 6
            // start an hour later and are dropped, which shows ToHour is exclusive, since window 6
            // ends at the current hour.
            Assert.Equal(new long[] { 1, 2, 3, 4 }, TimeHelper.Filter(apps).Select(a => a.Id));
        }

        [Fact]
        public void SpinningPicksOneChoiceOfEachGroupInsideOut()
        {
            var choices = new[] { "Hi there!", "Hi there.", "Hello there!", "Hello there.", "Hey there!", "Hey there." };
            // The choice is random, so twenty runs give a fair chance of hitting a wrong
            // combination if the nested group {Hello|Hey} were not resolved before the outer one.
            for (var i = 0; i < 20; i++)
                Assert.Contains(SpinHelper.Apply("{Hi|{Hello|Hey}} there{!|.}"), choices);
            Assert.Equal("plain", SpinHelper.Apply("plain"));
        }

        [Fact]
        public void RequestAddressesCarryTheDeviceAndTheCallersArgumentsEncoded()
        {
            var settings = new AdSettings { InstallationId = Guid.NewGuid(), RunCount = 3 };
            settings.Ad.Id = 5;

            // The trailing arguments are read as name and value pairs, here fn = "a b&c". The
            // query already on the address is thrown away.
            var uri = UriBuilderHelper.Create("http://server.example/v3.0/X.aspx?old=1", settings, 42, "fn", "a b&c").Uri;

            var query = ActionWinPageSubstitutor.ParseQueryString(uri);
            Assert.Equal("5", query["adid"]);
            Assert.Equal(settings.InstallationId.ToString(), query["iid"]);
            Assert.Equal("WinUniversal", query["os"]);
            Assert.Equal(new EasClientDeviceInformation().Id.ToString(), query["deviceid"]);
            Assert.Equal("3", query["arc"]);
            // arc comes from the settings' RunCount (3) and rc from the number passed in (42).
            Assert.Equal("42", query["rc"]);
            Assert.False(query.ContainsKey("old"));
            // The caller's pair is appended last, form-encoded, so the space becomes + and the &
            // becomes %26.
            Assert.EndsWith("&fn=a+b%26c", uri.Query);
            // An odd number of trailing arguments leaves a name without a value, and reading past
            // the end throws.
            Assert.Throws<IndexOutOfRangeException>(() => UriBuilderHelper.Create("http://server.example/", settings, 1, "odd"));
            Assert.Equal("", new QueryStringBuilder().ToString());
        }

        [Fact]
        public void SettingsSurviveASaveAndAFreshLoadWhole()
        {
            var settings = AdSettings.Instance;
            // A fresh instance already holds an empty list for each of the three popup kinds.
            Assert.Equal(new[] { PopupEnum.OnStart, PopupEnum.OnRunTime, PopupEnum.OnClose }, settings.PopupAppsToPromo.Keys.OrderBy(k => k));
            settings.PopupAppsToPromo[PopupEnum.OnClose].Add(new AppToPromo { Id = 7, Title = "Seven", FromHour = 22, ToHour = 6, Keywords = "a" });
            settings.ConfigParams.Add("Region", "EU");
            // Adding the same key a second time does not throw, and after the reload the first
            // value is the one read.
            settings.ConfigParams.Add("Region", "US");
            settings.SuccessIds.Add(3);
            settings.LastDateTileCreatedTicks = new DateTime(2026, 12, 1, 8, 30, 0).Ticks;
            settings.BuyType = BuyTypeEnum.BuyProductOrRateApp;

            AdSettings.Save();
            var loaded = AdSettings.Load();

            // Comparing the whole serialized XML catches any property that the save or the load
            // drops.
            Assert.Equal(Xml(settings), Xml(loaded));
            Assert.Equal(22, loaded.PopupAppsToPromo[PopupEnum.OnClose].Single().FromHour);
            Assert.Equal("EU", loaded.ConfigParams["Region"]);
            // Only the ticks are stored, and LastDateTileCreated is read back from them.
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), loaded.LastDateTileCreated);
            // A new installation id is generated and kept through the save.
            Assert.NotEqual(Guid.Empty, loaded.InstallationId);
        }

        /// <summary>
        /// Serializes with the same XmlSerializer type in both cases, so two equal strings mean
        /// equal stored state.
        /// </summary>
        private static string Xml(AdSettings settings)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(AdSettings)).Serialize(writer, settings);
            return writer.ToString();
        }

        [Fact]
        public void AReportIsSentWithItsCountersPercentChance()
        {
            // The RC counters act as a percentage chance that a report is sent: 100 always sends
            // and 0 never does, so fifty draws cannot disagree with either.
            AdSettings.Instance.RCAdInAppCount_Banner = 100;
            AdSettings.Instance.RCAdInAppClickCount_Banner = 0;
            for (var i = 0; i < 50; i++)
            {
                Assert.True(Context.IsRCAdInAppCount_Banner);
                Assert.False(Context.IsRCAdInAppClickCount_Banner);
            }
        }

        /// <summary>
        /// The four pairs show that neither the time zone nor the culture alone decides. The same
        /// zone gives both results and so does the same culture.
        /// </summary>
        [Theory]
        [InlineData("America/Los_Angeles", "en-US", false)]
        [InlineData("America/Los_Angeles", "fr-FR", true)]
        [InlineData("Asia/Kolkata", "fr-FR", false)]
        [InlineData("Europe/Berlin", "en-US", true)]
        public void TheSdkIsOffInSomeRegions(string zone, string culture, bool enabled)
        {
            var oldZone = Environment.GetEnvironmentVariable("TZ");
            var oldCulture = CultureInfo.CurrentCulture;
            try
            {
                // The TZ variable sets the local zone. ClearCachedData makes TimeZoneInfo read it
                // again instead of using the zone cached earlier.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                Assert.Equal(enabled, EnabledHelper.Enabled());
            }
            finally
            {
                // Restores the zone and the culture even when the assertion fails, so later tests
                // in the process are not affected.
                Environment.SetEnvironmentVariable("TZ", oldZone);
                TimeZoneInfo.ClearCachedData();
                CultureInfo.CurrentCulture = oldCulture;
            }
        }
    }
}
