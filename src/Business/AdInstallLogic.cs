/*
 * Downloads the ad configuration from the promo server once per process and copies it into the
 * shared AdSettings.Instance. Run guards against re-entry, bumps and saves the run count, builds
 * the request URL through UriBuilderHelper.Create, fetches the reply as text and hands it to
 * ProcessResponse. ProcessResponse cuts the reply into '='-separated sections and reads fixed
 * field positions out of them. It hands each promo list to the Parse methods and saves the
 * settings once at the end. Run then signals Auto and sets WasFinished, whether the work succeeded
 * or failed, so waiting code can continue.
 */
using System;
using GarlaZa.Common;
using GarlaZa.Common.Helpers;
using GarlaZa.Data;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace GarlaZa.Business
{
    internal class AdInstallLogic
    {
        /// <summary>
        /// Set on the first call to Run and never cleared in this class, so every later call
        /// returns at once without touching the server.
        /// </summary>
        internal static bool WasRunning { get; set; }

        /// <summary>
        /// Becomes true after Run ends, on success and on failure alike, so it marks completion
        /// rather than success.
        /// </summary>
        internal static bool WasFinished { get; set; }

        /// <summary>
        /// Starts unsignalled and is set exactly where WasFinished is set, so other threads can
        /// block on it until the first run ends.
        /// </summary>
        internal static AutoResetEvent Auto = new AutoResetEvent(false);

        /// <summary>
        /// Because the method is async void, callers cannot await it; they learn that it has ended
        /// only through Auto or WasFinished.
        /// </summary>
        internal async static void Run()
        {
            try
            {
                if (WasRunning)
                    return;

                WasRunning = true;

                // The run count is saved before the request, so it counts every attempt, including
                // ones whose download or parsing fails; the new value is also sent as the "arc"
                // argument.
                AdSettings.Instance.RunCount += 1;
                AdSettings.Save();

                // The value 100 becomes the "rc" query argument; the settings object supplies the
                // other identifying arguments.
                var uriBuilder = UriBuilderHelper.Create(Data.Config.PromoMeServerUrl + "v3.0/Ad_Install.aspx", AdSettings.Instance, 100);

                var httpClient = new HttpClient();

                var csvData = await httpClient.GetStringAsync(uriBuilder.Uri);

                // An exception thrown while parsing reaches the catch below. Any fields already
                // assigned stay changed in memory, but nothing is saved because the Save at the
                // end is skipped.
                ProcessResponse(csvData);

                // This is signalled only after ProcessResponse has run, so a waiter that wakes on
                // success sees fully parsed settings.
                Auto.Set();

                WasFinished = true;
            }
            catch (Exception)
            {
                // This mirrors the success path, so waiters are released even when the request or
                // the parsing throws.
                Auto.Set();

                WasFinished = true;
            }
        }

        /// <summary>
        /// Each section and field is read by position, so a missing field throws
        /// IndexOutOfRangeException and a malformed number, bool or enum throws FormatException or
        /// ArgumentException; Run catches all of these.
        /// </summary>
        private static void ProcessResponse(string csvData)
        {
            // Section 0 holds general values, section 1 the banner list, sections 2 to 4 the three
            // popup lists and section 5 the tile list. An '=' inside any value would open an extra
            // section and shift every later index.
            var csvLines = csvData.Split(new string[] { "=" }, StringSplitOptions.None);

            var csvGeneralValuesLines = csvLines[0].Split(new[] { "\r\n" }, StringSplitOptions.None);
            var generalValues = csvGeneralValuesLines[0];
            var bannerMessageBoxValues = csvGeneralValuesLines[1];
            var tileValues = csvGeneralValuesLines[3];

            // These are ';'-separated fields. Index 0 is not read here, and indices 1 to 43 are
            // assigned in order below.
            var generalValuesList = generalValues.Split(';');
            AdSettings.Instance.Ad.Title = generalValuesList[1].Trim();
            AdSettings.Instance.Ad.AppGuid = generalValuesList[2].Trim();
            AdSettings.Instance.Ad.PublisherTitle = generalValuesList[3].Trim();
            AdSettings.Instance.Ad.AppCategoryTitle = generalValuesList[4].Trim();
            AdSettings.Instance.Ad.Keywords = generalValuesList[5].Trim();
            // Boolean.Parse ignores case and surrounding spaces and accepts only "True" or
            // "False", so an empty field throws.
            AdSettings.Instance.Ad.IsBanner = Boolean.Parse(generalValuesList[6].Trim());
            AdSettings.Instance.Ad.IsOnStartPopup = Boolean.Parse(generalValuesList[7].Trim());
            AdSettings.Instance.Ad.IsOnRunTimePopup = Boolean.Parse(generalValuesList[8].Trim());
            AdSettings.Instance.Ad.IsOnClosePopup = Boolean.Parse(generalValuesList[9].Trim());
            AdSettings.Instance.Ad.IsTile = Boolean.Parse(generalValuesList[10].Trim());
            AdSettings.Instance.RateReminderCaption = generalValuesList[11].Trim();
            AdSettings.Instance.RateReminderBody = generalValuesList[12].Trim();
            AdSettings.Instance.MoreAppsReminderCaption = generalValuesList[13].Trim();
            AdSettings.Instance.MoreAppsReminderBody = generalValuesList[14].Trim();
            AdSettings.Instance.PinToStartReminderCaption = generalValuesList[15].Trim();
            AdSettings.Instance.PinToStartReminderBody = generalValuesList[16].Trim();

            // Enum.Parse accepts either a member name (case-sensitive) or a numeric string; a
            // numeric string not defined in the enum is still accepted.
            AdSettings.Instance.RateReminderType = (AdTypeEnum)Enum.Parse(typeof(AdTypeEnum), generalValuesList[17].Trim());
            AdSettings.Instance.MoreAppsReminderType = (AdTypeEnum)Enum.Parse(typeof(AdTypeEnum), generalValuesList[18].Trim());
            AdSettings.Instance.PinToStartReminderType = (AdTypeEnum)Enum.Parse(typeof(AdTypeEnum), generalValuesList[19].Trim());

            // A reminder is marked as shown when the server sends False, and a reminder already
            // marked stays marked. For example, server "False" gives true, while server "True"
            // with a stored false keeps it false.
            AdSettings.Instance.RateReminderIsAlreadyShowed = !Boolean.Parse(generalValuesList[20].Trim()) || AdSettings.Instance.RateReminderIsAlreadyShowed;
            AdSettings.Instance.MoreAppsReminderIsAlreadyShowed = !Boolean.Parse(generalValuesList[21].Trim()) || AdSettings.Instance.MoreAppsReminderIsAlreadyShowed;
            AdSettings.Instance.PinToStartReminderIsAlreadyShowed = !Boolean.Parse(generalValuesList[22].Trim()) || AdSettings.Instance.PinToStartReminderIsAlreadyShowed;

            AdSettings.Instance.RCAdInAppCountOnStart_Popup = Int32.Parse(generalValuesList[23].Trim());
            AdSettings.Instance.RCAdInAppCountOnRunTime_Popup = Int32.Parse(generalValuesList[24].Trim());
            AdSettings.Instance.RCAdInAppCountOnClose_Popup = Int32.Parse(generalValuesList[25].Trim());
            AdSettings.Instance.RCAdInAppCount_Banner = Int32.Parse(generalValuesList[26].Trim());
            AdSettings.Instance.RCAdInAppClickCount_Banner = Int32.Parse(generalValuesList[27].Trim());
            AdSettings.Instance.RCAdInAppCount_Tile = Int32.Parse(generalValuesList[28].Trim());
            AdSettings.Instance.RCAdInAppClickCount_Tile = Int32.Parse(generalValuesList[29].Trim());
            AdSettings.Instance.RCAdInAppCount_Toast = Int32.Parse(generalValuesList[30].Trim());
            AdSettings.Instance.RCAdInAppClickCount_Toast = Int32.Parse(generalValuesList[31].Trim());
            AdSettings.Instance.SelfPromotionChance = Int32.Parse(generalValuesList[32].Trim());
            AdSettings.Instance.ReferralAdId = generalValuesList[33].Trim();
            AdSettings.Instance.ReferralAdType = generalValuesList[34].Trim();

            AdSettings.Instance.RCAdInAppClickCountOnStart_Popup = Int32.Parse(generalValuesList[35].Trim());
            AdSettings.Instance.RCAdInAppClickCountOnRunTime_Popup = Int32.Parse(generalValuesList[36].Trim());
            AdSettings.Instance.RCAdInAppClickCountOnClose_Popup = Int32.Parse(generalValuesList[37].Trim());
            AdSettings.Instance.RCCount_Rating = Int32.Parse(generalValuesList[38].Trim());
            AdSettings.Instance.RCClickCount_Rating = Int32.Parse(generalValuesList[39].Trim());
            AdSettings.Instance.RateReminderId = Int32.Parse(generalValuesList[40].Trim());

            AdSettings.Instance.BuyType = (BuyTypeEnum)Enum.Parse(typeof(BuyTypeEnum), generalValuesList[41].Trim());

            // Field 42 looks like "a:1,b:2" and yields the pairs (a,1) and (b,2); empty items are
            // dropped. An item with no ':' value, such as "a:", has no index 1 and throws.
            var configParams =
                generalValuesList[42].Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(
                    p => new KeyValuePair<string, string>(p.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim(), p.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[1].Trim())).ToArray();
            // Clearing first makes the stored parameters mirror only the latest reply, rather than
            // piling up across runs.
            AdSettings.Instance.ConfigParams.Clear();
            foreach (var param in configParams)
            {
                AdSettings.Instance.ConfigParams.Add(param.Key, param.Value);
            }

            // Field 43 arrives URL-encoded; for example, "%2F" becomes "/".
            AdSettings.Instance.SoddUrl = WebUtility.UrlDecode(generalValuesList[43].Trim());
            var bannerMessageBoxValuesList = bannerMessageBoxValues.Split(';');
            AdSettings.Instance.BannerRemoveAdCaption = bannerMessageBoxValuesList[0].Trim();
            AdSettings.Instance.BannerRemoveAdBody = bannerMessageBoxValuesList[1].Trim();
            // The tile line needs six fields: allowed count, timeout, title, the auto-delete flag,
            // and the rate and more-apps titles.
            var tileValuesList = tileValues.Split(';');
            AdSettings.Instance.TileAdCountAllowed = Int32.Parse(tileValuesList[0].Trim());
            AdSettings.Instance.TileAdTimeoutInMunutes = Int32.Parse(tileValuesList[1].Trim());
            AdSettings.Instance.TileAdTitle = tileValuesList[2].Trim();
            AdSettings.Instance.TileAutoDelete = Boolean.Parse(tileValuesList[3].Trim());
            AdSettings.Instance.TileRateTitle = tileValuesList[4].Trim();
            AdSettings.Instance.TileMoreAppsTitle = tileValuesList[5].Trim();

            // Splitting on both '\n' and '\r' with empty entries removed handles CRLF or LF
            // endings and skips blank lines, so each remaining line is one promo record.
            AdSettings.Instance.BannerAppsToPromo = ParseBannerAppToPromo(csvLines[1].Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries));
            var csvPopup1Lines = csvLines[2].Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            var csvPopup2Lines = csvLines[3].Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            var csvPopup3Lines = csvLines[4].Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            // The three popup lists replace the entries for their PopupEnum keys, leaving any
            // other keys in the map untouched.
            AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnStart] = ParsePopupAppToPromo(csvPopup1Lines);
            AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnRunTime] = ParsePopupAppToPromo(csvPopup2Lines);
            AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnClose] = ParsePopupAppToPromo(csvPopup3Lines);

            AdSettings.Instance.TileAppsToPromo = ParseTileAppToPromo(csvLines[5].Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries));

            // Installed and every value above are persisted together here, so a reply that fails
            // partway never saves Installed as true.
            AdSettings.Instance.Installed = true;
            AdSettings.Save();
        }

        private static List<AppToPromo> ParseBannerAppToPromo(string[] lines)
        {
            // Each banner line needs at least 22 ';' fields; indices 12 to 14 are skipped. An
            // empty hour field gives null and any other value must be an integer. The Ad just
            // filled in from the general values is passed along with the list to
            // MatchHelper.OrderAndFilter.
            return MatchHelper.OrderAndFilter(lines.Select(line => new AppToPromo
            {
                Id = Int64.Parse(line.Split(';')[0]),
                Title = line.Split(';')[1].Trim(),
                AppGuid = line.Split(';')[2].Trim(),
                AdDifference = Int64.Parse(line.Split(';')[3].Trim()),
                AppCategoryTitle = line.Split(';')[4].Trim(),
                Keywords = line.Split(';')[5].Trim(),
                UseImage1 = Boolean.Parse(line.Split(';')[6].Trim()),
                UseImage2 = Boolean.Parse(line.Split(';')[7].Trim()),
                Text1 = line.Split(';')[8].Trim(),
                Text2 = line.Split(';')[9].Trim(),
                Text3 = line.Split(';')[10].Trim(),
                Text4 = line.Split(';')[11].Trim(),
                Url = line.Split(';')[15].Trim(),
                FromHour = string.IsNullOrEmpty(line.Split(';')[16].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[16].Trim()),
                ToHour = string.IsNullOrEmpty(line.Split(';')[17].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[17].Trim()),
                Image1Position = Int32.Parse(line.Split(';')[18].Trim()),
                Image2Position = Int32.Parse(line.Split(';')[19].Trim()),
                PhoneNumber = line.Split(';')[20].Trim(),
                MakeCall = Boolean.Parse(line.Split(';')[21].Trim()),
            }).ToList(), AdSettings.Instance.Ad);
        }

        private static List<AppToPromo> ParsePopupAppToPromo(string[] lines)
        {
            // Popup lines use a shorter layout of at least 16 fields, with the message-box caption
            // and body at 6 and 7. Indices 8 to 10 are skipped and the hours sit at 12 and 13.
            return MatchHelper.OrderAndFilter(lines.Select(line => new AppToPromo
            {
                Id = Int64.Parse(line.Split(';')[0]),
                Title = line.Split(';')[1].Trim(),
                AppGuid = line.Split(';')[2].Trim(),
                AdDifference = Int64.Parse(line.Split(';')[3].Trim()),
                AppCategoryTitle = line.Split(';')[4].Trim(),
                Keywords = line.Split(';')[5].Trim(),
                MessageBoxCaption = line.Split(';')[6].Trim(),
                MessageBoxBody = line.Split(';')[7].Trim(),
                Url = line.Split(';')[11].Trim(),
                FromHour = String.IsNullOrEmpty(line.Split(';')[12].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[12].Trim()),
                ToHour = String.IsNullOrEmpty(line.Split(';')[13].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[13].Trim()),
                PhoneNumber = line.Split(';')[14].Trim(),
                MakeCall = Boolean.Parse(line.Split(';')[15].Trim()),
            }).ToList(), AdSettings.Instance.Ad);
        }

        private static List<AppToPromo> ParseTileAppToPromo(string[] lines)
        {
            // Tile lines need at least 12 fields. Index 6 is skipped, Url is at 7 and the hours
            // are at 8 and 9, with empty meaning null.
            return MatchHelper.OrderAndFilter(lines.Select(line => new AppToPromo
            {
                Id = Int64.Parse(line.Split(';')[0]),
                Title = line.Split(';')[1].Trim(),
                AppGuid = line.Split(';')[2].Trim(),
                AdDifference = Int64.Parse(line.Split(';')[3].Trim()),
                AppCategoryTitle = line.Split(';')[4].Trim(),
                Keywords = line.Split(';')[5].Trim(),
                Url = line.Split(';')[7].Trim(),
                FromHour = String.IsNullOrEmpty(line.Split(';')[8].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[8].Trim()),
                ToHour = String.IsNullOrEmpty(line.Split(';')[9].Trim()) ? null : (int?)Int32.Parse(line.Split(';')[9].Trim()),
                PhoneNumber = line.Split(';')[10].Trim(),
                MakeCall = Boolean.Parse(line.Split(';')[11].Trim()),
            }).ToList(), AdSettings.Instance.Ad);
        }
    }
}
