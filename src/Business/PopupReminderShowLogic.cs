/*
 * Shows at most one reminder per call, checking rate, more apps and pin to start in that order,
 * and stops after the first flag that is set. Captions and bodies come from AdSettings. An empty
 * caption skips the dialog: rate and more apps then go straight to their ShareLogic action, and
 * pin to start just returns.
 */
using System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using GarlaZa.Data;

namespace GarlaZa.Business
{
    class PopupReminderShowLogic
    {
        internal static async void Run(bool showRateReminder, bool showMoreAppsReminder, bool showPinOnStartReminder)
        {
            if (showRateReminder)
            {
                if (string.IsNullOrEmpty(AdSettings.Instance.RateReminderCaption))
                {
                    ShowReviewTask();
                    return;
                }

                // With a caption present, the rate reminder becomes a navigation to ReviewWinPage,
                // queued on the current thread's dispatcher; this path does not set
                // RateReminderIsAlreadyShowed.
                await CoreWindow.GetForCurrentThread().Dispatcher.RunAsync(
                    CoreDispatcherPriority.Normal,
                        new DispatchedHandler(() =>
                        {
                            var frame = Window.Current.Content as Frame;
                            frame.Navigate(typeof(ReviewWinPage));
                        }));
                return;
            }
            if (showMoreAppsReminder)
            {
                // The reminder is marked shown and saved before any dialog, so it counts as shown
                // even if the user dismisses the dialog.
                AdSettings.Instance.MoreAppsReminderIsAlreadyShowed = true;
                AdSettings.Save();

                if (string.IsNullOrEmpty(AdSettings.Instance.MoreAppsReminderCaption))
                {
                    ShareLogic.ShowMoreApps();
                    return;
                }

                var button = await System.Windows.MessageBox.ShowAsync(
                    AdSettings.Instance.MoreAppsReminderBody,
                    AdSettings.Instance.MoreAppsReminderCaption,
                    System.Windows.MessageBoxButton.OK);

                // Only an OK result opens the more apps list.
                if (button != System.Windows.MessageBoxResult.OK)
                    return;

                ShareLogic.ShowMoreApps();
                return;
            }
            if (showPinOnStartReminder)
            {
                // The reminder is marked shown and saved before the caption check, so an empty
                // caption still uses up this reminder.
                AdSettings.Instance.PinToStartReminderIsAlreadyShowed = true;
                AdSettings.Save();
                if (string.IsNullOrEmpty(AdSettings.Instance.PinToStartReminderCaption))
                    return;

                await System.Windows.MessageBox.ShowAsync(
                    AdSettings.Instance.PinToStartReminderBody,
                    AdSettings.Instance.PinToStartReminderCaption,
                    System.Windows.MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The shown flag is set and saved before the review task opens.
        /// </summary>
        static void ShowReviewTask()
        {
            AdSettings.Instance.RateReminderIsAlreadyShowed = true;
            AdSettings.Save();
            ShareLogic.ShowReviewTask();
        }
    }
}
