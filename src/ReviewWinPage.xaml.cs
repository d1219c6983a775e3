/*
 * Runs a rating reminder page with a tappable star bar. The constructor sizes the bar for phone or
 * desktop and fills the caption and body from AdSettings. It then requests a RatingShowed URL and
 * marks the reminder shown. Moving the pointer resizes the star image to follow it. A tap turns
 * the position into a rating and requests a RatingClicked URL. It then either calls
 * ShareLogic.ShowReviewTask and leaves the page, or reveals the feedback box. AdSettings.Save
 * follows every flag change.
 */
using GarlaZa.Business;
using GarlaZa.Common;
using GarlaZa.Data;
using System;
using System.IO;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace GarlaZa
{
    public sealed partial class ReviewWinPage : Page
    {
        /// <summary>
        /// On phones, the bar and both star images are fixed at 300 by 60 and the text sizes are
        /// divided by 1.5. Otherwise only the bar is fixed at 800 by 160, and the star images keep
        /// their existing size.
        /// </summary>
        public ReviewWinPage()
        {
            this.InitializeComponent();
            if (DeviceHelper.IsWindowsPhone()) {
                canGray.MaxWidth = 300;
                canGray.MinWidth = 300;
                canGray.Width = 300;
                canGray.MaxHeight = 60;
                canGray.MinHeight = 60;
                canGray.Height = 60;

                img5StarsGray.MaxWidth = 300;
                img5StarsGray.MinWidth = 300;
                img5StarsGray.Width = 300;
                img5StarsGray.MaxHeight = 60;
                img5StarsGray.MinHeight = 60;
                img5StarsGray.Height = 60;
                img5StarsGray.Stretch = Stretch.Fill;

                img5Stars.MaxWidth = 300;
                img5Stars.MinWidth = 300;
                img5Stars.Width = 300;
                img5Stars.MaxHeight = 60;
                img5Stars.MinHeight = 60;
                img5Stars.Height = 60;
                img5Stars.Stretch = Stretch.Fill;

                tbCaption.FontSize = tbCaption.FontSize / 1.5;
                tbBody.FontSize = tbBody.FontSize / 1.5;
                txtFeedback.FontSize = txtFeedback.FontSize / 1.5;
                txtFeedback.Height = txtFeedback.Height / 1.5;
                txtSend.FontSize = txtSend.FontSize / 1.5;
            }
            else
            {
                canGray.MaxWidth = 800;
                canGray.MinWidth = 800;
                canGray.Width = 800;
                canGray.MaxHeight = 160;
                canGray.MinHeight = 160;
                canGray.Height = 160;
            }

            tbCaption.Text = AdSettings.Instance.RateReminderCaption;
            tbBody.Text = AdSettings.Instance.RateReminderBody;

            // The reminder id goes in as rrid, and Context.IsRCCount_Rating is passed as the
            // request's condition.
            RequestHelper.DownloadWithConditionAsync(UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/RatingShowed.aspx",
                AdSettings.Instance,
                AdSettings.Instance.RCCount_Rating,
                "rrid", AdSettings.Instance.RateReminderId.ToString()).Uri, Context.IsRCCount_Rating);

            // Setting this flag at construction means it is already true even if the user leaves
            // without tapping.
            AdSettings.Instance.RateReminderIsAlreadyShowed = true;
            AdSettings.Save();
        }

        private void btnSend_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Sets the shown flag again, then goes back, or exits the app when the frame has no
            // page to return to.
            AdSettings.Instance.RateReminderIsAlreadyShowed = true;
            AdSettings.Save();

            if (this.Frame.CanGoBack)
                this.Frame.GoBack();
            else
                Application.Current.Exit();
        }

        private void canGray_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var pos = e.GetPosition(canGray);
            // Splits the width into five bands. On an 800-wide bar, X=250 gives
            // 250/800*5+0.5=2.0625, which rounds to 2. Math.Round rounds exact midpoints to even,
            // so X=0 gives Round(0.5)=0.
            var ratingDbl = Math.Round(pos.X / canGray.ActualWidth * 5 + 0.5);
            
            // The condition also needs RateReminderIsAlreadyClicked false, and that flag is set
            // just below, so later taps pass false.
            RequestHelper.DownloadWithConditionAsync(
                UriBuilderHelper.Create(Config.PromoMeServerUrl + "v3.0/RatingClicked.aspx",
                AdSettings.Instance,
                AdSettings.Instance.RCClickCount_Rating,
                "rating", ratingDbl.ToString(),
                "rrid", AdSettings.Instance.RateReminderId.ToString())
                .Uri, Context.IsRCClickCount_Rating && !AdSettings.Instance.RateReminderIsAlreadyClicked);

            AdSettings.Instance.RateReminderIsAlreadyClicked = true;
            AdSettings.Save();

            // Only taps beyond 80% of the width, the five-star rating, open the store review.
            // For example, on an 800-wide bar that means X > 640. Lower ratings reveal the
            // feedback box and the Send button.
            if (pos.X > canGray.ActualWidth * 0.8)
            {
                ShareLogic.ShowReviewTask();
                if (this.Frame.CanGoBack)
                    this.Frame.GoBack();
                else
                    Application.Current.Exit();
            }
            else
            {
                txtFeedback.Visibility = Visibility.Visible;
                btnSend.Visibility = Visibility.Visible;
            }
        }

        private void canGray_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            // Positions of zero or less leave the width unchanged. Otherwise img5Stars widens to
            // the pointer's X within canGray.
            var pos = e.GetCurrentPoint(canGray).Position.X;
            if (pos > 0)
                img5Stars.Width = pos;
        }
    }
}
