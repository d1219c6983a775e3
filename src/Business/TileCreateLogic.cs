/*
 * Decides whether to pin a new promo tile and creates it. Run passes a chain of guards and picks
 * the first eligible app. It then records the run count and creation time in saved settings and
 * optionally reports the creation to the ad server. Only after that does it build the tile through
 * Create.
 */
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace GarlaZa.Business
{
    class TileCreateLogic
    {
        internal static void Run()
        {
            try
            {
                if (!AdSettings.Instance.Ad.IsTile)
                    return;

                // With TileAdCountAllowed at 3, runs at counts 0, 1 and 2 go on, and once the
                // count reaches 3 no further tiles are made.
                if (AdSettings.Instance.TileRunCount >= AdSettings.Instance.TileAdCountAllowed)
                    return;

                // With a timeout of 60 minutes, a tile created 45 minutes ago makes this return.
                if (DateTime.Now.Subtract(AdSettings.Instance.LastDateTileCreated).TotalMinutes < AdSettings.Instance.TileAdTimeoutInMunutes)
                    return;

                if (AdSettings.Instance.OtherAppInstalled)
                    return;

                // After the time filter, apps already shown or whose id is in SuccessIds are
                // dropped, and only the first remaining app is used.
                List<AppToPromo> apps = TimeHelper.Filter(AdSettings.Instance.TileAppsToPromo)
                    .Where(app => !app.AlreadyShowed && !AdSettings.Instance.SuccessIds.Contains(app.Id)).ToList();

                if (apps.Count > 0)
                {
                    AppToPromo appToPromo = apps[0];

                    appToPromo.AlreadyShowed = true;

                    AdSettings.Instance.TileRunCount++;
                    AdSettings.Instance.LastDateTileCreatedTicks = DateTime.Now.Ticks;
                    // Settings are saved before the report and the tile creation, so a failure in
                    // either still leaves the count and timestamp advanced.
                    AdSettings.Save();

                    // This inner catch keeps a failed report from stopping the tile creation
                    // below.
                    try
                    {
                        if (Context.IsRCAdInAppCount_Tile)
                        {
                            UriBuilder uriBuilder = UriBuilderHelper.Create(Config.LanteBexServerUrl + "v3.0/Ad_TileCreated.aspx",
                                                                            AdSettings.Instance, AdSettings.Instance.RCAdInAppCount_Tile,
                                                                            "externaladid", appToPromo.Id.ToString(),
                                                                            "trc", AdSettings.Instance.TileRunCount.ToString());

                            HttpClient client = new HttpClient();
                            client.GetAsync(uriBuilder.Uri);
                        }
                    }
                    catch (System.Exception) { }

                    Create(appToPromo);
                }
            }
            catch (System.Exception)
            { }
        }

        private static void Create(AppToPromo appToPromo)
        {
            string iconUri = "ms-appx:///GarlaZa/Images/StoreIcon.png";

            // Title, Url and PhoneNumber are URL-encoded so that spaces or '&' cannot split the
            // query. trc is the count after the increment in Run, so the first tile carries trc=1.
            string startupUri = string.Format("http://sample.site/ActionPage.xaml?type={0}&adid={1}&title={2}&appguid={3}&url={4}&phonenumber={5}&makecall={6}&trc={7}",
                "InstallIsRequired", appToPromo.Id, WebUtility.UrlEncode(appToPromo.Title), appToPromo.AppGuid, WebUtility.UrlEncode(appToPromo.Url),
                WebUtility.UrlEncode(appToPromo.PhoneNumber), appToPromo.MakeCall, AdSettings.Instance.TileRunCount);

            ShellTileHelper.Create(iconUri, AdSettings.Instance.TileAdTitle, startupUri);
        }
    }
}
