/*
 * Handles a click on a promo tile by reporting the click to the ad server when the tile click
 * counter is on, deleting the tile when auto-delete is on, then opening the ad's store page or
 * link through ShareLogic.Show.
 */
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.IO;
using System.Net.Http;
using Windows.Storage;
using Windows.Storage.Streams;

namespace GarlaZa.Business
{
    class TileClickLogic
    {
        internal static void Run2(string adId, string title, string appId, string url, string phoneNumber, bool makeCall, string tileRunCount, string uri)
        {
            try
            {
                if (Context.IsRCAdInAppClickCount_Tile)
                {
                    UriBuilder uriBuilder = UriBuilderHelper.Create(Config.LanteBexServerUrl + "v3.0/Ad_TileClicked.aspx",
                                                                    AdSettings.Instance, AdSettings.Instance.RCAdInAppClickCount_Tile,
                                                                    "externaladid", adId,
                                                                    "trc", tileRunCount);

                    HttpClient client = new HttpClient();
                    // The GET is not awaited, so the click handling goes on without waiting for
                    // the server's reply.
                    client.GetAsync(uriBuilder.Uri);
                }

                if (AdSettings.Instance.TileAutoDelete)
                {
                    ShellTileHelper.DeleteLast(uri);
                }

                // Show is not awaited either and catches its own exceptions, so the catch below
                // only sees failures from the steps above.
                ShareLogic.Show(adId, title, appId, url, phoneNumber, makeCall);
            }
            catch (System.Exception)
            { }
        }
    }
}
