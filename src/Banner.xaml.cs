/*
 * Code-behind for a banner ad control that keeps shared ad state in the AdSettings singleton and
 * drives its display through a BannerShowLogic instance. On the first Loaded event outside the
 * designer, it writes the ad id and show-self flag into AdSettings, resets the run count and
 * saves. It then either collapses at once because another app is installed, or starts the install
 * logic and, on a background thread, waits for it before starting the show logic. The show logic
 * raises UpdateContent, and the handler moves to the UI dispatcher, checks that the banner is not
 * obstructed, and then lays out the texts and image. Taps, the close and info corners, and the
 * installation Done event all end by collapsing the banner and stopping the show logic, except for
 * info.
 */
using System;
using System.Windows;

using Windows.ApplicationModel;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

using GarlaZa.Business;
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa
{
    public sealed partial class Banner
    {
        /// <summary>
        /// Defaults to an empty string, which long.Parse rejects in OnAppStart; that exception is
        /// swallowed there, so the banner starts nothing until a numeric id is set.
        /// </summary>
        public static readonly DependencyProperty AdIdProperty = DependencyProperty.Register("AdId", typeof(string), typeof(Banner), new PropertyMetadata(""));

        public Brush AdBackgroundBrush
        {
            get { return Background; }
            // Sets the same brush on both the control and LayoutRoot so the two backgrounds stay
            // the same.
            set { Background = LayoutRoot.Background = value; }
        }
        public Thickness AdBorderThickness
        {
            get { return brdText.BorderThickness; }
            set { brdText.BorderThickness = value; }
        }
        public string AdId
        {
            get { return (string)GetValue(AdIdProperty); }
            set
            {
                long idTest;
                // Any value that does not parse as a 64-bit integer, including null or text such
                // as "12a", throws here before it is stored.
                if (!long.TryParse(value, out idTest))
                {
                    throw new InvalidCastException("AdId should be an Int64 value.");
                }
                SetValue(AdIdProperty, value);
            }
        }
        private bool _showSelf;
        public bool ShowSelf
        {
            get { return _showSelf; }
            set
            {
                // Writes straight through to AdSettings and is also passed to the obstruction
                // check in IsVisible.
                _showSelf = value;
                AdSettings.Instance.ShowSelf = value;
            }
        }

        private BannerShowLogic _bannerShowLogic;
        private bool _alreadyLoaded;

        public Banner()
        {
            InitializeComponent();
            _bannerShowLogic = new BannerShowLogic();
            // UpdateContent may be raised off the UI thread, so the handler moves its work onto
            // the dispatcher.
            _bannerShowLogic.UpdateContent += UpdateContent;
            InstallationLogic.Done += OnOtherAppInstalledChanged;
            Loaded += Banner_Loaded;
            Tapped += BannerUserControl_Tap;
            visibleAreaChecker.Tapped += visibleAreaChecker_Tap;
        }


        private void OnAppStart()
        {
            try
            {
                AdSettings.Instance.Ad.Id = long.Parse(AdId);
                AdSettings.Instance.ShowSelf = _showSelf;
                AdSettings.Instance.BannerRunCount = 0;
                AdSettings.Save();
                if (AdSettings.Instance.OtherAppInstalled)
                {
                    Visibility = Visibility.Collapsed;
                }
                else
                {
                    AdInstallLogic.Run();
                    // The show logic starts only after the install logic signals Auto, unless
                    // WasFinished is already set, and the waiting happens off the UI thread.
                    ThreadHelper.Run(() =>
                    {
                        if (!AdInstallLogic.WasFinished)
                        {
                            AdInstallLogic.Auto.WaitOne();
                        }
                        _bannerShowLogic.Run();
                    });
                    InstallationLogic.OtherAppInstalledCount();
                }
            }
            catch (Exception)
            {
                // NOP
            }
        }

        private void Banner_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the control is re-added to the visual tree; this guard
            // keeps OnAppStart and the event wiring from running twice.
            if (_alreadyLoaded)
            {
                return;
            }
            _alreadyLoaded = true;
            // At run time the texts are cleared when the capabilities are present; in the designer
            // they show a setup hint instead.
            if (!DesignMode.DesignModeEnabled)
            {
                if (AppHelper.HasNetworkingCapability() && AppHelper.HasIdentityDeviceCapability())
                {
                    SetTexts("", "");
                }
                else
                {
                    SetTexts("Please enable 'internetClient'", "capability in manifest");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(AdId))
                {
                    SetTexts("Please set correct AdId.", "AdId should be an Int64 value.");
                }
                else
                {
                    SetTexts("Banner is", "working fine");
                }
            }
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            OnAppStart();
        }

        private void BannerUserControl_Tap(object sender, TappedRoutedEventArgs e)
        {
            _bannerShowLogic.Tap();
            // Reports the tap before collapsing, then stops further content updates.
            Visibility = Visibility.Collapsed;
            _bannerShowLogic.Stop();
        }

        void OnOtherAppInstalledChanged(object sender, EventArgs args)
        {
            if (AdSettings.Instance.OtherAppInstalled)
            {
                _bannerShowLogic.Stop();
                // Done may arrive from a non-UI thread, so Visibility is changed only through the
                // dispatcher.
                ThreadHelper.RunDispatcher(this, () =>
                {
                    Visibility = Visibility.Collapsed;
                });
            }
        }

        private void SetTexts(string text1, string text2)
        {
            tbText1.Text = SpinHelper.Apply(text1);
            tbText2.Text = SpinHelper.Apply(text2);
            tbText1.FontWeight = string.IsNullOrEmpty(tbText2.Text) ? FontWeights.Bold : FontWeights.Normal;
            tbText2.Visibility = (string.IsNullOrEmpty(tbText2.Text) ? Visibility.Collapsed : Visibility.Visible);

            var cx = RenderSize.Width;
            var cy = RenderSize.Height;
            // A size of zero, as before the first layout pass, skips font sizing and keeps the
            // current sizes.
            if (cx == 0 || cy == 0)
            {
            }
            else
            {
                // The +1 keeps the divisor non-zero for empty text. Example: a 480x40 banner is
                // wider than 10 times its height, so horizontal layout applies. With "Hello" and
                // "World!", len1=6 and len2=7, and 480/13*2≈73.8 is capped by the height 40, so
                // the font size is 40*0.8=32 and the left margin is about 10.7.
                var len1 = tbText1.Text.Length + 1;
                var len2 = tbText2.Text.Length + 1;
                var lineCount = 2;
                if (cx > cy * 10)
                {
                    spText.Orientation = Orientation.Horizontal;
                    var fontSize = Math.Min(cx / (len1 + len2) * lineCount, cy) * 0.8;
                    tbText1.FontSize = fontSize;
                    tbText2.FontSize = fontSize;
                    tbText2.Margin = new Thickness(fontSize / 3, 0, 0, 0);
                }
                else if (cx > cy)
                {
                    spText.Orientation = Orientation.Vertical;
                    // Each line gets at most half the height. Example: 300x100 with lengths 11 and
                    // 21 gives dx1=min(54.5,50)*0.8=40 and dx2=min(28.6,50)*0.8≈22.9, so both
                    // lines use about 22.9 and stay matched.
                    var dx1 = Math.Min(cx / len1 * lineCount, cy / 2) * 0.8;
                    var dx2 = Math.Min(cx / len2 * lineCount, cy / 2) * 0.8;
                    tbText1.FontSize = Math.Min(dx1, dx2);
                    tbText2.FontSize = Math.Min(dx1, dx2);
                    tbText2.Margin = new Thickness(0);
                }
                else
                {
                    spText.Orientation = Orientation.Vertical;
                    var dx1 = Math.Min(cx / len1 * lineCount, cy / 2) * 0.8;
                    var dx2 = Math.Min(cx / len2 * lineCount, cy / 2) * 0.8;
                    tbText1.FontSize = Math.Min(dx1, dx2);
                    tbText2.FontSize = Math.Min(dx1, dx2);
                    tbText2.Margin = new Thickness(0);
                }
            }
        }

        private void UpdateContent(object sender, EventArgs eventArgs)
        {
            ThreadHelper.RunDispatcher(this, () =>
            {
                if (IsVisible)
                {
                    // Texts must hold at least two entries, because indexes 0 and 1 are read.
                    SetTexts(_bannerShowLogic.Texts[0], _bannerShowLogic.Texts[1]);
                    imgImage.Source = (string.IsNullOrEmpty(_bannerShowLogic.ImageUrl) ? null : new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(_bannerShowLogic.ImageUrl)));
                    // The position checks are independent; a value matching none of the three
                    // leaves the previous alignment and padding in place.
                    if (_bannerShowLogic.ImagePosition == (int)ImagePositionEnum.Center)
                    {
                        brdImage.HorizontalAlignment = HorizontalAlignment.Center;
                        brdText.Padding = new Thickness(0, 0, 0, 0);
                    }
                    if (_bannerShowLogic.ImagePosition == (int)ImagePositionEnum.Left)
                    {
                        brdImage.HorizontalAlignment = HorizontalAlignment.Left;
                        // The 80-unit padding on the image side keeps the text clear of the image.
                        brdText.Padding = new Thickness(80, 0, 0, 0);
                    }
                    if (_bannerShowLogic.ImagePosition == (int)ImagePositionEnum.Right)
                    {
                        brdImage.HorizontalAlignment = HorizontalAlignment.Right;
                        brdText.Padding = new Thickness(0, 0, 80, 0);
                    }
                }
                else
                {
                    // When obstructed, the banner shows a warning and disables the show logic
                    // instead of showing content.
                    SetTexts("Banner is not totally visible", "Make sure it is not covered by other controls");
                    _bannerShowLogic.Disable();
                }
            });
        }

        private async void grClose_Tap(object sender, TappedRoutedEventArgs e)
        {
            // Marked handled before the await so the banner's own Tapped handler, which counts a
            // tap and collapses, does not also run.
            e.Handled = true;
            var result = await MessageBox.ShowAsync(AdSettings.Instance.BannerRemoveAdBody, AdSettings.Instance.BannerRemoveAdCaption, MessageBoxButton.OKCancel);
            // Only confirmation counts as a tap and hides the banner; Cancel leaves it running.
            if (result == MessageBoxResult.OK)
            {
                _bannerShowLogic.Tap();
                Hide();
            }
        }

        private void grInfo_Tap(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            _bannerShowLogic.Info();
        }

        private bool IsVisible
        {
            get
            {
                FrameworkElement invisibleElement;
                // ShowSelf is passed on so the detector can take it into account; the obstructing
                // element it finds is discarded.
                return !ObstructionDetector.IsElementObstructed(this, visibleAreaChecker, out invisibleElement, ShowSelf);
            }
        }
        private double ActualOpacity
        {
            get
            {
                var opacity = Opacity;
                var element = VisualTreeHelper.GetParent(this);
                while (element != null)
                {
                    if (element is FrameworkElement)
                    {
                        opacity *= (element as FrameworkElement).Opacity;
                    }
                    element = VisualTreeHelper.GetParent(element);
                }
                return opacity;
            }
        }

        private void visibleAreaChecker_Tap(object sender, TappedRoutedEventArgs e)
        {
            // The close zone is a grClose-sized square at the top-right of the checker. Example: a
            // 480x80 checker with a 40x40 grClose treats a tap at X>440 and Y<40 as close.
            if ((e.GetPosition(visibleAreaChecker).X > visibleAreaChecker.ActualWidth - grClose.ActualWidth)
                && (e.GetPosition(visibleAreaChecker).Y < grClose.ActualHeight))
            {
                e.Handled = true;
                grClose_Tap(sender, e);
            }
            // The info zone is the same-width strip at the bottom-right, meaning Y greater than
            // the height minus grClose's height.
            if ((e.GetPosition(visibleAreaChecker).X > visibleAreaChecker.ActualWidth - grClose.ActualWidth)
                && (e.GetPosition(visibleAreaChecker).Y > visibleAreaChecker.ActualHeight - grClose.ActualHeight))
            {
                e.Handled = true;
                grInfo_Tap(sender, e);
            }
        }

        private void Hide()
        {
            Visibility = Visibility.Collapsed;
            // The null check allows Hide to be called whether or not the show logic exists.
            if (_bannerShowLogic != null)
            {
                _bannerShowLogic.Stop();
            }
        }
        public void DisableForever()
        {
            // AlreadyBought is saved before hiding, so the setting is stored even though this
            // instance only collapses.
            AdSettings.Instance.AlreadyBought = true;
            AdSettings.Save();
            Hide();
        }
    }
}
