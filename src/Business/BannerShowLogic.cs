/*
 * Runs a rotating promotional banner. Run loops until stopped or disabled, and each pass picks one
 * promotion and passes it to ShowAd. ShowAd publishes two sides of images and text through
 * UpdateContent, pausing after each side. Promotions are chosen in this order: the stored ad when
 * ShowSelf is set, then a random chance of self-promotion, then the next unshown app from the
 * filtered banner list. Tap reads the BannerClickedUri and CurrentAppToPromo that ShowAd last
 * stored, and Stop and Disable clear both.
 */
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.Linq;
using System.Net.Http;
using Windows.System;

namespace GarlaZa.Business
{
  internal class BannerShowLogic
  {
    #region Constructor

    /// <summary>
    /// Builds the shared fallback promotions once for all instances. The info link and wording
    /// depend on the device; on a phone, for example, Text1 reads "Are you Windows Phone
    /// developer?".
    /// </summary>
    static BannerShowLogic()
    {
      _nullApp = new AppToPromo {Text1 = "This is last banner :-)", Text2 = "", Text3 = "This is last", Text4 = "banner :-)" };

      _infoUri = new Uri(DeviceHelper.IsWindowsPhone() ? "http://promoapps.example/info.aspx?video=WP_Banner" : "http://promoapps.example/info.aspx?video=Win_Banner");
      var appType = DeviceHelper.IsWindowsPhone() ? "Windows Phone" : "Windows";
      _selfPromoApp = new AppToPromo { Text1 = string.Format("Are you {0} developer?", appType), Text2 = "Tap to promote your apps for free", Text3 = "Here is a simple way to make your", Text4 = string.Format("{0} apps much more popular.", appType) };
    }
    #endregion // Constructor

    #region Public

    internal string[] Texts { get; set; }
    internal string ImageUrl { get; set; }
    internal int ImagePosition { get; set; }
    internal bool IsStopped { get; set; }
    internal bool IsDisabled { get; set; }
    internal EventHandler UpdateContent;

    /// <summary>
    /// ShowAd replaces this on each display. Stop and Disable set it to null, so Tap on a promotion
    /// without a target then does nothing.
    /// </summary>
    internal Uri BannerClickedUri = new Uri("http://promoapps.example/info.aspx?video=WP_Banner");
    internal AppToPromo CurrentAppToPromo = new AppToPromo();

    internal void Run()
    {
      for (; ; )
      {
        // The flags are checked only here, so a pass already running still shows both of its
        // sides.
        if (IsStopped || IsDisabled) break;
        try
        {
          AppToPromo appToPromo;

          // ShowSelf wins outright. Otherwise a random draw is compared with SelfPromotionChance
          // scaled to parts per million; a chance of 5 gives the threshold 1000000*5/100 = 50000.
          if (AdSettings.Instance.ShowSelf)
          {
            // true self promotion
            AdSettings.Instance.BannerRunCount = AdSettings.Instance.BannerRunCount + 1;
            AdSettings.Save();
            appToPromo = AdSettings.Instance.Ad;

            // banner showed
            var bannerShowedUriBuilder = UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/Ad_BannerShowed.aspx", AdSettings.Instance,
              AdSettings.Instance.RCAdInAppCount_Banner, "externaladid", appToPromo.Id.ToString(), "brc", AdSettings.Instance.BannerRunCount.ToString());

            // banner clicked
            var bannerClickedUriBuilder = UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/Ad_BannerClicked.aspx", AdSettings.Instance,
              AdSettings.Instance.RCAdInAppClickCount_Banner, "externaladid", appToPromo.Id.ToString(), "brc", AdSettings.Instance.BannerRunCount.ToString());

            // If Installed is false, an error text is shown with no click target and no server
            // logging.
            if (AdSettings.Instance.Installed)
            {
              ShowAd(bannerShowedUriBuilder.Uri, bannerClickedUriBuilder.Uri, appToPromo, true);
            }
            else
            {
              var nullApp = new AppToPromo { Text1 = "No data found related to AdId", Text2 = "or network error" };
              ShowAd(null, null, nullApp, false);
            }
          }
          else if (RandomHelper.GetInt(1000000) < 1000000 * AdSettings.Instance.SelfPromotionChance / 100)
          {
            // self promotion
            ShowAd(null, _infoUri, _selfPromoApp, false);
          }
          else
          {
            var appsToPromo = TimeHelper.Filter(AdSettings.Instance.BannerAppsToPromo);
            // Candidates are apps not yet shown whose Id is not in SuccessIds.
            var nonShowedApp = appsToPromo.Where(app => !app.AlreadyShowed && !AdSettings.Instance.SuccessIds.Contains(app.Id)).ToList();
            // If every filtered app has been shown, all flags are cleared. The new query drops the
            // SuccessIds test, so after a reset those apps can appear again.
            if (nonShowedApp.Count == 0 && appsToPromo.Count > 0)
            {
              // all are showed already, reset Showed flag
              foreach (var app in appsToPromo)
              {
                app.AlreadyShowed = false;
              }
              nonShowedApp = appsToPromo.Where(app => !app.AlreadyShowed).ToList();
            }

            if (nonShowedApp.Count > 0)
            {
              // found app
              var nextApp = nonShowedApp[0];
              // Marking the first candidate makes the next pass take the following one, so the
              // list is shown in order.
              nextApp.AlreadyShowed = true;

              AdSettings.Instance.BannerRunCount = AdSettings.Instance.BannerRunCount + 1;
              AdSettings.Save();
              // banner showed
              var bannerShowedUriBuilder = UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/Ad_BannerShowed.aspx", AdSettings.Instance,
                AdSettings.Instance.RCAdInAppCount_Banner, "externaladid", nextApp.Id.ToString(), "brc", AdSettings.Instance.BannerRunCount.ToString());

              // banner clicked
              var bannerClickedUriBuilder = UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/Ad_BannerClicked.aspx", AdSettings.Instance,
                AdSettings.Instance.RCAdInAppClickCount_Banner, "externaladid", nextApp.Id.ToString(), "brc", AdSettings.Instance.BannerRunCount.ToString());

              ShowAd(bannerShowedUriBuilder.Uri, bannerClickedUriBuilder.Uri, nextApp, true);
            }
            else
            {
              // no apps were found 
              ShowAd(null, _infoUri, _nullApp, false);
            }
          }
        }
        catch (Exception)
        {
          // Any failure waits one side's duration before the loop tries again.
          ThreadHelper.Sleep(TimeSpan.FromSeconds(Config.BannerOneSideSeconds));
        }
      }
    }

    internal void Tap()
    {
      // Apps with a target go through ShareLogic. Other promotions open BannerClickedUri in the
      // system launcher, such as the info page for self-promotion.
      if (CurrentAppToPromo.HasTarget)
      {
        try
        {
          if (Context.IsRCAdInAppClickCount_Banner)
          {
            var c = new HttpClient();
            // The request is neither awaited nor checked.
            c.GetAsync(BannerClickedUri);
          }
          ShareLogic.Show(CurrentAppToPromo.Id.ToString(), CurrentAppToPromo.Title, CurrentAppToPromo.AppGuid, CurrentAppToPromo.Url,
            CurrentAppToPromo.PhoneNumber, CurrentAppToPromo.MakeCall);
        }
        catch (Exception)
        {
        }
      }
      else if (BannerClickedUri != null)
      {
        Launcher.LaunchUriAsync(BannerClickedUri);
      }
    }

    /// <summary>
    /// Stop and Disable differ only in which flag they set.
    /// </summary>
    internal void Stop()
    {
      IsStopped = true;
      BannerClickedUri = null;
      CurrentAppToPromo = new AppToPromo();
    }

    internal void Disable()
    {
      IsDisabled = true;
      BannerClickedUri = null;
      CurrentAppToPromo = new AppToPromo();
    }

    internal void Info()
    {
      Launcher.LaunchUriAsync(_infoUri);
    }

    #endregion // Public

    #region Helpers

    /// <summary>
    /// Blocks the caller for two BannerOneSideSeconds intervals. It logs a display only when asked
    /// to, the banner is still running, and a URI is given.
    /// </summary>
    private void ShowAd(Uri bannerShowedUri, Uri bannerClickedUri, AppToPromo appToPromo, bool logOnServer)
    {
      if (logOnServer && !IsStopped && !IsDisabled && bannerShowedUri != null)
      {
        try
        {
          // show banner?
          // if yes, log on server
          if (Context.IsRCAdInAppCount_Banner)
          {
            HttpClient c = new HttpClient();
            c.GetAsync(bannerShowedUri);
          }
        }
        catch (Exception)
        {
        }
      }
      // These are stored before the content changes, so a tap during this display acts on this
      // promotion.
      BannerClickedUri = bannerClickedUri;
      CurrentAppToPromo = appToPromo;

      ImageUrl = appToPromo.Image1Url;
      ImagePosition = appToPromo.Image1Position;
      Texts = new string[] { appToPromo.Text1, appToPromo.Text2 };
      // Listeners read Texts, ImageUrl and ImagePosition when this event fires.
      UpdateContent(null, null);
      ThreadHelper.Sleep(TimeSpan.FromSeconds(Config.BannerOneSideSeconds));

      ImageUrl = appToPromo.Image2Url;
      ImagePosition = appToPromo.Image2Position;
      // The images always switch to the second set. The texts stay on Text1 and Text2 when Text3
      // and Text4 are both empty.
      if (!string.IsNullOrEmpty(appToPromo.Text3) || !string.IsNullOrEmpty(appToPromo.Text4))
      {
        Texts = new string[] { appToPromo.Text3, appToPromo.Text4 };
      }

      UpdateContent(null, null);
      ThreadHelper.Sleep(TimeSpan.FromSeconds(Config.BannerOneSideSeconds));
    }

    #endregion // Helpers

    /// <summary>
    /// These are set once in the static constructor and shared by every instance.
    /// </summary>
    private static Uri _infoUri;
    private static AppToPromo _selfPromoApp;
    private static AppToPromo _nullApp;
  }
}
