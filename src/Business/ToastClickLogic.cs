/*
 * Handles a click on a toast ad by reporting it to the ad server when the toast click counter is
 * on, then opening the ad's store page or link through ShareLogic.Show.
 */
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.Net.Http;

namespace GarlaZa.Business
{
    class ToastClickLogic
    {
        internal static void Run2(string adId, string title, string appId, string url, string phoneNumber, bool makeCall, string toastRunCount)
        {
            try
            {
                if (Context.IsRCAdInAppClickCount_Toast)
                {
                    UriBuilder uriBuilder = UriBuilderHelper.Create(Config.LanteBexServerUrl + "v3.0/Ad_ToastClicked.aspx",
                                                                    AdSettings.Instance, AdSettings.Instance.RCAdInAppClickCount_Toast,
                                                                    "externaladid", adId,
                                                                    "trc", toastRunCount);

                    HttpClient client = new HttpClient();
                    // Unlike the tile click there is no tile to delete, and neither this request
                    // nor Show is awaited.
                    client.GetAsync(uriBuilder.Uri);
                }

                ShareLogic.Show(adId, title, appId, url, phoneNumber, makeCall);
            }
            catch (System.Exception)
            { }
        }
    }
}
