/*
 * Opens store or web pages through the system launcher: a store search for more apps, the app's
 * review page, and an ad's product page or link. Each call picks its URI form by device type and,
 * on phone, by whether the version string begins with '1'. Each call also swallows every
 * exception, so a failed launch never reaches the caller. ShowMoreApps and ShowReviewTask are
 * async void, so callers cannot await them, while Show returns a Task.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GarlaZa.Common;
using GarlaZa.Data;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;

namespace GarlaZa.Business
{
    class ShareLogic
    {
        /// <summary>
        /// The search keyword is the publisher title from the ad settings, and phone and other
        /// devices use different query parameter names for it.
        /// </summary>
        public async static void ShowMoreApps()
        {
            try
            {
                if (DeviceHelper.IsWindowsPhone())
                {
                    await Launcher.LaunchUriAsync(new Uri("ms-windows-store:search?keyword=" + Config.MoreAppsKeywords));
                }
                else
                {
                    await Launcher.LaunchUriAsync(new Uri("ms-windows-store:Search?query=" + Config.MoreAppsKeywords));
                }
            }
            catch (System.Exception)
            {
            }
        }

        public async static void ShowReviewTask()
        {
            try
            {
                if (DeviceHelper.IsWindowsPhone())
                {
                    // A version string starting with '1' uses the package family name form, and
                    // any other phone version uses the form keyed by the store app id.
                    if (VersionHelper.GetVersion().StartsWith("1"))
                    {
                        await Launcher.LaunchUriAsync(new Uri("ms-windows-store://REVIEW/?PFN=" + Windows.ApplicationModel.Package.Current.Id.FamilyName));
                    }
                    else
                    {
                        await Launcher.LaunchUriAsync(new Uri("ms-windows-store://reviewapp/?appid=" + Windows.ApplicationModel.Store.CurrentApp.AppId));
                    }
                }
                else
                {
                    await Launcher.LaunchUriAsync(new Uri("ms-windows-store://REVIEW/?PFN=" + Windows.ApplicationModel.Package.Current.Id.FamilyName));
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static void Buy()
        {
        }

        internal async static Task Show(string adId, string title, string appId,
            string url, string phoneNumber, bool makeCall)
        {
            try
            {
                // An app id takes precedence over a URL, and when both are null or empty nothing
                // is launched.
                if (!string.IsNullOrEmpty(appId))
                {
                    if (DeviceHelper.IsWindowsPhone())
                    {
                        if (VersionHelper.GetVersion().StartsWith("1"))
                        {
                            await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store://pdp/?PRODUCTID={0}", appId)));
                        }
                        else
                        {
                            await Launcher.LaunchUriAsync(new Uri(string.Format("https://www.microsoft.com/en-us/store/apps/appname/{0}", appId)));
                        }
                    }
                    else
                    {
                        await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store://pdp/?PRODUCTID={0}", appId)));
                    }
                }
                else if (!string.IsNullOrEmpty(url))
                {
                    // new Uri throws on a relative or malformed URL, and the empty catch below
                    // absorbs that.
                    await Launcher.LaunchUriAsync(new Uri(url));
                }
            }
            catch (System.Exception)
            { }
        }
    }
}
