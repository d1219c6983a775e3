/*
 * Handles clicks on the two reminder tiles, rate and more apps. Both methods follow the same order
 * inside one catch that ignores failures. Each reports the click with rt set to the reminder kind,
 * deletes the tile if auto-delete is on, then opens the store.
 */
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.Net.Http;

namespace GarlaZa.Business
{
    class TileReminderClickLogic
    {
        internal static void RunRate2(string uri)
        {
            try
            {
                if (Context.IsRCAdInAppClickCount_Tile)
                {
                    UriBuilder uriBuilder = UriBuilderHelper.Create(Config.LanteBexServerUrl + "v3.0/Ad_TileReminderClicked.aspx",
                                                                    AdSettings.Instance, AdSettings.Instance.RCAdInAppClickCount_Tile,
                                                                    "rt", "rate");

                    HttpClient client = new HttpClient();
                    // Not awaited, so the tile deletion and the review launch go ahead at once.
                    client.GetAsync(uriBuilder.Uri);
                }

                if (AdSettings.Instance.TileAutoDelete)
                {
                    ShellTileHelper.DeleteLast(uri);
                }

                // ShowReviewTask is async void and catches its own exceptions, so nothing from the
                // launch reaches the catch here.
                ShareLogic.ShowReviewTask();
            }
            catch (System.Exception)
            { }
        }

        internal static void RunMoreApps2(string uri)
        {
            try
            {
                if (Context.IsRCAdInAppClickCount_Tile)
                {
                    UriBuilder uriBuilder = UriBuilderHelper.Create(Config.LanteBexServerUrl + "v3.0/Ad_TileReminderClicked.aspx",
                                                                    AdSettings.Instance, AdSettings.Instance.RCAdInAppClickCount_Tile,
                                                                    "rt", "moreapps");

                    HttpClient client = new HttpClient();
                    client.GetAsync(uriBuilder.Uri);
                }

                if (AdSettings.Instance.TileAutoDelete)
                {
                    ShellTileHelper.DeleteLast(uri);
                }

                // This path matches the rate path, except that rt is 'moreapps' and the store
                // search opens instead of the review page.
                ShareLogic.ShowMoreApps();
            }
            catch (System.Exception)
            { }
        }
    }
}
