/*
 * Handles the player window's control events: the login and logout dialogs, window sizing and
 * closing, wheel and button volume control with a self-hiding volume panel, toolbar animations on
 * mouse enter and leave, and the media element's open, state, end, marker and download-progress
 * events. Login state is kept in LoginChecked and in the siteSettings store. Closing the login
 * dialog with a cookie present loads the download and package lists, then either opens the device
 * popup or plays the pending file. Playback flows from _playTimer into sliderTimeline, and user
 * moves of the slider flow back into SmoothPlayer.Position. When SetTag is nonzero, open,
 * periodic, seek and end events are reported through SetViewingWatchLog, with the duration given
 * in whole seconds.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;
using System.Json;
using System.Windows.Browser;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Windows.Automation;
using System.Runtime.InteropServices.Automation;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using GalnoTra;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Uses COM automation through the Shell.Application object to open a browser at a fixed
        /// portal page. AutomationFactory.CreateObject is only available to an elevated
        /// out-of-browser Silverlight application, so this fails anywhere else.
        /// </summary>
        private void TalrotorHome()
        {
            dynamic shortcut = AutomationFactory.CreateObject("Shell.Application");
            shortcut.ShellExecute("iexplore.exe", "http://www.vod-portal.example/main.do");
        }


        #region control event
        /// <summary>
        /// Seeds "MainLogin" with "0" only when the key is absent, so an existing value is kept,
        /// and then opens the login dialog.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!siteSettings.Contains("MainLogin"))
            {
                siteSettings.Add("MainLogin", "0");
            }
            OnLogin();
        }
        private void Exit()
        {
            Application.Current.MainWindow.Close();
        }
        private void cnvMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            OnMinimize();
        }
        /// <summary>
        /// Any window state other than Maximized, including minimized, takes the maximize path;
        /// only an already maximized window goes back to normal.
        /// </summary>
        private void cnvMaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (DisplayManager.WindowState != WindowState.Maximized)
            {
                OnMaximize();
            }
            else
            {
                OnNormalmize();
            }
        }
        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            FullRatio();
        }
        /// <summary>
        /// When no login has completed (LoginChecked is false), the stored "CookieExCookies" entry
        /// is removed from siteSettings before the window closes. A logged-in session keeps it.
        /// </summary>
        private void cnvCloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (LoginChecked == false)
            {
                if (siteSettings.Contains("CookieExCookies"))
                {
                    siteSettings.Remove("CookieExCookies");
                }
            }
            Application.Current.MainWindow.Close();
        }
        /// <summary>
        /// Shows LogInPage as a modal dialog and returns at once. The outcome is handled in
        /// OnLoginPage_Closed when the dialog closes.
        /// </summary>
        private void OnLogin()
        {
            ModalDialogController.Launch<LogInPage>(new LogInPage(), OnLoginPage_Closed, DialogStyle.Modal);
        }
        private void OnLoginPage_Closed(object sender, ModalDialogEventArgs e)
        {
            // LoginChecked becomes true even if the user dismissed the dialog; only the branch
            // that finds no cookie sets it back to false.
            LoginChecked = true;
            this.Focus();
            try
            {
                // The cast assumes the sender is the LogInPage itself. Any other sender throws
                // InvalidCastException, which the catch below turns into an error box.
                LogInPage lp = (LogInPage)sender;
                if (lp.closeButton == false)
                {
                    // A non-null result from legacy.GetCookieInfo is the only test of a successful
                    // login here.
                    Dictionary<string, string> LoginCookie = legacy.GetCookieInfo();
                    if (LoginCookie != null)
                    {
                        btnlogOut.Visibility = System.Windows.Visibility.Visible;
                        btnlogin.Visibility = System.Windows.Visibility.Collapsed;
                        LoginChecked = true;
                        mnuLogOut.Text = "로그아웃";
                        GetDownloadList();
                        GetPackageList();
                        // With no pending media URI, the device popup opens at most once, guarded
                        // by IsDeviceChecked. With a pending URI, the file goes straight to
                        // OnDrmSingleFile with the stored file name.
                        if (String.IsNullOrEmpty(_MediaSourceUri) == true)
                        {
                            if (IsDeviceChecked == false)
                            {
                                OnDeviceOpenPopup();
                                IsDeviceChecked = true;
                            }
                        }
                        else
                        {
                            OnDrmSingleFile(_MediaSourceUri, _filename, null, false);
                        }
                    }
                    else
                    {
                        // On a failed login, both lists are set to null rather than emptied.
                        // OnLogOut, in contrast, empties them in place and keeps the objects.
                        LoginChecked = false;
                        mnuLogOut.Text = "로그인";
                        btnlogOut.Visibility = System.Windows.Visibility.Collapsed;
                        btnlogin.Visibility = System.Windows.Visibility.Visible;
                        mPurchaseCollection = null;
                        PackageCollection = null;
                        LoginCookie = null;
                    }
                }
                else
                {
                    // A dismissed dialog still marks the device check as done, so a later
                    // successful login will not raise the device popup.
                    IsDeviceChecked = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends up here as a login error box with the
                // exception message.
                MBox.Show("", "로그인에러:" + ex.Message, MBox.Buttons.OK, MBox.Icons.Error, null);
            }
        }
        /// <summary>
        /// Opens the logout confirmation modally; the outcome is handled in OnLogOutPage_Closed.
        /// </summary>
        private void btnlogOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ModalDialogController.Launch<LogOutPage>(new LogOutPage(), OnLogOutPage_Closed, DialogStyle.Modal);
        }
        private void OnLogOutPage_Closed(object sender, ModalDialogEventArgs e)
        {
            this.Focus();
            // closeButton false means the user confirmed the logout. A dismissed dialog leaves the
            // session untouched.
            LogOutPage lp = (LogOutPage)sender; if (lp.closeButton == false)
            {
                OnLogOut();
                // The browser's token cookies and the playing item's index go only once the
                // logout is confirmed.
                CookieHelpers.ClearCookie();
                msPlayLocalFileListIndex = null;
                // Playback is stopped only when SmoothPlayer is Playing, the playlist has items
                // and LstBox has no MediaList selected. In every other case playback continues
                // after logout.
                if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Playing)
                {
                    if (mediaPlayListCollection.Count > 0)
                    {
                        if (LstBox.SelectedItem as MediaList == null)
                        {
                            tbTotalTime.Text = "00:00:00"; tbCurrentTime.Text = "00:00:00";
                            sliderTimeline.Value = 0;
                            SmoothPlayer.Position = SmoothPlayer.Position.Add(new TimeSpan(0, 0, 0));
                            btnBasicContentsIcon.Visibility = System.Windows.Visibility.Visible;
                            SmoothPlayer.Stop();
                            btnPlay.Visibility = System.Windows.Visibility.Visible;
                            btnPause.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets the session: it swaps the login and logout buttons, switches the menu text to its
        /// login label, removes the stored cookie entry, clears the stored credentials and empties
        /// the package and purchase lists. It then reloads the download list.
        /// </summary>
        private void OnLogOut()
        {
            IntPrevius = 0;
            btnlogOut.Visibility = System.Windows.Visibility.Collapsed;
            btnlogin.Visibility = System.Windows.Visibility.Visible;
            LoginChecked = false;
            mnuLogOut.Text = "로그인";
            if (siteSettings.Contains("CookieExCookies"))
            {
                siteSettings.Remove("CookieExCookies");
            }
            // Each credential key is removed and then re-added with a null value, so the keys stay
            // present with empty values. This happens only when "token" was present.
            if (siteSettings.Contains("token"))
            {
                siteSettings.Remove("token");
                siteSettings.Add("token", null);
                siteSettings.Remove("UserId");
                siteSettings.Add("UserId", null);
                siteSettings.Remove("UserPassword");
                siteSettings.Add("UserPassword", null);
                siteSettings.Remove("UserType");
                siteSettings.Add("UserType", null);
            }
            if (PackageCollection != null)
            {
                if (PackageCollection.Count > 0)
                {
                    // Items are removed from the last index down to zero, so each RemoveAt never
                    // shifts an item not yet visited.
                    for (int index = PackageCollection.Count - 1; index >= 0; index--)
                    {
                        PackageCollection.RemoveAt(index);
                    }
                }
            }
            // The purchase list is emptied only while cboVODitemList has a selection.
            if (cboVODitemList.SelectedItem != null && mPurchaseCollection != null)
            {
                for (int index = mPurchaseCollection.Count - 1; index >= 0; index--)
                {
                    mPurchaseCollection.RemoveAt(index);
                }
            }
            GetDownloadList();
        }
        /// <summary>
        /// Each wheel event moves the volume one 0.1 step whatever the size of Delta. A positive
        /// Delta steps up; zero or a negative Delta steps down.
        /// </summary>
        private void LayoutRoot_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ShowVolumeControl(true);
            if (e.Delta > 0) OnVolumnUp();
            else OnVolumnDown();
        }
        /// <summary>
        /// Lowers the volume by 0.1 while it is above zero, for example from 0.5 to 0.4. It then
        /// restarts the two-second timer that hides the volume panel.
        /// </summary>
        private void OnVolumnDown()
        {
            bd_Volume.Visibility = Visibility.Visible;
            ShowVolumeControl(true);

            if (SmoothPlayer.Volume > 0)
                SmoothPlayer.Volume = SmoothPlayer.Volume - 0.1;
            // The timer is created once and reused. Its Tick handler is attached only at creation,
            // so repeated calls never stack handlers.
            if (volumeTimer == null)
            {
                volumeTimer = new DispatcherTimer();
                volumeTimer.Interval = new TimeSpan(0, 0, 0, 2, 0);
                volumeTimer.Tick += new EventHandler(hideVolume);
            }
            // Stopping before Start restarts the countdown, so the panel hides two seconds after
            // the last change rather than after the first.
            if (volumeTimer.IsEnabled)
            {
                volumeTimer.Stop();
            }
            volumeTimer.Start();
        }
        /// <summary>
        /// Unmutes first so that a raised volume is heard, then adds 0.1 while the volume is below
        /// 1, for example from 0.9 to 1.0. Like OnVolumnDown, it restarts the hide timer.
        /// </summary>
        private void OnVolumnUp()
        {
            bd_Volume.Visibility = Visibility.Visible;
            ShowVolumeControl(true);

            Focus();

            SmoothPlayer.IsMuted = false;
            if (SmoothPlayer.Volume < 1)
                SmoothPlayer.Volume = SmoothPlayer.Volume + 0.1;

            if (volumeTimer == null)
            {
                volumeTimer = new DispatcherTimer();
                volumeTimer.Interval = new TimeSpan(0, 0, 0, 2, 0);
                volumeTimer.Tick += new EventHandler(hideVolume);
            }
            if (volumeTimer.IsEnabled)
            {
                volumeTimer.Stop();
            }
            volumeTimer.Start();
        }
        /// <summary>
        /// Stops the timer on its first tick, so each Start produces one hide.
        /// </summary>
        private void hideVolume(object sender, EventArgs e)
        {
            if (volumeTimer.IsEnabled)
            {
                volumeTimer.Stop();
            }
            ShowVolumeControl(false);
        }
        private void btnLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnLogin();
        }
        private void btnlogOut_Click(object sender, RoutedEventArgs e)
        {
            ModalDialogController.Launch<LogOutPage>(new LogOutPage(), OnLogOutPage_Closed, DialogStyle.Modal);
        }
        /// <summary>
        /// Toggles mute based on which button is showing. When btnVolume is visible, the current
        /// volume is saved in volume and the player is zeroed and muted. Otherwise the saved value
        /// is written back to both the slider and the player, so 0.7 before muting becomes 0.7
        /// again after.
        /// </summary>
        private void btnVolume_Click(object sender, RoutedEventArgs e)
        {
            bd_Volume.Visibility = Visibility.Visible;
            if (btnVolume.Visibility == Visibility.Visible)
            {
                volume = SmoothPlayer.Volume;
                SmoothPlayer.Volume = 0;
                SmoothPlayer.IsMuted = true;
                btnVolume.IsChecked = false;
                btnMuted.Visibility = System.Windows.Visibility.Visible;
                btnVolume.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                sliderVolume.Value = volume;
                SmoothPlayer.Volume = volume;
                SmoothPlayer.IsMuted = false;
                btnVolume.IsChecked = true;
                btnMuted.Visibility = System.Windows.Visibility.Collapsed;
                btnVolume.Visibility = System.Windows.Visibility.Visible;
            }
            isBdVolume = true;
        }
        /// <summary>
        /// Leaving the panel clears both hover flags and hides it right away, without waiting for
        /// the timer.
        /// </summary>
        private void bd_Volume_MouseLeave(object sender, MouseEventArgs e)
        {
            isBtnVolume = false; isBdVolume = false;
            ShowVolumeControl(false);
        }
        private void bd_Volume_MouseEnter(object sender, MouseEventArgs e)
        {

            // Only an entry that came from the volume button (isBtnVolume true) keeps the panel up
            // and restarts the hide timer.
            if (isBtnVolume)
            {
                ShowVolumeControl(true);
                if (volumeTimer == null)
                {
                    volumeTimer = new DispatcherTimer();
                    volumeTimer.Interval = new TimeSpan(0, 0, 0, 2, 0);
                    volumeTimer.Tick += new EventHandler(hideVolume);
                }
                if (volumeTimer.IsEnabled)
                {
                    volumeTimer.Stop();
                }
                volumeTimer.Start();

                isBtnVolume = true;
            }
        }
        /// <summary>
        /// btnVolume_MouseEnter sets isBtnVolume to true and bd_Volume_MouseLeave clears it. So
        /// moving off the button usually leaves the panel showing until the timer or the panel's
        /// own leave hides it.
        /// </summary>
        private void btnVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isBtnVolume)
            {
                ShowVolumeControl(false);
            }

        }
        /// <summary>
        /// Marks the pointer as over the button, shows the panel, puts keyboard focus back on the
        /// page and restarts the two-second hide timer.
        /// </summary>
        private void btnVolume_MouseEnter(object sender, MouseEventArgs e)
        {
            isBtnVolume = true;
            bd_Volume.Visibility = Visibility.Visible;
            ShowVolumeControl(true);

            this.Focus();

            if (volumeTimer == null)
            {
                volumeTimer = new DispatcherTimer();
                volumeTimer.Interval = new TimeSpan(0, 0, 0, 2, 0);
                volumeTimer.Tick += new EventHandler(hideVolume);
            }
            if (volumeTimer.IsEnabled)
            {
                volumeTimer.Stop();
            }
            volumeTimer.Start();

            if (btnVolume.IsChecked.Value)
            {
            }
        }
        /// <summary>
        /// Windowed and full-screen modes take the same path here. The show storyboards run while
        /// media is in any state but Stopped, Paused or Closed, and are stopped in those three
        /// states.
        /// </summary>
        private void LayoutRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard sbView = (Storyboard)Resources["sbView"];
            Storyboard sbViewGlobalToolbar = (Storyboard)Resources["sbViewGlobalToolbar"];
            if (DisplayManager.IsFullScreen == false)
            {
                if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Stopped || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Paused
                    || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Closed)
                {
                    sbView.Stop();
                    sbViewGlobalToolbar.Stop();
                }
                else
                {
                    sbView.Begin();
                    sbViewGlobalToolbar.Begin();
                }
            }
            else
            {
                if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Stopped || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Paused
                    || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Closed)
                {
                    sbView.Stop();
                    sbViewGlobalToolbar.Stop();
                }
                else
                {
                    sbView.Begin();
                    sbViewGlobalToolbar.Begin();
                }
            }
        }
        /// <summary>
        /// Always closes the popup menu and resets the menu buttons. In windowed mode only the
        /// global-toolbar hide storyboard is stopped. In full screen both hide storyboards run
        /// while media is playing and are stopped when it is Stopped, Paused or Closed.
        /// </summary>
        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            Storyboard sbHidden = (Storyboard)Resources["sbHidden"];
            Storyboard sbHiddenGlobalToolbar = (Storyboard)Resources["sbHiddenGlobalToolbar"];

            popupMenu.CloseChild();
            popupMenu.Hide();

            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;

            if (DisplayManager.IsFullScreen == false)
            {
                sbHiddenGlobalToolbar.Stop();
            }
            else
            {
                if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Stopped || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Paused
                    || SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Closed)
                {
                    sbHidden.Stop();
                    sbHiddenGlobalToolbar.Stop();
                }
                else
                {
                    sbHidden.Begin();
                    sbHiddenGlobalToolbar.Begin();
                }
            }
        }
        private void SmoothPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            // _duration keeps the exact TimeSpan for slider maths, while duration holds the
            // rounded seconds string for logging; for example, 125.6 s becomes "126".
            _duration = SmoothPlayer.NaturalDuration.TimeSpan;
            // The viewing logs report the total play time in whole seconds.
            duration = Convert.ToInt32(Math.Round(_duration.TotalSeconds)).ToString();
            lblInfo.Visibility = Visibility.Collapsed;
            tbTotalTime.Text = String.Format("{0:00}:{1:00}:{2:00}", _duration.Hours, _duration.Minutes, _duration.Seconds);

            // Every open runs this again, so the handler is taken off before it is added.
            SmoothPlayer.DownloadProgressChanged -= new RoutedEventHandler(SmoothPlayer_DownloadProgressChanged);
            SmoothPlayer.DownloadProgressChanged += new RoutedEventHandler(SmoothPlayer_DownloadProgressChanged);
            // Grows or shrinks the control so the video's inner area matches the video's natural
            // size. For example, with Width 800, ActualWidth 642 and 1-pixel side borders, the
            // inner width is 640; a natural width of 720 makes Width 880.
            Width = Width + (SmoothPlayer.NaturalVideoWidth - (SmoothPlayer.ActualWidth - (SmoothPlayer.BorderThickness.Left + SmoothPlayer.BorderThickness.Right)));
            Height = Height + (SmoothPlayer.NaturalVideoHeight - (SmoothPlayer.ActualHeight - (SmoothPlayer.BorderThickness.Top + SmoothPlayer.BorderThickness.Bottom)));
            _seekable = SmoothPlayer.CanSeek;
            // Only a non-seekable stream changes the slider here, turning off its hit testing. A
            // seekable stream leaves whatever value was set before.
            if (!_seekable)
            {
                sliderTimeline.IsHitTestVisible = _seekable;
            }
            // Resumes from lastViewTime, taken as whole seconds, only when SetTag is nonzero.
            // Otherwise the value is cleared so it cannot apply to a later open. A non-numeric
            // value makes Convert.ToInt64 throw.
            if (!string.IsNullOrEmpty(lastViewTime) && SetTag != 0)
            {
                TimeSpan tt = TimeSpan.FromSeconds(Convert.ToInt64(lastViewTime));
                SmoothPlayer.Position = tt;
            }
            else
            {
                lastViewTime = string.Empty;
            }
            // Without AutoPlay, neither the play timer nor any viewing log is started here.
            if (SmoothPlayer.AutoPlay)
            {
                _playTimer.Start();
                if (SetTag != 0)
                {
                    // Reports code "12" at position "0", then starts a new five-minute timer for
                    // this open.
                    SetViewingWatchLog("12", duration, "0");

                    DispatcherTimer _Playlog = new DispatcherTimer();
                    _Playlog.Interval = TimeSpan.FromMinutes(5);

                    _Playlog.Tick += (s, e1) =>
                    {
                        // Each tick sends code "04" with the rounded position while that position
                        // is below duration, for example "300" of "3600" after five minutes. The
                        // timer stops itself once the position reaches duration.
                        if (Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds, 0)) < Convert.ToInt32(duration))
                        {
                            string position = Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds, 0)).ToString();
                            SetViewingWatchLog("04", duration, position);
                        }
                        else
                        {
                            _Playlog.Stop();
                        }
                    };
                    _Playlog.Start();
                }
                btnPlay.IsChecked = true;
            }
        }
        /// <summary>
        /// 미디어 구성 완료
        /// </summary>
        private void SmoothPlayer_Load(object sender, RoutedEventArgs e)
        {
            // Builds a fresh INI_StorageCache bound to this page and installs it as the player's
            // Smooth Streaming cache. ShowLog and ErrorEvent are registered as its message and
            // error callbacks.
            cache = new MainPage.INI_StorageCache(this);
            SmoothPlayer.SmoothStreamingCache = cache;
            cache.setDelegate(new INI_StorageCache.onDelegate(ShowLog));
            cache.SetErrorDelegate(new INI_StorageCache.onDelegate(ErrorEvent));
        }
        private void ShowLog(string log)
        {
            // BeginInvoke queues the text update on the UI thread, so this callback can be called
            // from any thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                txbTitle.Text = log;
            });
        }
        private void SmoothPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Reports code "09" with the final rounded position before the timer and controls are
            // reset.
            if (SetTag != 0)
            {
                string position = Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds, 0)).ToString();
                SetViewingWatchLog("09", duration, position);
            }
            _playTimer.Stop();
            btnPlay.IsChecked = false;
            tbCurrentTime.Text = "00:00:00";
            sliderTimeline.Value = 0;
            btnPlay.Visibility = System.Windows.Visibility.Visible;
            btnPause.Visibility = System.Windows.Visibility.Collapsed;
            // Raises MediaCompleted with null event args after the UI has been reset.
            if (MediaCompleted != null)
            {
                MediaCompleted(this, null);
            }
        }
        private void SmoothPlayer_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            try
            {

                // Scales the slider's progress bar horizontally by DownloadProgress, which runs
                // from 0 to 1, so 0.25 shows a quarter-width bar. The cast requires the bar's
                // RenderTransform to be a ScaleTransform.
                var rect = sliderTimeline.ProgressBar;
                if (ScaleTransform.ScaleXProperty != null)
                    ((System.Windows.Media.ScaleTransform)(rect.RenderTransform)).SetValue(ScaleTransform.ScaleXProperty, SmoothPlayer.DownloadProgress);

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Maps each player state to the buttons, the spinner and the buffering events. Closed,
        /// Opening, Individualizing, AcquiringLicense and ClipPlaying leave the UI as it is. Any
        /// state not listed falls to the default, which hides the spinner and raises BufferingEnd.
        /// </summary>
        private void SmoothPlayer_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (SmoothPlayer.CurrentState)
                {
                    case SmoothStreamingMediaElementState.Playing:
                        btnPause.Visibility = System.Windows.Visibility.Visible;
                        btnPlay.Visibility = System.Windows.Visibility.Collapsed;
                        _playTimer.Start();
                        spinner.Visibility = System.Windows.Visibility.Collapsed;
                        if (BufferingEnd != null)
                        {
                            BufferingEnd(sender, e);
                        }

                        SmoothPlayer.Visibility = System.Windows.Visibility.Visible;
                        btnBasicContentsIcon.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case SmoothStreamingMediaElementState.Buffering:
                        // The spinner animation starts only when the spinner was hidden, so
                        // repeated Buffering events do not restart it.
                        if (spinner.Visibility == System.Windows.Visibility.Collapsed)
                        {
                            spinner.Visibility = System.Windows.Visibility.Visible;
                            spinner.Animation.Begin();
                        }

                        if (BufferingStart != null)
                        {
                            BufferingStart(sender, e);
                        }
                        break;
                    case SmoothStreamingMediaElementState.Paused:
                        btnPause.Visibility = System.Windows.Visibility.Collapsed;
                        btnPlay.Visibility = System.Windows.Visibility.Visible;
                        SetExploreLoad(5, "", "일시정지");
                        SmoothPlayer.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case SmoothStreamingMediaElementState.Stopped:
                        // The total-time text is reset only when StopClicked has subscribers.
                        // Hiding the player and showing the placeholder icon happen either way.
                        if (StopClicked != null)
                        {
                            tbTotalTime.Text = "00:00:00";
                            StopClicked(sender, e);
                        }
                        SetExploreLoad(5, "", "정지");
                        SmoothPlayer.Visibility = System.Windows.Visibility.Collapsed;
                        
                        btnBasicContentsIcon.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case SmoothStreamingMediaElementState.Closed:
                        break;
                    case SmoothStreamingMediaElementState.Opening:
                        break;

                    case SmoothStreamingMediaElementState.Individualizing:
                        break;

                    case SmoothStreamingMediaElementState.AcquiringLicense:
                        break;

                    case SmoothStreamingMediaElementState.ClipPlaying:
                        break;

                    default:
                        spinner.Visibility = System.Windows.Visibility.Collapsed;
                        if (BufferingEnd != null)
                        {
                            BufferingEnd(sender, e);
                        }
                        break;
                }

                // isErrorOccurred is cleared after every state change, whatever the new state is.
                if (isErrorOccurred)
                {
                    isErrorOccurred = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the handlers above is shown in a message box rather than
                // passed on.
                MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Moves the LiveLstBox selection one item forward when the purchase list has items, and
        /// does nothing at the last item. With no selection (index -1) it selects the first item;
        /// an empty list gives Count - 1 equal to -1 and returns.
        /// </summary>
        private void NextMoviePlay()
        {
            if (mPurchaseCollection.Count > 0)
            {
                if (LiveLstBox.Items.Count - 1 == LiveLstBox.SelectedIndex)
                    return;
                else
                    LiveLstBox.SelectedItem = LiveLstBox.Items[LiveLstBox.SelectedIndex + 1];
            }
        }
        private void SmoothPlayer_MarkerReached(object sender, TimelineMarkerRoutedEventArgs e)
        {
            TimelineMarker marker = e.Marker;
            // OnMarkerReached runs for every marker type before the type check below.
            OnMarkerReached(marker);
            // An ordinal case-insensitive comparison: only "marker", in any case, takes this
            // branch.
            if (String.Compare(marker.Type, "marker", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Marker m;
                // TryGetValue leaves m null when no marker is stored at that time, so
                // _activeMarker keeps its previous value.
                _markers.TryGetValue(marker.Time, out m);
                if (m != null)
                {
                    _activeMarker = m;
                }
            }
        }
        #region 오픈/정지/이전/다음/리스트오픈/닫기

        //오픈
        private void btnFolder_Click(object sender, RoutedEventArgs e)
        {
            FileOpen();
            this.Focus();
        }
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Each transport button puts keyboard focus back on the page after its action.
            OnStop();
            this.Focus();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            OnNext();
            this.Focus();
        }
        private void btnPrevius_Click(object sender, RoutedEventArgs e)
        {
            OnPrevius();
            this.Focus();
        }
        private void btnList_Click(object sender, RoutedEventArgs e)
        {
            // checklist is set before OnListOpenClose runs.
            checklist = true;
            OnListOpenClose();
        }
        #endregion
        #region sliderTimeline 컨트롤 시간 제어

        /// <summary>
        /// Updates the time text and moves the slider to the position as a fraction of the
        /// duration; for example, 90 s of 360 s gives 0.25. The slider update is skipped while the
        /// duration is zero, and PreventMonitorPowerdown runs on every tick.
        /// </summary>
        private void _playTimer_Tick(object sender, EventArgs e)
        {
            SetCurrentTime();
            if (_duration.TotalSeconds > 0)
            {
                // ValueChanged is detached around the assignment so this programmatic move is not
                // taken as a user seek, which would set Position and send a seek log.
                sliderTimeline.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sliderTimeline_ValueChanged);
                sliderTimeline.Value = SmoothPlayer.Position.TotalSeconds / _duration.TotalSeconds;
                sliderTimeline.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderTimeline_ValueChanged);
            }
            PreventMonitorPowerdown();
        }
        private void sliderTimeline_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            try
            {
                // The slider value is a fraction from 0 to 1. A seek happens only when the new
                // value differs from the current fraction by more than one second's worth of the
                // duration. With 200 s, the threshold is 0.005: 0.5 against 0.498 does not seek,
                // while 0.6 seeks to 120 s.
                double _currentValue = SmoothPlayer.Position.TotalSeconds / _duration.TotalSeconds;
                // The seek check runs only while CurrentState is nonzero. playstate is set to 3
                // whether or not a seek happened.
                if (SmoothPlayer.CurrentState != 0)
                {
                    if (Math.Abs(e.NewValue - _currentValue) > (1 / SmoothPlayer.NaturalDuration.TimeSpan.TotalSeconds))
                    {
                        SmoothPlayer.Position = TimeSpan.FromSeconds(e.NewValue * SmoothPlayer.NaturalDuration.TimeSpan.TotalSeconds);
                        tbCurrentTime.Text = string.Format("{0:00}:{1:00}:{2:00}", SmoothPlayer.Position.Hours, SmoothPlayer.Position.Minutes, SmoothPlayer.Position.Seconds);
                    }
                   
                    playstate = 3;
                }
                if (SetTag != 0)
                {
                    // A rising value reports code "14" and a falling or equal value reports code
                    // "15". Both send the position after any seek made above.
                    if (e.OldValue < e.NewValue)
                    {
                        String position = Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds, 0)).ToString();
                        SetViewingWatchLog("14", duration, position);
                    }
                    else
                    {
                        String position = Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds, 0)).ToString();
                        SetViewingWatchLog("15", duration, position);
                    }
                }
            }
            catch (Exception ex)
            {

            }


        }
        /// <summary>
        /// Recomputes each marker's offset for the slider's new width, using half the computed
        /// position for the margins. For example, width 600 and a marker at 30 s of 120 s give pos
        /// 150, a marker margin of 75 and an arrow margin of 77.
        /// </summary>
        private void sliderTimeline_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reposition markers
            foreach (KeyValuePair<TimeSpan, Marker> keyValuePair in _markers)
            {
                double actualWidth = sliderTimeline.ActualWidth;
                double pos = CalculateMarkerPosition(keyValuePair.Value.TimelineMarker, actualWidth);
                keyValuePair.Value.Arrow.Margin = new Thickness((pos / 2) + 2, 4.5, 0, 0);
                keyValuePair.Value.Margin = new Thickness(pos / 2, 0, 0, 0);
                keyValuePair.Value.markerGrid.Margin = new Thickness(0, -75, 0, 0);
            }
        }
        /// <summary>
        /// Returns the marker's share of the duration times the slider width, rounded up. For
        /// example, 7 s of 30 s on width 100 gives 23.33, which becomes 24. A zero _duration gives
        /// infinity or NaN instead of throwing, because the division is on doubles.
        /// </summary>
        private double CalculateMarkerPosition(TimelineMarker timeLineMarker, double sliderWidth)
        {
            double totalseconds = timeLineMarker.Time.TotalSeconds;
            double totalDuration = _duration.TotalSeconds;
            double percent = totalseconds / totalDuration;
            double pos = Math.Ceiling(sliderWidth * percent);
            return pos;
        }
        #endregion
        #endregion
    }

}
