/*
 * Decides whether to show a promotional popup for a start, run-time or close trigger and, if so,
 * which app to promote. Run exits early when that trigger is disabled in AdSettings.Instance.Ad,
 * or when another app was already detected as installed. Otherwise it either shows a developer
 * self-promotion dialog by random chance, or picks the first eligible app from the trigger's list.
 * For a picked app it marks the app shown, increments and saves PopupRunCount, and may report the
 * impression to the server. It then asks the user through a message box and, on acceptance, may
 * report the click and hands the app to ShareLogic.Show. Every exception is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Windows.System;
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa.Business
{
    class PopupShowLogic
    {
        /// <summary>
        /// The URI is chosen once by platform in the static constructor and opened only when the
        /// developer self-promotion dialog is accepted.
        /// </summary>
        static readonly Uri _infoUri ;

        static PopupShowLogic()
        {
            _infoUri = new Uri(
                DeviceHelper.IsWindowsPhone()?"http://promo-site.example/info.aspx?video=WP_Popup":"http://promo-site.example/info.aspx?video=Win_Popup");

        }
        

        internal static async void Run(PopupEnum popup)
        {
            try
            {
                // Each trigger has its own enable switch, and a disabled trigger shows nothing at
                // all, not even self-promotion.
                if (popup == PopupEnum.OnStart && !AdSettings.Instance.Ad.IsOnStartPopup)
                    return;
                if (popup == PopupEnum.OnRunTime && !AdSettings.Instance.Ad.IsOnRunTimePopup)
                    return;
                if (popup == PopupEnum.OnClose && !AdSettings.Instance.Ad.IsOnClosePopup)
                    return;

                // InstallationLogic sets OtherAppInstalled when the server reports a positive
                // count; from then on no popup is shown.
                if (AdSettings.Instance.OtherAppInstalled)
                    return;

                // self promotion machanism which selfpromote our other dev applications
                if (RandomHelper.GetInt(1000000) < 1000000*AdSettings.Instance.SelfPromotionChance/100)
                {
                    // This branch runs when the random value is below
                    // 1000000*SelfPromotionChance/100; for example, a chance of 5 gives a
                    // threshold of 50000.
                    var os = DeviceHelper.IsWindowsPhone() ? "Windows Phone" : "Windows";
                    var result = await System.Windows.MessageBox.ShowAsync(
                            string.Format("Here is a simple way to make your {0} apps much more popular.", os), string.Format("Are you {0} developer?", os),
                           System.Windows.MessageBoxButton.OKCancel);

                    if (result == System.Windows.MessageBoxResult.OK)
                        Launcher.LaunchUriAsync(_infoUri);
                    return;
                }

                // Candidates are the trigger's list after TimeHelper.Filter, minus apps already
                // shown and apps whose Id is in SuccessIds. Only the first survivor is used, so
                // list order sets priority.
                List<AppToPromo> appToPromos = TimeHelper.Filter(AdSettings.Instance.PopupAppsToPromo[popup]).Where(app =>
                    !app.AlreadyShowed &&
                    !AdSettings.Instance.SuccessIds.Contains(app.Id)).ToList();

                if (appToPromos.Count <= 0)
                    return;

                AppToPromo appToPromo = appToPromos[0];
                // AlreadyShowed is set before the dialog, so the app is not offered again even if
                // the user cancels.
                appToPromo.AlreadyShowed = true;

// ReSharper disable once AccessToStaticMemberViaDerivedType
                AdSettings.Instance.PopupRunCount++;
                AdSettings.Save();


                try
                {
                    // The defaults are no request and a count of 100. Each trigger's Context flag
                    // decides whether to report, and its AdSettings count is passed to
                    // UriBuilderHelper.Create.
                    var doRequest = false;
                    var requestCount = 100;
                    if (popup == PopupEnum.OnStart)
                    {
                        doRequest = Context.IsRCAdInAppCountOnStart_Popup;
                        requestCount = AdSettings.Instance.RCAdInAppCountOnStart_Popup;
                    }
                    if (popup == PopupEnum.OnRunTime)
                    {
                        doRequest = Context.IsRCAdInAppCountOnRunTime_Popup;
                        requestCount = AdSettings.Instance.RCAdInAppCountOnRunTime_Popup;
                    }
                    if (popup == PopupEnum.OnClose)
                    {
                        doRequest = Context.IsRCAdInAppCountOnClose_Popup;
                        requestCount = AdSettings.Instance.RCAdInAppCountOnClose_Popup;
                    }
                    if (doRequest)
                    {
                        var halfUriString =
                            Config.PromoMeServerUrl +
                            "v3.0/Ad_PopupShowed.aspx";
                        var builder = UriBuilderHelper.Create(halfUriString, AdSettings.Instance, requestCount,
                            "externaladid", appToPromo.Id.ToString(),
                            "popup", popup.ToString(),
                            "prc", AdSettings.Instance.PopupRunCount.ToString());
                        var httpClient = new HttpClient();
                        // The GetAsync task is not awaited, so its failures never reach this catch
                        // and the popup goes ahead at once.
                        httpClient.GetAsync(builder.Uri);
                    }
                }
// ReSharper disable once EmptyGeneralCatchClause
                catch (Exception)
                {
                }


                var show = true;

                // The condition is true when a caption exists or when the body is empty; only a
                // body without a caption skips the dialog and promotes the app directly.
                if (!string.IsNullOrEmpty(appToPromo.MessageBoxCaption) || string.IsNullOrEmpty(appToPromo.MessageBoxBody))
                {
                    var messageBody = SpinHelper.Apply(appToPromo.MessageBoxBody);
                    var messageCaption = SpinHelper.Apply(appToPromo.MessageBoxCaption);
                    var result = await System.Windows.MessageBox.ShowAsync(
                        messageBody, messageCaption, 
                        System.Windows.MessageBoxButton.OKCancel);

                    // Only Cancel suppresses the promotion; any other result counts as acceptance.
                    if (result == System.Windows.MessageBoxResult.Cancel)
                        show = false;
                }

                if (show)
                {
                    try
                    {
                        // This uses the same per-trigger selection as the impression report above,
                        // but with the click flags and counts.
                        var doRequest = false;
                        var requestCount = 100;
                        if (popup == PopupEnum.OnStart)
                        {
                            doRequest = Context.IsRCAdInAppClickCountOnStart_Popup;
                            requestCount = AdSettings.Instance.RCAdInAppClickCountOnStart_Popup;
                        }
                        if (popup == PopupEnum.OnRunTime)
                        {
                            doRequest = Context.IsRCAdInAppClickCountOnRunTime_Popup;
                            requestCount = AdSettings.Instance.RCAdInAppClickCountOnRunTime_Popup;
                        }
                        if (popup == PopupEnum.OnClose)
                        {
                            doRequest = Context.IsRCAdInAppClickCountOnClose_Popup;
                            requestCount = AdSettings.Instance.RCAdInAppClickCountOnClose_Popup;
                        }
                        if (doRequest)
                        {
                            var halfUriString =
                                Config.PromoMeServerUrl +
                                "v3.0/Ad_PopupClicked.aspx";
                            var builder = UriBuilderHelper.Create(halfUriString, AdSettings.Instance, requestCount,
                                "externaladid", appToPromo.Id.ToString(),
                                "popup", popup.ToString(),
                                "prc", AdSettings.Instance.PopupRunCount.ToString());
                            var httpClient = new HttpClient();
                            httpClient.GetAsync(builder.Uri);
                        }
                    }
// ReSharper disable once EmptyGeneralCatchClause
                    catch (Exception)
                    {
                    }

                    // This runs even when the click report threw, because that report has its own
                    // catch.
                    ShareLogic.Show(appToPromo.Id.ToString(), appToPromo.Title, appToPromo.AppGuid, appToPromo.Url, appToPromo.PhoneNumber, appToPromo.MakeCall);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
