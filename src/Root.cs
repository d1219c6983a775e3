/*
 * Connects app start and app stop to ad and reminder logic, all driven by AdSettings.Instance.
 * Nothing runs when AlreadyBought is set or EnabledHelper.Enabled() is false, nor, at start, in
 * design mode. Each of the three reminders (rate, more apps, pin to start) is flagged only for the
 * phase its AdTypeEnum type names, and only while it is not already shown. A phase's plain ad
 * popup or ad tile is requested only when no reminder claims that phase. Delayed work runs through
 * ThreadHelper and returns to the UI via layoutRoot's dispatcher, and exceptions inside either try
 * block are swallowed.
 */
using System;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel;
using Windows.UI.Xaml;
using Portable.Common;
using GarlaZa.Business;
using GarlaZa.Common;
using GarlaZa.Data;


namespace GarlaZa
{
    public class Root
    {
        /// <summary>
        ///     Точка входа
        /// </summary>
        public static void OnAppStart(FrameworkElement layoutRoot, long adId)
        {
            // Returning here keeps a designer host from reading or saving settings.
            if (DesignMode.DesignModeEnabled)
                return;

            // A purchase or a disabled state skips all ad and reminder work for this launch.
            if (AdSettings.Instance.AlreadyBought || !EnabledHelper.Enabled())
                return;

            try
            {
                // The id is stored and persisted before any reminder or ad logic in this method is
                // called.
                AdSettings.Instance.Ad.Id = adId;
                AdSettings.Save();

                // For example, RateReminderType PopupOnStart with RateReminderIsAlreadyShowed
                // false makes the first flag true. All three flags are passed together even when
                // all are false.
                var showRateReminderPopupOnStart = !AdSettings.Instance.RateReminderIsAlreadyShowed && AdSettings.Instance.RateReminderType == AdTypeEnum.PopupOnStart;
                var showMoreAppsReminderPopupOnStart = !AdSettings.Instance.MoreAppsReminderIsAlreadyShowed && AdSettings.Instance.MoreAppsReminderType == AdTypeEnum.PopupOnStart;
                var showPinOnStartReminderPopupOnStart = !AdSettings.Instance.PinToStartReminderIsAlreadyShowed && AdSettings.Instance.PinToStartReminderType == AdTypeEnum.PopupOnStart;
                PopupReminderShowLogic.Run(showRateReminderPopupOnStart, showMoreAppsReminderPopupOnStart, showPinOnStartReminderPopupOnStart);
                // After waiting Config.WaitSecondsBeforeReminder seconds, the task checks
                // AlreadyBought again and computes the runtime flags from the settings at that
                // moment. Only the PopupReminderShowLogic call is marshalled to layoutRoot's
                // dispatcher.
                ThreadHelper.Run(() =>
                {
                    ThreadHelper.Sleep(TimeSpan.FromSeconds(Config.WaitSecondsBeforeReminder));

                    if (AdSettings.Instance.AlreadyBought)
                        return;

                    var showRateReminderPopupOnRunTime = !AdSettings.Instance.RateReminderIsAlreadyShowed && AdSettings.Instance.RateReminderType == AdTypeEnum.PopupOnRunTime;
                    var showMoreAppsReminderPopupOnRunTime = !AdSettings.Instance.MoreAppsReminderIsAlreadyShowed && AdSettings.Instance.MoreAppsReminderType == AdTypeEnum.PopupOnRunTime;
                    var showPinOnStartReminderPopupOnRunTime = !AdSettings.Instance.PinToStartReminderIsAlreadyShowed && AdSettings.Instance.PinToStartReminderType == AdTypeEnum.PopupOnRunTime;

                    ThreadHelper.RunDispatcher(layoutRoot, () =>
                    {
                        PopupReminderShowLogic.Run(showRateReminderPopupOnRunTime, showMoreAppsReminderPopupOnRunTime,
                            showPinOnStartReminderPopupOnRunTime);
                    });
                });


                // The install step, ad popups and install count run only while OtherAppInstalled
                // is false. The reminder work above runs regardless.
                if (!AdSettings.Instance.OtherAppInstalled)
                {
                    AdInstallLogic.Run();
                    // ReSharper disable once InvertIf
                    if (!showRateReminderPopupOnStart && !showMoreAppsReminderPopupOnStart && !showPinOnStartReminderPopupOnStart)
                    {
                        // The start ad popup is requested only when no start reminder popup was
                        // flagged.
                        PopupShowLogic.Run(PopupEnum.OnStart);
                    }

                    // This second delayed task uses the same wait and recomputes the runtime flags
                    // on its own. It queues the OnRunTime ad popup only when no runtime reminder
                    // applies, and nothing orders it against the first task.
                    ThreadHelper.Run(() =>
                    {
                        ThreadHelper.Sleep(TimeSpan.FromSeconds(Config.WaitSecondsBeforeReminder));

                        if (AdSettings.Instance.AlreadyBought)
                            return;

                        var showRateReminderPopupOnRunTime = !AdSettings.Instance.RateReminderIsAlreadyShowed && AdSettings.Instance.RateReminderType == AdTypeEnum.PopupOnRunTime;
                        var showMoreAppsReminderPopupOnRunTime = !AdSettings.Instance.MoreAppsReminderIsAlreadyShowed && AdSettings.Instance.MoreAppsReminderType == AdTypeEnum.PopupOnRunTime;
                        var showPinOnStartReminderPopupOnRunTime = !AdSettings.Instance.PinToStartReminderIsAlreadyShowed && AdSettings.Instance.PinToStartReminderType == AdTypeEnum.PopupOnRunTime;
                        if (!showRateReminderPopupOnRunTime && !showMoreAppsReminderPopupOnRunTime && !showPinOnStartReminderPopupOnRunTime)
                        {
                            ThreadHelper.RunDispatcher(layoutRoot, () =>
                            {
                                PopupShowLogic.Run(PopupEnum.OnRunTime);
                            });
                        }
                    });


                    InstallationLogic.OtherAppInstalledCount();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Обработка при выходе
        /// </summary>
        public static bool OnAppStop(string tileMediumUri, string startupUri, bool emptyPinTitle)
        {
            // Every path through this method returns true.
            if (AdSettings.Instance.AlreadyBought || !EnabledHelper.Enabled())
                return true;

            try
            {
                // Each flag tests one AdTypeEnum value, so a reminder typed Tile is never flagged
                // as a close popup, and the reverse holds too.
                var showRateReminderPopupOnClose = !AdSettings.Instance.RateReminderIsAlreadyShowed && AdSettings.Instance.RateReminderType == AdTypeEnum.PopupOnClose;
                var showMoreAppsReminderPopupOnClose = !AdSettings.Instance.MoreAppsReminderIsAlreadyShowed && AdSettings.Instance.MoreAppsReminderType == AdTypeEnum.PopupOnClose;
                var showPinOnStartReminderPopupOnClose = !AdSettings.Instance.PinToStartReminderIsAlreadyShowed && AdSettings.Instance.PinToStartReminderType == AdTypeEnum.PopupOnClose;

                var showRateReminderTile = !AdSettings.Instance.RateReminderIsAlreadyShowed && AdSettings.Instance.RateReminderType == AdTypeEnum.Tile;
                var showMoreAppsReminderTile = !AdSettings.Instance.MoreAppsReminderIsAlreadyShowed && AdSettings.Instance.MoreAppsReminderType == AdTypeEnum.Tile;
                var showPinOnStartReminderTile = !AdSettings.Instance.PinToStartReminderIsAlreadyShowed && AdSettings.Instance.PinToStartReminderType == AdTypeEnum.Tile;

                //PopupReminder OnClose
                PopupReminderShowLogic.Run(showRateReminderPopupOnClose, showMoreAppsReminderPopupOnClose,
                    showPinOnStartReminderPopupOnClose);

                // The OnClose ad popup is requested only when no close reminder popup was flagged.
                if (!showRateReminderPopupOnClose && !showMoreAppsReminderPopupOnClose && !showPinOnStartReminderPopupOnClose)
                {
                    //Popup
                    PopupShowLogic.Run(PopupEnum.OnClose);
                }

                //Tile Reminder OnClose
                TileReminderCreateLogic.Run(showRateReminderTile, showMoreAppsReminderTile,
                    showPinOnStartReminderTile, tileMediumUri: tileMediumUri, startupUri: startupUri, emptyPinTitle: emptyPinTitle);


                // The reminder tile call above always runs with the tile and startup URIs and
                // emptyPinTitle passed through. TileCreateLogic.Run is called only when no
                // reminder uses the Tile type.
                if (!showRateReminderTile && !showMoreAppsReminderTile && !showPinOnStartReminderTile)
                {
                    //Tile
                    TileCreateLogic.Run();
                }
            }
            catch (Exception)
            { }

            // This line is reached whether the try block completed or its exception was swallowed.
            return true;
        }
    }
}
