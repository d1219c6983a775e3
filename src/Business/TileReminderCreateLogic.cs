/*
 * Creates at most one reminder tile per call, choosing rate, more apps or pin-to-start in that
 * priority. The matching already-showed flag is set and saved before the tile is created. No
 * exception is caught here, so a failing save or tile creation reaches the caller.
 */
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa.Business
{
    class TileReminderCreateLogic
    {
        internal static void Run(bool showRateReminder, bool showMoreAppsReminder, bool showPinOnStartReminder, string tileMediumUri, string startupUri, bool emptyPinTitle)
        {
            // If both the rate and more-apps flags are true, only the rate tile is made on this
            // call.
            if (showRateReminder)
            {
                AdSettings.Instance.RateReminderIsAlreadyShowed = true;
                AdSettings.Save();
                CreateRateTile();
            }
            else if (showMoreAppsReminder)
            {
                AdSettings.Instance.MoreAppsReminderIsAlreadyShowed = true;
                AdSettings.Save();
                CreateMoreAppsTile();
            }
            else if (showPinOnStartReminder)
            {
                AdSettings.Instance.PinToStartReminderIsAlreadyShowed = true;
                AdSettings.Save();
                PinToStart(tileMediumUri, startupUri, emptyPinTitle);
            }
        }

        private static void CreateRateTile()
        {
            // The rate and more-apps tiles differ only in icon, title setting and the type value
            // in the startup URI.
            string tileIconUri = "ms-appx:///GarlaZa/Images/RateIcon.png";
            string startupUri = "http://sample.site/ActionPage.xaml?type=Rate";
            ShellTileHelper.Create(tileIconUri, AdSettings.Instance.TileRateTitle, startupUri);
        }

        private static void CreateMoreAppsTile()
        {
            string tileIconUri = "ms-appx:///GarlaZa/Images/MoreAppsIcon.png";
            string startupUri = "http://sample.site/ActionPage.xaml?type=MoreApps";
            ShellTileHelper.Create(tileIconUri, AdSettings.Instance.TileMoreAppsTitle, startupUri);
        }

        public static void PinToStart(string tileMediumUri, string startupUri, bool emptyPinTitle)
        {
            // When emptyPinTitle is true the tile gets an empty title instead of the package
            // display name.
            ShellTileHelper.Create(tileMediumUri, emptyPinTitle ? "" : Config.ApplicationTitle, startupUri);
        }
    }
}
