/*
 * Reports a purchase to the promo server. RunIfRequired sends the report only for a paid feature
 * whose sent flag is still clear, then sets and saves that flag. Run itself sends the report every
 * time it is called, without awaiting the request.
 */
using System;
using System.Net.Http;
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa.Business
{
// ReSharper disable once InconsistentNaming
    public class PurchaseAddLogic
    {
        /// <summary>
        /// This stays null until the first Run, which sets it to false, so istest is sent as
        /// "False".
        /// </summary>
        static bool? _isEmulator;

        public static void RunIfRequired(bool paid, string featureName)
        {
            if (!paid || AdSettings.Instance.PurchaseAddedRequestSent) return;
            Run(featureName);
            // The flag is set whether or not the request succeeded, since Run neither awaits the
            // send nor lets errors out.
            AdSettings.Instance.PurchaseAddedRequestSent = true;
            AdSettings.Save();
        }

        public static void Run(string featureName)
        {
            try
            {
                if (!_isEmulator.HasValue)
                {
                    _isEmulator = false;
                }

                var builder = UriBuilderHelper.Create(
                    Config.PromoMeServerUrl + "v3.0/Ad_PurchaseAdded.aspx",
                    AdSettings.Instance,
                    100,
                    "fn", featureName,
                    "istest", _isEmulator.ToString());
                var httpClient = new HttpClient();
                httpClient.GetAsync(builder.Uri);
            }
// ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }
        }
    }
}
