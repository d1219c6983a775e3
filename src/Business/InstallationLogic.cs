/*
 * Asks the promo server, once per process, how many other apps are installed for this device, and
 * records a positive count in the ad settings. OtherAppInstalledCount builds the request from the
 * app id and the hardware id, awaits the text reply and passes it to ProcessResponse, which parses
 * it, updates AdSettings and raises Done.
 */
using System;
using System.Net;
using System.Net.Http;
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa.Business
{
    class InstallationLogic
    {
        static bool _alreadyRun;

         public static event EventHandler Done;

         public static int Result { get; private set; }

        internal static async void OtherAppInstalledCount()
        {
            // Run it only if not run previously per program life time
            if (_alreadyRun)
                return;
            // The flag is set before the request, so a failed request is not retried while the
            // program runs.
            _alreadyRun = true;
            try
            {

                var udid = DeviceHelper.GetHardwareId();
                // The nocache parameter carries a random value, so repeated calls produce distinct
                // URLs.
                var requestUri = string.Format(Config.PromoMeServerUrl + "v3.0/OtherAppInstalledCount.aspx?appguid={0}&udid={1}&udih={2}&nocache={3}",
                    WebUtility.UrlEncode(AppHelper.GetAppId().ToLower()),
                    WebUtility.UrlEncode(udid),
                    udid.GetHashCode(),
                    RandomHelper.GetInt(1000000));

                var httpClient = new HttpClient();
                // Any failure here, such as a network error, lands in the empty catch, so
                // ProcessResponse is skipped and Done is never raised.
                var result = await httpClient.GetStringAsync(new Uri(requestUri));

                ProcessResponse(result);
            }
            catch (Exception)
            {
            }
        }

        static void ProcessResponse(string result)
        {
            try
            {
                // A reply that is not a number throws and is swallowed, Result keeps its previous
                // value, and Done is still raised below.
                Result = Int32.Parse(result);
                if (Result > 0)
                {
                    AdSettings.Instance.OtherAppInstalled = true;
                    // Math.Max keeps the stored count from going down: with 5 stored, a reply of 3
                    // keeps 5, and a reply of 7 stores 7.
                    AdSettings.Instance.OtherAppInstalledCount = Math.Max(Result,AdSettings.Instance.OtherAppInstalledCount);
                    AdSettings.Save();
                }
            }
            catch (Exception)
            {
            }

            if(Done!=null)
                Done(null,null);
        }
    }
}
