// Stand-in for the ad server: a small console program on http://127.0.0.1:PORT/ that composes the
// answers to the library's v3.0/*.aspx requests from promo-data.json beside it, and prints every
// report it gets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace PromoServer
{
    public static class Server
    {
        // The fields of each line and row of Ad_Install.aspx, in order; "-" is a field the library skips.
        private const string GeneralFields = "Id Title AppGuid PublisherTitle AppCategoryTitle Keywords IsBanner IsOnStartPopup IsOnRunTimePopup IsOnClosePopup IsTile "
            + "RateReminderCaption RateReminderBody MoreAppsReminderCaption MoreAppsReminderBody PinToStartReminderCaption PinToStartReminderBody "
            + "RateReminderType MoreAppsReminderType PinToStartReminderType RateReminderEnabled MoreAppsReminderEnabled PinToStartReminderEnabled "
            + "RCAdInAppCountOnStart_Popup RCAdInAppCountOnRunTime_Popup RCAdInAppCountOnClose_Popup RCAdInAppCount_Banner RCAdInAppClickCount_Banner "
            + "RCAdInAppCount_Tile RCAdInAppClickCount_Tile RCAdInAppCount_Toast RCAdInAppClickCount_Toast SelfPromotionChance ReferralAdId ReferralAdType "
            + "RCAdInAppClickCountOnStart_Popup RCAdInAppClickCountOnRunTime_Popup RCAdInAppClickCountOnClose_Popup RCCount_Rating RCClickCount_Rating "
            + "RateReminderId BuyType ConfigParams SoddUrl";
        private const string BannerMessageFields = "BannerRemoveAdCaption BannerRemoveAdBody";
        private const string TileSettingFields = "TileAdCountAllowed TileAdTimeoutInMunutes TileAdTitle TileAutoDelete TileRateTitle TileMoreAppsTitle";
        private const string BannerFields = "Id Title AppGuid AdDifference AppCategoryTitle Keywords UseImage1 UseImage2 Text1 Text2 Text3 Text4 - - - Url FromHour ToHour Image1Position Image2Position PhoneNumber MakeCall";
        private const string PopupFields = "Id Title AppGuid AdDifference AppCategoryTitle Keywords MessageBoxCaption MessageBoxBody - - - Url FromHour ToHour PhoneNumber MakeCall";
        private const string TileFields = "Id Title AppGuid AdDifference AppCategoryTitle Keywords - Url FromHour ToHour PhoneNumber MakeCall";

        private static PromoData _data;

        // The app ids each device has installed, by device id.
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> Installs = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>();

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("[server] listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Reads the data file and answers requests on a background thread.
        /// </summary>
        public static void Start(int port)
        {
            _data = JsonSerializer.Deserialize<PromoData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "promo-data.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var page = Path.GetFileName(context.Request.Url.AbsolutePath);
            string body = "";
            if (page == "Ad_Install.aspx")
                body = Install(query["adid"], query["deviceid"]);
            else if (page == "OtherAppInstalledCount.aspx")
                body = OtherAppInstalledCount(query["appguid"], query["udid"]);
            else
                Console.WriteLine("[server] " + context.Request.Url.PathAndQuery);
            context.Response.StatusCode = body == null ? 404 : 200;
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// App adId's own fields and the account's settings, then every other app as a row of each
        /// section it is placed in: banners, the three popups, tiles. Null for an unknown app.
        /// </summary>
        internal static string Install(string adId, string deviceId)
        {
            var app = _data.Apps.FirstOrDefault(a => a["Id"] == adId);
            if (app == null)
                return null;
            Installs.GetOrAdd(deviceId ?? "", _ => new ConcurrentDictionary<string, bool>())[adId] = true;
            var others = _data.Apps.Where(a => a != app).ToList();
            var sections = new[] { "Banner", "OnStart", "OnRunTime", "OnClose", "Tile" }.Select(placement =>
                string.Join("\r\n", others.Where(a => Value(a, "Placements").Split(' ').Contains(placement))
                    .Select(a => Line(a, placement == "Banner" ? BannerFields : placement == "Tile" ? TileFields : PopupFields))));
            var general = string.Join("\r\n", Line(app, GeneralFields), Line(app, BannerMessageFields), "", Line(app, TileSettingFields));
            return general + "=" + string.Join("=", sections);
        }

        /// <summary>
        /// How many apps other than appGuid the device has installed.
        /// </summary>
        private static string OtherAppInstalledCount(string appGuid, string deviceId)
        {
            ConcurrentDictionary<string, bool> installed;
            if (!Installs.TryGetValue(deviceId ?? "", out installed))
                return "0";
            return _data.Apps.Count(a => installed.ContainsKey(a["Id"]) && !string.Equals(Value(a, "AppGuid"), appGuid, StringComparison.OrdinalIgnoreCase)).ToString();
        }

        private static string Line(Dictionary<string, string> app, string fields)
        {
            return string.Join(";", fields.Split(' ').Select(field => field == "SoddUrl" ? WebUtility.UrlEncode(Value(app, field)) : Value(app, field)));
        }

        private static string Value(Dictionary<string, string> app, string field)
        {
            string value;
            return app.TryGetValue(field, out value) || _data.Settings.TryGetValue(field, out value) || _data.AppDefaults.TryGetValue(field, out value) ? value : "";
        }

        private sealed class PromoData
        {
            public Dictionary<string, string> Settings { get; set; }
            public Dictionary<string, string> AppDefaults { get; set; }
            public List<Dictionary<string, string>> Apps { get; set; }
        }
    }
}
