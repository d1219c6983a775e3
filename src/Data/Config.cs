using GarlaZa.Common;

namespace GarlaZa.Data
{
    /// <summary>
    /// Ad placement kinds; the popup members mirror the three PopupEnum moments.
    /// </summary>
    public enum AdTypeEnum
    {
        /// <summary>
        /// Banner
        /// </summary>
        Banner,

        /// <summary>
        /// Popup - is showed on start
        /// </summary>
        PopupOnStart,

        /// <summary>
        /// Popup - is showed on background task
        /// </summary>
        PopupOnRunTime,

        /// <summary>
        /// Popup - is showed on application close
        /// </summary>
        PopupOnClose,

        /// <summary>
        /// Primary tile
        /// </summary>
        Tile,

        /// <summary>
        /// Toast notification
        /// </summary>
        Toast,

        /// <summary>
        /// It's defined by owner
        /// </summary>
        Custom,
    }

    /// <summary>
    /// Horizontal alignment of an ad image.
    /// </summary>
    public enum ImagePositionEnum
    {
        /// <summary>
        /// Align to center
        /// </summary>
        Center,

        /// <summary>
        /// Align to left
        /// </summary>
        Left,

        /// <summary>
        /// Align to right
        /// </summary>
        Right
    }

    /// <summary>
    /// When a popup is shown; matches PopupOnStart, PopupOnRunTime and PopupOnClose in AdTypeEnum.
    /// </summary>
    public enum PopupEnum
    {
        /// <summary>
        /// Show on application start
        /// </summary>
        OnStart,

        /// <summary>
        /// Show on background task
        /// </summary>
        OnRunTime,

        /// <summary>
        /// Show on application close
        /// </summary>
        OnClose
    }

    /// <summary>
    /// The SDK's settings. The environment variable GARLAZA_SERVER_URL, when set, points both
    /// servers at another address ending in '/', such as the ad server stand-in on this machine.
    /// </summary>
    public static class Config
    {
        public const string SDKVersion = "3.0";

        public static string PromoMeServerUrl = System.Environment.GetEnvironmentVariable("GARLAZA_SERVER_URL") ?? "http://promoapps.example/";

        public static string LanteBexServerUrl = System.Environment.GetEnvironmentVariable("GARLAZA_SERVER_URL") ?? "http://lantebex.example/";

        /// <summary>
        /// Seconds after the start before the run-time reminder or popup.
        /// </summary>
        public static double WaitSecondsBeforeReminder = 30;

        /// <summary>
        /// Seconds that each half of a banner ad is shown.
        /// </summary>
        public static double BannerOneSideSeconds = 5;

        public static readonly bool MyPC = false;

        /// <summary>
        /// The store search for more apps: the publisher's name.
        /// </summary>
        public static string MoreAppsKeywords
        {
            get { return AdSettings.Instance.Ad.PublisherTitle; }
        }

        public static string ApplicationTitle
        {
            get { return Windows.ApplicationModel.Package.Current.DisplayName; }
        }
    }
}
