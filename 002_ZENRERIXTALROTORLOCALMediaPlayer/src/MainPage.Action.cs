/*
 * Handles the login reply, the exit-time cookie cleanup, the video stretch mode, keyboard
 * shortcuts, window-state changes and showing or hiding the media list. The login callback reads
 * the HTTP reply and checks the JSON header status. On "200" it builds a cookie string in site
 * IsolatedStorageSettings under "CookieExCookies" and sets LoginChecked. CurrentExit reads
 * LoginChecked to decide whether that entry survives exit. Window-state methods append to
 * _ActionLog, and the Escape key reads that log to choose how to restore the layout. The list is
 * hidden or shown by changing column spans, a grid column width and the home button's margin.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Json;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using Microsoft.Web.Media.SmoothStreaming;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using System.Windows.Browser;
using System.IO;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    /// <summary>
    /// 로그인 
    /// 로그아웃
    /// </summary>
    public partial class MainPage
    {
        /// <summary>
        /// 쿠키 없으면 신규 생성
        /// </summary>
        /// <param name="ar"></param>
        void OnAsyncLoginCallback(IAsyncResult ar)
        {
            // Any exception in this callback lands in the catch, which shows an error box and
            // leaves LoginChecked and the login buttons as they were. This covers a failed
            // EndGetResponse, unparsable JSON or a missing "header" or "body" key.
            try
            {
                // AsyncState must be the HttpWebRequest itself, so the BeginGetResponse call has
                // to pass the request as its state object.
                HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
                StreamReader responseReader = new StreamReader(response.GetResponseStream());
                String responseString;
                // The reader and response are closed in finally so they are released even when
                // ReadToEnd throws. That exception still reaches the outer catch.
                try
                {
                    responseString = responseReader.ReadToEnd();
                }
                finally
                {
                    responseReader.Close();
                    response.Close();
                }

                // dynamic lets the string indexers below bind at runtime on the parsed JsonValue.
                dynamic objResponse = JsonValue.Parse(responseString);
                string strResult = string.Empty;


                // The status is taken from the "header" object's JSON text. If several "status"
                // keys appear, the last one wins. If there is none, strResult stays empty and the
                // else branch runs.
                foreach (KeyValuePair<string, JsonValue> item in objResponse["header"])
                {
                    if (item.Key == "status")
                    {
                        strResult = item.Value.ToString();
                    }
                }

                if (strResult == "200")
                {
                    IsolatedStorageSettings isoSettings = IsolatedStorageSettings.SiteSettings;

                    // The old entry is removed first because Add on a key that already exists
                    // throws.
                    if (isoSettings.Contains("CookieExCookies"))
                    {
                        isoSettings.Remove("CookieExCookies");
                    }

                    // The value is turned back into JSON text and parsed again before the runtime
                    // string conversion. Any surrounding quotes are stripped at the Append below.
                    string talrotorToken = JsonValue.Parse(objResponse["body"]["_talrotor_token"].ToString());
                    string token = JsonValue.Parse(objResponse["body"]["token"].ToString());


                    // Builds four pipe-separated cookie entries. In the first, "=" and ";" are
                    // pre-encoded as %3D and %3B, so four codes fit into one "cs" value. With
                    // codes A, B, C and D it reads
                    // "cs=screenCode%3DA%3BnetworkCode%3DB%3BosCode%3DC%3BteleCode%3DD".
                    StringBuilder builder = new StringBuilder();
                    builder.Append("cs=");
                    builder.AppendFormat("screenCode%3D{0}%3B", config.SCREENCODE);
                    builder.AppendFormat("networkCode%3D{0}%3B", config.NETWORKCODE);
                    builder.AppendFormat("osCode%3D{0}%3B", config.OSCODE);
                    builder.AppendFormat("teleCode%3D{0}", config.TELECODE);
                    builder.Append("|");
                    // Quotes are removed before encoding. Any lowercase "%3d" in the encoded token
                    // then becomes "%3D" to match the cs entry, so a token ending in "=" ends in
                    // "%3D".
                    builder.AppendFormat("_talrotor_token={0}", System.Windows.Browser.HttpUtility.UrlEncode(talrotorToken.Replace("\"", "")).Replace("%3d", "%3D"));
                    builder.Append("|");
                    builder.Append("login_onetime_www_welberix=Y");
                    builder.Append("|");
                    builder.Append("TSID=TSID_PLACEHOLDER");
                    
                    // Stored under the same key that CurrentExit removes when LoginChecked is
                    // false.
                    isoSettings.Add("CookieExCookies", builder.ToString());

                    // This callback is not on the UI thread, so control updates go through the
                    // Dispatcher. GetPackageList runs only after LoginChecked and the logout
                    // button are set.
                    Dispatcher.BeginInvoke(() =>
                    {
                        mnuLogOut.Text = "로그아웃";
                        btnlogOut.Visibility = Visibility.Visible;
                        btnlogin.Visibility = Visibility.Collapsed;
                        LoginChecked = true;
                        GetPackageList();
                    });
                }
                else
                {
                    // A non-200 status does not delete a stored cookie here. It only shows the
                    // login button and clears LoginChecked, so CurrentExit drops the entry later.
                    Dispatcher.BeginInvoke(() =>
                    {
                        btnlogOut.Visibility = Visibility.Collapsed;
                        btnlogin.Visibility = Visibility.Visible;
                        mnuLogOut.Text = "로그인";
                        LoginChecked = false;
                    });
                }
            }
            catch (System.Exception)
            {
                // The error box uses Deployment.Current.Dispatcher because the failure may happen
                // off the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() => MBox.Show("", "네트웍 연결이 원할하지 않아, 자동 로그인에 실패했습니다.", MBox.Buttons.OK, MBox.Icons.Error));

            }
        }

        private void CurrentExit(Object sender, EventArgs e)
        {
            // The stored cookie survives exit only when login was confirmed. Otherwise the
            // "CookieExCookies" entry is dropped from siteSettings.
            if (!this.LoginChecked)
            {
                if (siteSettings.Contains("CookieExCookies"))
                {
                    siteSettings.Remove("CookieExCookies");
                }
            }
        }

        #region Set Player Uniform
        /// <summary>
        /// 비율 유지, 전체를 재생화면에 맞추도록 합니다. 
        /// </summary>
        void OnUniform()
        {
            // Uniform keeps the aspect ratio. Showing btnFull while collapsing btnOrigin keeps
            // exactly one of the pair visible as the way to switch modes.
            SmoothPlayer.Stretch = Stretch.Uniform;
            btnOrigin.Visibility = Visibility.Collapsed;
            btnFull.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 비율 무시, 재생화면에 맞추기 위해 확대/축소되도록 합니다. 
        /// </summary>
        void OnUniformToFill()
        {
            // Fill stretches both axes and ignores the aspect ratio. btnOrigin becomes the visible
            // button for switching back to Uniform.
            SmoothPlayer.Stretch = Stretch.Fill;
            btnOrigin.Visibility = Visibility.Visible;
            btnFull.Visibility = Visibility.Collapsed;
        }
        #endregion
    
    
        #region- Action Key Control - 
        /// <summary>
        /// 키보드 Event
        /// </summary>
        /// <param name="e"></param>
        void MainPageKeyUp(KeyEventArgs e)
        {
            // Keys without a case here do nothing. Modifier checks are made only for A (Control)
            // and F4 (Alt).
            switch (e.Key)
            {
                case Key.F2:
                    // FileOpen is queued on the Dispatcher instead of running inside the key
                    // handler.
                    Dispatcher.BeginInvoke(() => FileOpen());
                    break;

                case Key.Down:
                    // Arrow up and down move focus to the volume slider and show the bd_Volume
                    // panel before the level changes.
                    sliderVolume.Focus();
                    bd_Volume.Visibility = Visibility.Visible;
                    OnVolumnDown();
                    break;

                case Key.Up:
                    sliderVolume.Focus();
                    bd_Volume.Visibility = Visibility.Visible;
                    OnVolumnUp();
                    break;

                case Key.Right:
                    OnNext();
                    break;

                case Key.Left:
                    OnPrevius();
                    break;

                case Key.Escape:
                    {
                        string previousState = string.Empty;
                        for (int i = _ActionLog.Count - 1; i >= 0; i--)
                        {
                            // Escape looks only at the second-to-last entry of _ActionLog, the
                            // state before the current one, so the loop is just index Count - 2.
                            // With fewer than two entries previousState stays empty and the ""
                            // case runs.
                            if (_ActionLog.Count - 2 == i)
                            {
                                previousState = _ActionLog[i];
                                break;
                            }
                        }

                        // The earlier log entry picks the restore path. The window-state cases
                        // re-run OnMaximize, OnMinimize or OnNormalmize, which append a new entry.
                        // With a log ending "Maximized", "Normal", Escape maximizes and logs
                        // "Maximized", so the next Escape finds "Normal" and the two states
                        // alternate.
                        switch (previousState)
                        {
                            // Toggles the list and leaves the full-ratio screen mode.
                            case  "OpenFullScreen" :
                                OnListOpenClose();
                                OnUnFullRaitoScreen();
                                break;


                            // Stops both hide storyboards so the toolbar and list are not hidden
                            // mid-restore. The list is collapsed before OnListOpenClose and made
                            // visible again right after.
                            case "CloseFullScreen":
                                {
                                    OnFullRaitoScreen();

                                    Storyboard sbHidden = (Storyboard)this.Resources["sbHidden"];
                                    Storyboard sbHiddenGlobalToolbar = (Storyboard)this.Resources["sbHiddenGlobalToolbar"];
                                    Grid.SetColumnSpan(sliderTimeline, 1);

                                    MediaLst.Visibility = Visibility.Collapsed;
                                    sbHidden.Stop();
                                    sbHiddenGlobalToolbar.Stop();
                                    OnListOpenClose();
                                    
                                    MediaLst.Visibility = Visibility.Visible;
                                    OnListVisibled();
                                    // The player alone needs 480 px of width and 880 px with the
                                    // list. Because the list was just made visible, a 700x400 host
                                    // normally grows to 880x450. Sizes that are already larger are
                                    // left alone.
                                    int nWidth = 480;
                                    if (MediaLst.Visibility != Visibility.Collapsed)
                                        nWidth = 480 + 400;

                                    if (Application.Current.Host.Content.ActualHeight < 450)
                                        Application.Current.MainWindow.Height = 450;

                                    if (Application.Current.Host.Content.ActualWidth < nWidth)
                                        Application.Current.MainWindow.Width = nWidth;

                                    MediaLst.Opacity = 1;
                                    Grid.SetColumnSpan(SmoothPlayer, 1);

                                    OnResizeMainWindow();
                                }

                                break;

                            // These re-apply a window state, and each one logs it again.
                            case "Maximized" : OnMaximize(); break;
                            case "Minimized": OnMinimize(); break;

                            // OnNormalmize already resets the list and enforces the minimum size.
                            // This case also stops the hide storyboards, toggles the list again
                            // and repeats the size check.
                            case "Normal":
                                {
                                    OnNormalmize();

                                    Storyboard sbHidden = (Storyboard)this.Resources["sbHidden"];
                                    Storyboard sbHiddenGlobalToolbar = (Storyboard)this.Resources["sbHiddenGlobalToolbar"];
                                    
                                    sbHidden.Stop();
                                    sbHiddenGlobalToolbar.Stop();
                                    OnListOpenClose();

                                    int nWidth = 480;
                                    if (MediaLst.Visibility != Visibility.Collapsed)
                                        nWidth = 480 + 400;

                                    if (Application.Current.Host.Content.ActualHeight < 450)
                                        Application.Current.MainWindow.Height = 450;

                                    if (Application.Current.Host.Content.ActualWidth < nWidth)
                                        Application.Current.MainWindow.Width = nWidth;

                                    MediaLst.Opacity = 1;
                                    Grid.SetColumnSpan(SmoothPlayer, 1);

                                    OnResizeMainWindow();
                                }
                                break;

                            // An empty previousState means the log has fewer than two entries.
                            // This path restores the same layout as "CloseFullScreen", except that
                            // the hide storyboards are not stopped.
                            case "":
                                {
                                    OnFullRaitoScreen();

                                    Grid.SetColumnSpan(sliderTimeline, 1);

                                    MediaLst.Visibility = Visibility.Collapsed;
                                    OnListOpenClose();

                                    MediaLst.Visibility = Visibility.Visible;
                                    OnListVisibled();
                                    int nWidth = 480;
                                    if (MediaLst.Visibility != Visibility.Collapsed)
                                        nWidth = 480 + 400;

                                    if (Application.Current.Host.Content.ActualHeight < 450)
                                        Application.Current.MainWindow.Height = 450;

                                    if (Application.Current.Host.Content.ActualWidth < nWidth)
                                        Application.Current.MainWindow.Width = nWidth;

                                    MediaLst.Opacity = 1;
                                    Grid.SetColumnSpan(SmoothPlayer, 1);

                                    OnResizeMainWindow();
                                }
                                
                                break;
                        }                        
             
                    }
                    break;

                // S stops playback and gives focus back to the page.
                case Key.S:
                    OnStop();
                    this.Focus();
                    break;

                case Key.A:
                    // A on its own does nothing. With Control held, it toggles whether the main
                    // window stays on top.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        if (Application.Current.MainWindow.TopMost)
                            OnUnTopMost();
                        else
                            OnTopMost();
                    }
                    break;

                case Key.Space:
                    // Space switches only between Playing and Paused. In any other player state it
                    // just refocuses the page.
                    if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Playing)
                    {
                        OnPause();

                    }
                    else if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Paused)
                    {

                        OnPlay();
                    }
                    this.Focus();
                    break;

                case Key.F4:
                    // F4 closes the player only while Alt is held.
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        Exit();
                    }
                    break;

                case Key.M:
                    // M flips the mute state according to the player's current IsMuted value.
                    if (!SmoothPlayer.IsMuted)
                        OnMuted();
                    else
                        OnUnMuted();
                    break;

    
            }
        }

        /// <summary>
        /// Minimize
        /// </summary>
        void OnMinimize()
        {
            // Every window-state change adds one entry to _ActionLog, and the Escape key reads it.
            // Nothing here trims the log.
            DisplayManager.OnMinimize();
            _ActionLog.Add("Minimized");
        }

        /// <summary>
        /// Maximize
        /// </summary>
        void OnMaximize()
        {
            // Maximizing swaps the caption buttons so the normal-size button shows.
            DisplayManager.OnMaximize();
            _ActionLog.Add("Maximized");
            MediaLst.Opacity = 1;
            cnvMaximizeButton.Visibility = Visibility.Collapsed;
            cnvNomalButton.Visibility = Visibility.Visible;


        }

        /// <summary>
        /// Nomalize
        /// </summary>
        void OnNormalmize()
        {
            // After logging "Normal", the caption buttons are swapped back and the list layout is
            // rebuilt. The window is kept at least 450 px high and 880 px wide while the list is
            // visible.
            DisplayManager.OnNormalmize();
            _ActionLog.Add("Normal");
            MediaLst.Opacity = 1;
            cnvMaximizeButton.Visibility = Visibility.Visible;
            cnvNomalButton.Visibility = Visibility.Collapsed;

            OnFullRaitoScreen();
            Grid.SetColumnSpan(sliderTimeline, 1);

            MediaLst.Visibility = Visibility.Collapsed;
            OnListOpenClose();

            MediaLst.Visibility = Visibility.Visible;
            OnListVisibled();
            int nWidth = 480;
            if (MediaLst.Visibility != Visibility.Collapsed)
                nWidth = 480 + 400;

            if (Application.Current.Host.Content.ActualHeight < 450)
                Application.Current.MainWindow.Height = 450;

            if (Application.Current.Host.Content.ActualWidth < nWidth)
                Application.Current.MainWindow.Width = nWidth;

            MediaLst.Opacity = 1;
            Grid.SetColumnSpan(SmoothPlayer, 1);

            OnResizeMainWindow();
        }

        /// <summary>
        /// Returns early when the requested state matches the last one applied, so the margin shift
        /// happens once per real transition and does not stack. Example: with a 400 px list and a
        /// right margin of 10, hiding sets the margin to -390 and showing returns it to 10.
        /// </summary>
        void MoveHomeBtn(bool bListBoxHide)
        {

            if (mbLastListBoxHide == bListBoxHide)
                return;

            mbLastListBoxHide = bListBoxHide;

            if (bListBoxHide)
            {
                // The list width is read before the list is collapsed, so the saved value is its
                // shown width.
                mdListBoxWidth = MediaLst.ActualWidth;
                var margin = btnBasicContentsIcon.Margin;
                margin.Right -= mdListBoxWidth;
                btnBasicContentsIcon.Margin = margin;
                MediaLst.Visibility = Visibility.Collapsed;
                // A zero-width column 1 lets the player take the list's space. Showing the list
                // restores the column to the width the list had when it was hidden.
                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);

            }
            else
            {
                // Showing the list reverses the hide using the width saved at the last hide.
                var margin = btnBasicContentsIcon.Margin;
                margin.Right += mdListBoxWidth;
                btnBasicContentsIcon.Margin = margin;
                MediaLst.Visibility = Visibility.Visible;
                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(mdListBoxWidth, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// 리스트 영역 오픈시 하단 플레어 영역
        /// </summary>
        /// <param name="p"></param>
        void OnListItemLeftMove(bool p)
        {
            // Both branches span the player, focus area, info label, trick-mode bar and timeline
            // across both columns and hide the list through MoveHomeBtn(true). Only the else
            // branch also checks the window size.
            if (p)
            {
                MediaLst.Opacity = 1;
                Grid.SetColumnSpan(SmoothPlayer, 2);
                Grid.SetColumnSpan(FocusArea, 2);
                MoveHomeBtn(true);
                Grid.SetColumnSpan(lblInfo, 2);
                Grid.SetColumnSpan(ucMovieTrickModeBar, 2);
                Grid.SetColumnSpan(sliderTimeline, 2);


            }
            else
            {
                MediaLst.Opacity = 1;
                Grid.SetColumnSpan(SmoothPlayer, 2);
                Grid.SetColumnSpan(FocusArea, 2);
                MoveHomeBtn(true);
                Grid.SetColumnSpan(lblInfo, 2);
                Grid.SetColumnSpan(ucMovieTrickModeBar, 2);
                Grid.SetColumnSpan(sliderTimeline, 2);

                // Only a host of exactly 800x300 is shrunk to 400x300. Any other size is left as
                // it is.
                if (Application.Current.Host.Content.ActualHeight == 300 && Application.Current.Host.Content.ActualWidth == 800)
                {
                    Application.Current.MainWindow.Width = 400;
                    Application.Current.MainWindow.Height = 300;

                }
            }

            // The volume panel's margin is reset after either branch.
            bd_Volume.Margin = new Thickness(0, 0, 144, 3);
        }
        #endregion
    }
}
