/*
 * Holds the library's persisted ad state. BaseSettings carries the fields sent with every server
 * request, and AdSettings adds the downloaded promotion lists, report percentages, reminder texts,
 * tile settings and per-installation flags and counters. One shared object is loaded through
 * StateUtils under a single key and reached through Instance. Changes stay in memory until Save
 * writes the current Instance back under that key.
 */
using System;
using System.Collections.Generic;
using GarlaZa.Common;
using GarlaZa.Common.Helpers;

namespace GarlaZa.Data
{
    /// <summary>
    /// What every server request carries besides its own arguments.
    /// </summary>
    public class BaseSettings
    {
        public BaseSettings()
        {
            // On a freshly built object Ad is never null, so its members can be set without a
            // check.
            Ad = new AppToPromo();
        }

        /// <summary>
        /// The host app, as the ad server describes it.
        /// </summary>
        public AppToPromo Ad { get; set; }
        public Guid InstallationId { get; set; }
        public bool ShowSelf { get; set; }
        public int RunCount { get; set; }
        public string ReferralAdId { get; set; }
        public string ReferralAdType { get; set; }
    }

    /// <summary>
    /// The ad settings and promotion lists as last downloaded, with this installation's counters
    /// and flags; kept as XML in local storage.
    /// </summary>
    public class AdSettings : BaseSettings
    {
        private const string Key = "AdSettings";

        /// <summary>
        /// The static initializer runs Load once, the first time AdSettings is used, so storage is
        /// read then and not at app start. An exception in Load surfaces as a
        /// TypeInitializationException on that first use.
        /// </summary>
        private static AdSettings _instance = Load();

        public AdSettings()
        {
            BannerAppsToPromo = new List<AppToPromo>();
            TileAppsToPromo = new List<AppToPromo>();
            // A new object starts with a list under each of the three PopupEnum keys, so looking
            // up OnStart, OnRunTime or OnClose finds an empty list instead of a missing key.
            PopupAppsToPromo = new SerializableDictionary<PopupEnum, List<AppToPromo>>();
            PopupAppsToPromo.Add(PopupEnum.OnStart, new List<AppToPromo>());
            PopupAppsToPromo.Add(PopupEnum.OnRunTime, new List<AppToPromo>());
            PopupAppsToPromo.Add(PopupEnum.OnClose, new List<AppToPromo>());
            ConfigParams = new SerializableDictionary<string, string>();
            SuccessIds = new List<long>();
        }

        public static AdSettings Instance
        {
            get { return _instance; }
            // The internal setter lets library code swap in another object, and Save then writes
            // whichever object Instance holds at that moment.
            internal set { _instance = value; }
        }

        /// <summary>
        /// The stored settings, or new ones with a new installation id when none are stored.
        /// </summary>
        internal static AdSettings Load()
        {
            // When StateUtils.Load returns null, the fresh object gets a new InstallationId. It is
            // not stored until Save runs, so if Save never runs, every start makes another id.
            return StateUtils.Load<AdSettings>(Key) ?? new AdSettings { InstallationId = Guid.NewGuid() };
        }

        public static void Save()
        {
            StateUtils.Save(Key, Instance);
        }

        public bool Installed { get; set; }
        public bool AlreadyBought { get; set; }
        public bool PurchaseAddedRequestSent { get; set; }
        public bool OtherAppInstalled { get; set; }
        public int OtherAppInstalledCount { get; set; }
        public BuyTypeEnum BuyType { get; set; }
        public SerializableDictionary<string, string> ConfigParams { get; set; }
        public string SoddUrl { get; set; }
        public int SelfPromotionChance { get; set; }
        public List<long> SuccessIds { get; set; }

        public string RateReminderCaption { get; set; }
        public string RateReminderBody { get; set; }
        public AdTypeEnum RateReminderType { get; set; }
        public bool RateReminderIsAlreadyShowed { get; set; }
        public bool RateReminderIsAlreadyClicked { get; set; }
        public int RateReminderId { get; set; }
        public string MoreAppsReminderCaption { get; set; }
        public string MoreAppsReminderBody { get; set; }
        public AdTypeEnum MoreAppsReminderType { get; set; }
        public bool MoreAppsReminderIsAlreadyShowed { get; set; }
        public string PinToStartReminderCaption { get; set; }
        public string PinToStartReminderBody { get; set; }
        public AdTypeEnum PinToStartReminderType { get; set; }
        public bool PinToStartReminderIsAlreadyShowed { get; set; }

        /// <summary>
        /// Context reads each of these as a percent chance per report; for example, 40 means a
        /// report about four times in ten.
        /// </summary>
        public int RCAdInAppCountOnStart_Popup { get; set; }
        public int RCAdInAppCountOnRunTime_Popup { get; set; }
        public int RCAdInAppCountOnClose_Popup { get; set; }
        public int RCAdInAppClickCountOnStart_Popup { get; set; }
        public int RCAdInAppClickCountOnRunTime_Popup { get; set; }
        public int RCAdInAppClickCountOnClose_Popup { get; set; }
        public int RCAdInAppCount_Banner { get; set; }
        public int RCAdInAppClickCount_Banner { get; set; }
        public int RCAdInAppCount_Tile { get; set; }
        public int RCAdInAppClickCount_Tile { get; set; }
        public int RCAdInAppCount_Toast { get; set; }
        public int RCAdInAppClickCount_Toast { get; set; }
        public int RCCount_Rating { get; set; }
        public int RCClickCount_Rating { get; set; }

        public List<AppToPromo> BannerAppsToPromo { get; set; }
        public int BannerRunCount { get; set; }
        public string BannerRemoveAdCaption { get; set; }
        public string BannerRemoveAdBody { get; set; }

        public SerializableDictionary<PopupEnum, List<AppToPromo>> PopupAppsToPromo { get; set; }
        public int PopupRunCount { get; set; }

        public List<AppToPromo> TileAppsToPromo { get; set; }
        public int TileRunCount { get; set; }
        public int TileAdCountAllowed { get; set; }
        public int TileAdTimeoutInMunutes { get; set; }
        public string TileAdTitle { get; set; }
        public bool TileAutoDelete { get; set; }
        public string TileRateTitle { get; set; }
        public string TileMoreAppsTitle { get; set; }
        /// <summary>
        /// The date lives only as ticks. LastDateTileCreated is computed from it, so recording a
        /// time means storing that DateTime's Ticks here.
        /// </summary>
        public long LastDateTileCreatedTicks { get; set; }

        public DateTime LastDateTileCreated
        {
            // A value of 0, as on new settings, gives DateTime.MinValue. The result's Kind is
            // always Unspecified, because the ticks constructor records no kind.
            get { return new DateTime(LastDateTileCreatedTicks); }
        }
    }
}
