/*
 * Wraps the Windows Store in-app purchase API so the app can check and buy product licenses. It
 * uses the store simulator when a debugger is attached and the live store otherwise. Init must run
 * first so that, in simulator mode, the simulator is loaded with product data before any license
 * query. The two-argument BuyProduct reads BuyType from AdSettings and picks one of three flows:
 * buy or exit, buy or rate the app, or buy or download a promoted app. Each flow ends in a
 * purchase attempt that records success through PurchaseAddLogic and AdSettings, then calls a
 * success or failure handler on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using GarlaZa.Data;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Store;
using Windows.Storage;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using GarlaZa.Common;
using Windows.UI.Core;

namespace GarlaZa.Business {
    /// <summary>
    /// Contains code for in-app purchase.
    /// </summary>
    public class InAppPurchaseLogic {
        /// <summary>
        /// Set once when the type is initialized, and every license query and purchase request
        /// below branches on it. A debugger attached after startup therefore does not switch the
        /// app to the simulator.
        /// </summary>
        private static bool _useSimulator = Debugger.IsAttached;

        /// <summary>
        /// Initializes object before using.
        /// Should be called in App.OnLaunched.
        /// </summary>
        public async static Task Init() {
            // Only the simulator needs this step, because the live CurrentApp reads product data
            // from the store. A purchase call in simulator mode before this reload finishes would
            // run against whatever state the simulator already held.
            if (_useSimulator) {
                // Our simulator can't use real product information. We provide it manually.
                // Emulate web service and read fake XML data from local folder.
                var folder = await Package.Current.InstalledLocation.GetFolderAsync(@"data");
                // GetFolderAsync and GetFileAsync throw if the data folder or the XML file is
                // missing from the package, and that exception passes out of Init to its caller.
                var file = await folder.GetFileAsync(@"in-app-purchase.xml");
                await CurrentAppSimulator.ReloadSimulatorAsync(file);
            }
        }

        // Acquire the correct LicenseInformation.
        // Prompt the user and request the purchase.
        // If the purchase succeeds:
        //   Enable features related to your application ad and/or notify the web service.
        public async static Task BuyProduct(string productId, string productName, EventHandler goodHandler, EventHandler badHandler) {
            // This is the same source the purchase request below uses, so rereading IsActive after
            // the request reflects the purchase just made.
            LicenseInformation licenseInformation = _useSimulator
                                                    ? CurrentAppSimulator.LicenseInformation
                                                    : CurrentApp.LicenseInformation;
            // The ProductLicenses indexer is keyed by product id, and that id must match the
            // product listing used by the store or the simulator.
            var alreadyBought = licenseInformation.ProductLicenses[productId].IsActive;
            if (!alreadyBought)
            {
                try
                {
                    // Fake or real!
                    if (_useSimulator)
                    {
                        // The second argument false asks for no receipt. The call's result is
                        // ignored, and success is judged only by rereading IsActive afterwards.
                        await CurrentAppSimulator.RequestProductPurchaseAsync(productId, false);
                    }
                    else
                    {
                        await CurrentApp.RequestProductPurchaseAsync(productId, false);
                    }
                    // IsActive is read again after the purchase UI returns. A cancelled purchase
                    // leaves it false without throwing, so cancels and errors both end in the
                    // failure branch below.
                    alreadyBought = licenseInformation.ProductLicenses[productId].IsActive;
                }
                    // The in-app purchase was not completed because it was cancelled or a payment error occurred.
                catch (Exception) {}

                // On success the purchase is recorded and the AdSettings flag is saved before the
                // dialog appears. An exit triggered later from goodHandler therefore cannot lose
                // the purchase.
                if (alreadyBought)
                {
                    PurchaseAddLogic.Run(productId);
                    AdSettings.Instance.AlreadyBought = true;
                    AdSettings.Save();
                    ShowMessage(string.Format("You bought '{0}'.", productName),
                                "Thank you",
                                goodHandler);
                }
                else
                {
                    // badHandler runs only after the user presses OK on this dialog, or at once if
                    // showing the dialog throws; ShowMessage handles both cases.
                    ShowMessage(string.Format("'{0}' was not purchased.", productName),
                                "Failed",
                                badHandler);
                }
            }
            else
            {
                // When the product is already owned, the flag is saved again so AdSettings matches
                // the license, and goodHandler runs with no dialog. RunAsync is not awaited, so
                // this method returns before the handler executes.
                AdSettings.Instance.AlreadyBought = true;
                AdSettings.Save();
                Window.Current.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                            () => {
                                if (goodHandler != null) {
                                    goodHandler(null, null);
                                }
                            });
            }
        }

        /// <summary>
        /// Works like BuyProduct with two differences. The request asks for a receipt (true), and a
        /// failed purchase calls badHandler on the dispatcher with no "not purchased" dialog,
        /// leaving any failure UI to the caller's handler.
        /// </summary>
        public async static Task BuyProduct2(string productId, string productName, EventHandler goodHandler, EventHandler badHandler) {
            LicenseInformation licenseInformation = _useSimulator
                ? CurrentAppSimulator.LicenseInformation
                : CurrentApp.LicenseInformation;
            bool alreadyBought = licenseInformation.ProductLicenses[productId].IsActive;
            if (!alreadyBought) {
                try {
                    // Fake or real!
                    if (_useSimulator) {
                        await CurrentAppSimulator.RequestProductPurchaseAsync(productId, true);
                    }
                    else {
                        await CurrentApp.RequestProductPurchaseAsync(productId, true);
                    }
                    alreadyBought = licenseInformation.ProductLicenses[productId].IsActive;
                }
                    // The in-app purchase was not completed because it was cancelled or a payment error occurred.
                catch (Exception) {}
                // Success follows the same path as in BuyProduct: PurchaseAddLogic runs, the flag
                // is saved, then a thank-you dialog shows with goodHandler behind its OK button.
                if (alreadyBought)
                {
                    PurchaseAddLogic.Run(productId);
                    AdSettings.Instance.AlreadyBought = true;
                    AdSettings.Save();

                    ShowMessage(string.Format("You bought '{0}'.", productName), "Thank you", goodHandler);
                }
                else {
                    // Not awaited, so the handler runs later on the UI thread, after this method
                    // has completed.
                    Window.Current.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
                        if (badHandler != null) {
                            badHandler(null, null);
                        }
                    });
                }
            }
            else {
                AdSettings.Instance.AlreadyBought = true;
                AdSettings.Save();

                Window.Current.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
                    if (goodHandler != null) {
                        goodHandler(null, null);
                    }
                });
            }
        }

        // Displays a message to user:
        private static void ShowMessage(string message, string caption, EventHandler handler) {
            // Builds a dialog with a single OK button. handler runs when OK is chosen, or from the
            // catch below if ShowAsync throws. Handlers always receive a null sender and null
            // args.
            var msgDialog = new MessageDialog(message, caption);

            // Add commands and set their callbacks; buttons are displayed in the order added
            msgDialog.Commands.Add(new UICommand("OK", (command) => {
                // The handler is posted back to the dispatcher instead of being run inside the
                // command callback. It therefore executes after the dialog's command invocation
                // has returned.
                Window.Current.CoreWindow.Dispatcher.RunAsync(
                    CoreDispatcherPriority.Normal,
                    () => {
                        if (handler != null) {
                            handler(null, null);
                        }
                    });
            }));

            // Set the command that will be invoked by default
            msgDialog.DefaultCommandIndex = 0;

            // Set the command to be invoked when escape is pressed
            msgDialog.CancelCommandIndex = 1;

            // Show a message to the user.
            Window.Current.CoreWindow.Dispatcher.RunAsync(
                CoreDispatcherPriority.Normal,
                async () => {
                    // If ShowAsync throws, the handler still runs. The caller's flow then
                    // continues even though the user never saw the dialog or pressed OK.
                    try {
                        await msgDialog.ShowAsync();
                    }
                    catch (Exception) {
                        if (handler != null) {
                            handler(null, null);
                        }
                    }
                });
        }

        /// <summary>
        /// Returns true when the license is active, or when EnabledHelper.Enabled() returns false,
        /// whatever the store says. Example: with IsActive false and Enabled() false, the result is
        /// true, so every product counts as bought.
        /// </summary>
        public static bool AlreadyBought(string productId) {
            LicenseInformation licenseInformation = _useSimulator
                ? CurrentAppSimulator.LicenseInformation
                : CurrentApp.LicenseInformation;
            return licenseInformation.ProductLicenses[productId].IsActive || !Portable.Common.EnabledHelper.Enabled();
        }

        /// <summary>
        /// Entry point for purchase flows. Any BuyType other than the two values tested here falls
        /// through to BuyProductOrExit.
        /// </summary>
        public async static Task BuyProduct(string productId, string productName) {
            if (AdSettings.Instance.BuyType == BuyTypeEnum.BuyProductOrRateApp) {
                await BuyProductOrRateApp(productId, productName);
            }
            else if (AdSettings.Instance.BuyType == BuyTypeEnum.BuyProductOrDownloadOtherApp) {
                await BuyProductOrDownloadOtherApp(productId, productName);
            }
            else {
                await BuyProductOrExit(productId, productName);
            }
        }

        /// <summary>
        /// The failure handler exits the app, so declining the purchase ends the session. The
        /// success handler does nothing, because BuyProduct has already saved the purchase.
        /// </summary>
        private async static Task BuyProductOrExit(string productId, string productName) {
            await BuyProduct(productId, productName, (o, args) => { }, (o, args) => Application.Current.Exit());
        }

        /// <summary>
        /// Gathers candidate apps from the banner list, the three popup slots and the tile list in
        /// AdSettings. If all of them are empty, it falls back to buy-or-exit.
        /// </summary>
        private async static Task BuyProductOrDownloadOtherApp(string productId, string productName) {
            // Get the ‘best match’ other application.
            List<AppToPromo> list = new List<AppToPromo>(AdSettings.Instance.BannerAppsToPromo);
            list.AddRange(AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnStart]);
            list.AddRange(AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnRunTime]);
            list.AddRange(AdSettings.Instance.PopupAppsToPromo[PopupEnum.OnClose]);
            list.AddRange(AdSettings.Instance.TileAppsToPromo);
            // The app with the highest Match wins. OrderByDescending is stable, so a tie goes to
            // the app that comes first in the concatenation order above; for example, a banner app
            // with Match 5 beats a tile app with Match 5.
            var appToPromo = list.OrderByDescending(a => a.Match).FirstOrDefault();
            if (appToPromo != null)
            {
                // Uses BuyProduct2 so that a failed purchase shows no "not purchased" dialog. This
                // failure handler instead offers the user a choice between buying and downloading
                // another app.
                await BuyProduct2(productId, productName, (o, args) => { },
                            (o, args) => {
#pragma warning disable 4014
                                Window.Current.CoreWindow.Dispatcher.RunAsync(
                                    CoreDispatcherPriority.Normal,
                                    async () => {
                                        string result =
                                            await
                                                System.Windows.MessageBox.ShowAsync(
                                                    string.Format(
                                                        "We worked hard to write this application for you. Please reward us for our work. You can do this using one of the following ways:\r\n"
                                                        +
                                                        "1) buy ‘{0}’;\r\n"
                                                        +
                                                        "2) download other application from our partner (and ‘{1}’ will become free for you).",
                                                        productName,
                                                        productName),
                                                    string.Format("Please buy '{0}'", productName),
                                                    new[] { "Buy", "Download other app" });
                                        // "Buy" restarts the whole flow, including choosing the
                                        // promoted app again, and is not awaited. "Exit" closes
                                        // the app. Any other result, including the "Download other
                                        // app" button, takes the download path.
                                        switch (result) {
                                            case "Buy":
                                                // Resubmit i-a-p.
                                                BuyProductOrDownloadOtherApp(productId, productName);
                                                break;
                                            case "Exit":
                                                Application.Current.Exit();
                                                break;
                                            default:
                                                // Download other app.
                                                try {
                                                    // Ping server.
                                                    UriBuilder uriBuilder = UriBuilderHelper.Create(
                                                        Config.PromoMeServerUrl + "v3.0/Ad_DownloadOtherClicked.aspx",
                                                        AdSettings.Instance,
                                                        100,
                                                        "externaladid", appToPromo.Id.ToString());
                                                    // The ping request is started without awaiting its
                                                    // response, so the flow moves on to ShareLogic at
                                                    // once.
                                                    new System.Net.Http.HttpClient().GetAsync(uriBuilder.Uri);
                                                } catch (Exception) {
                                                    // Do nothing if web service is down.
                                                }
                                                // Once the promoted app has been shown, the app
                                                // exits. Unlike the rate path, this path does not
                                                // set AlreadyBought.
                                                await ShareLogic.Show(appToPromo.Id.ToString(), appToPromo.Title, appToPromo.AppGuid, appToPromo.Url, appToPromo.PhoneNumber, appToPromo.MakeCall);
                                                Application.Current.Exit();
                                                break;
                                        }
                                    });
#pragma warning restore 4014
                            });
            }
            else {
                await BuyProductOrExit(productId, productName);
            }
        }

        #region Buy or rate us

        /// <summary>
        /// Follows the same pattern as the download flow but with one fixed offer. After a failed
        /// purchase, a dialog with a 20-second TimeSpan argument offers to buy or to rate five
        /// stars.
        /// </summary>
        private async static Task BuyProductOrRateApp(string productId, string productName) {
            await BuyProduct2(productId, productName, (o, args) => { },
                                               (o, args) => {
#pragma warning disable 4014
                                                   Window.Current.CoreWindow.Dispatcher.RunAsync(
                                                       CoreDispatcherPriority.Normal,
                                                       async () => {
                                                           string result =
                                                               await
                                                                   System.Windows.MessageBox.ShowAsync(
                                                                       "Trial has now expired. But we have time-limited offer for you. Rate us 5 stars and get this app for free.",
                                                                       "Rate us 5 stars",
                                                                       TimeSpan.FromSeconds(20),
                                                                       new[] { "Buy", "Rate 5 stars" });
                                                           // "Buy" restarts this flow without awaiting it, and
                                                           // "Exit" closes the app. Any other result is treated
                                                           // as agreeing to rate.
                                                           switch (result) {
                                                               case "Buy":
                                                                   BuyProductOrRateApp(productId, productName);
                                                                   break;
                                                               case "Exit":
                                                                   Application.Current.Exit();
                                                                   break;
                                                               default:
                                                                   // Rate us five stars.
                                                                   try {
                                                                       // Ping server.
                                                                       var uriBuilder = UriBuilderHelper.Create(
                                                                           Config.PromoMeServerUrl + "v3.0/Ad_RatingClicked.aspx",
                                                                           AdSettings.Instance,
                                                                           100);
                                                                       new System.Net.Http.HttpClient().GetAsync(uriBuilder.Uri);
                                                                   } catch (Exception) {
                                                                       // Do nothing if web service is down.
                                                                   }
                                                                   // Choosing to rate unlocks the product: the flag is
                                                                   // saved before the review task opens, with no store
                                                                   // license involved. After this, AlreadyBought in
                                                                   // AdSettings can be true while the store license
                                                                   // stays inactive.
                                                                   AdSettings.Instance.AlreadyBought = true;
                                                                   AdSettings.Save();
                                                                   ShareLogic.ShowReviewTask();
                                                                   break;
                                                           }
                                                       });
#pragma warning restore 4014
                                               });
        }

        #endregion
    }
}
