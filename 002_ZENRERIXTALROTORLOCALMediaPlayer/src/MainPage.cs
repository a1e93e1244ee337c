/*
 * Drives a Silverlight media page built around the SmoothStreamingMediaElement SmoothPlayer: it
 * starts playback, handles transport and volume actions, dispatches the context menu, logs in
 * automatically and picks a download folder. The two play methods sort the URL by its ending into
 * a content type on the shared cache, then set SmoothPlayer's source. They also set SetTag to 1,
 * and the transport methods check it before sending viewing logs. Each viewing log is an
 * asynchronous HTTP GET built from legacy's common parameters plus stored cookies, and
 * GetViewingWatchLog handles the reply. Transport actions also raise the page's PlayClicked and
 * PauseClicked events.
 */
using ZENRERIX.TALROTOR.LOCAL.Framework.Core;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Json;
using System.Net;
using System.Net.Browser;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        #region [ Custom Method - DRM ]
        /// <summary>
        /// Classifies broadURL, marks the session for viewing logs and, when drmKey is non-empty,
        /// points SmoothPlayer's license acquirer at drmServerURL with drmKey as challenge custom
        /// data, then sets the source with AutoPlay on.
        /// </summary>
        private void PlayDRM(string broadURL, string drmKey, string drmServerURL)
        {
            btnBasicContentsIcon.Visibility = Visibility.Collapsed;
            Uri uriPlay = null;
            if (broadURL.StartsWith("http"))
            {
                uriPlay = new Uri(broadURL);
            }
            else
            {
                uriPlay = new Uri(String.Format("file://{0}", broadURL));
            }
            INI_StorageCache.ContentType contentType = INI_StorageCache.ContentType.Unkonwn;
            // The ending is checked on the whole string, case-insensitively and in this order:
            // "ismv" or "mp4" gives PIFF, "manifest" gives SSM, "mpd" gives DASH, and anything
            // else stays Unkonwn. For example ".../a.isml/Manifest" gives SSM, while "a.mp4?x=1"
            // stays Unkonwn because of its query.
            if (broadURL.EndsWith("ismv", StringComparison.OrdinalIgnoreCase) ||
                broadURL.EndsWith("mp4", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.PIFF;
            }
            else if (broadURL.EndsWith("manifest", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.SSM;
            }
            else if (broadURL.EndsWith("mpd", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.DASH;
            }
            cache.contentType = contentType;

            // OnPlay, OnStop, OnNext and OnPrevius send viewing logs only while SetTag is
            // non-zero, so this switches logging on for the new content.
            SetTag = 1;
            #region [DRM, license Setting]
            //drm license 
            if (!string.IsNullOrEmpty(drmKey))
            {
                // RelativeOrAbsolute lets the server address be either a full URL or a relative
                // one.
                SmoothPlayer.LicenseAcquirer.LicenseServerUriOverride = new Uri(drmServerURL, UriKind.RelativeOrAbsolute);
                SmoothPlayer.LicenseAcquirer.ChallengeCustomData = drmKey;
            }
            #endregion
            #region [Play : Set URl Path]
            SmoothPlayer.SmoothStreamingSource = new Uri(broadURL, UriKind.RelativeOrAbsolute);
            SmoothPlayer.AutoPlay = true;            
            #endregion   
        }

        #endregion
        /// <summary>
        /// Same steps as PlayDRM without the license settings: classify the URL, set SetTag, then
        /// set the source with AutoPlay on.
        /// </summary>
        private void PlayNonDRM(string broadURL)
        {
            btnBasicContentsIcon.Visibility = Visibility.Collapsed;
            Uri uriPlay = null;
            if (broadURL.StartsWith("http"))
            {
                uriPlay = new Uri(broadURL);
            }
            else
            {
                uriPlay = new Uri(String.Format("file://{0}", broadURL));
            }
            INI_StorageCache.ContentType contentType = INI_StorageCache.ContentType.Unkonwn;
            if (broadURL.EndsWith("ismv", StringComparison.OrdinalIgnoreCase) ||
                broadURL.EndsWith("mp4", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.PIFF;
            }
            else if (broadURL.EndsWith("manifest", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.SSM;
            }
            else if (broadURL.EndsWith("mpd", StringComparison.OrdinalIgnoreCase))
            {
                contentType = INI_StorageCache.ContentType.DASH;
            }
            cache.contentType = contentType;

            SetTag = 1;
            #region [Play : Set URl Path]
            SmoothPlayer.SmoothStreamingSource = new Uri(broadURL, UriKind.RelativeOrAbsolute);
            SmoothPlayer.AutoPlay = true;          
            #endregion   
        }

        /// <summary>
        /// Sends a viewing log with empty play times and user fields; OnPlay uses it with log type
        /// "12".
        /// </summary>
        private void SetViewingWatchLog(string pLogType)
        {
            Dictionary<string, string> pDictionary = null;
            // SetCommonParameter supplies the shared base set. Dictionary.Add throws if that set
            // already holds any key added below, so these keys must not overlap with it.
            pDictionary = legacy.SetCommonParameter();
            pDictionary.Add("mediaCode", pMediaCode);
            pDictionary.Add("relateMediaCode", pRelateMediaCode);
            pDictionary.Add("vodType", pVodType);
            pDictionary.Add("logType", pLogType);
            pDictionary.Add("playerType", "W0800");
            pDictionary.Add("streamType", "MSS");
            pDictionary.Add("streamCode", "NORMAL");
            pDictionary.Add("authType", "PAY");
            pDictionary.Add("prerollYN", "N");
            // Play times are left empty here; the three-argument overload fills them.
            pDictionary.Add("totalPlayTime", "");
            pDictionary.Add("lastPlayTime", "");
            pDictionary.Add("pocType", "WEB_PLAYER");
            pDictionary.Add("cpuCore", "");
            pDictionary.Add("cpuClockSpeed", "");
            pDictionary.Add("deviceName", "");
            pDictionary.Add("cpuLoad", "");
            pDictionary.Add("userNo", "");
            pDictionary.Add("userId", "");
            pDictionary.Add("loginIp", "");
            pDictionary.Add("rssi", "");
            pDictionary.Add("ssid", "");

            var pParameters = legacy.GetParameterResult(pDictionary);

            // All parameters travel in the query string of the logging address.
            Uri pUri = new Uri(String.Format("{0}?{1}", config.VIEWING_LOG, pParameters));
            // Registering the client HTTP stack for both schemes lets the request carry the
            // CookieContainer set below, which the browser stack does not support.
            IWebRequestCreate httpRegister = WebRequestCreator.ClientHttp;
            WebRequest.RegisterPrefix("http://", httpRegister);
            WebRequest.RegisterPrefix("https://", httpRegister);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pUri);
            request.CookieContainer = new CookieContainer();
            // CookieCollection쿠키 컬렉션에서 CookieContainer 컨테이너 
            var cookies = legacy.GetCookieInfo();
            if (cookies != null)
                foreach (var item in cookies)
                {
                    // Each stored cookie is re-sent to the API host with a one-day expiry; with
                    // no Domain of its own it takes that host, which CookieContainer.Add accepts.
                    request.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new System.Net.Cookie(item.Key, item.Value) { Path = "/", Expires = System.DateTime.UtcNow.AddDays(1) });
                }
            // The reply arrives on a background thread in GetViewingWatchLog, which gets the
            // request back from AsyncState.
            request.BeginGetResponse(new AsyncCallback(GetViewingWatchLog), request);
        }

        /// <summary>
        /// Like the one-argument overload, but it carries the total and last play times in seconds
        /// and takes the user number and user id from siteSettings. OnStop, OnNext and OnPrevius
        /// call it.
        /// </summary>
        private void SetViewingWatchLog(string pLogType, string ptotalPlayTime, string plastPlayTime)
        {
            Dictionary<string, string> pDictionary = null;
            pDictionary = legacy.SetCommonParameter();
            pDictionary.Add("mediaCode", pMediaCode);
            pDictionary.Add("relateMediaCode", pRelateMediaCode);
            pDictionary.Add("vodType", pVodType);
            pDictionary.Add("logType", pLogType);
            pDictionary.Add("playerType", "W0800");
            pDictionary.Add("streamType", "MSS");
            pDictionary.Add("streamCode", "NORMAL");
            pDictionary.Add("authType", "PAY");
            pDictionary.Add("prerollYN", "N");
            pDictionary.Add("totalPlayTime", ptotalPlayTime);
            pDictionary.Add("lastPlayTime", plastPlayTime);
            pDictionary.Add("pocType", "WEB_PLAYER");
            pDictionary.Add("cpuCore", "");
            pDictionary.Add("cpuClockSpeed", "");
            pDictionary.Add("deviceName", "");
            pDictionary.Add("cpuLoad", "");
            // Without a stored "userno" the log sends "0" instead.
            if (siteSettings.Contains("userno"))
            {
                pDictionary.Add("userNo", siteSettings["userno"].ToString());
            }
            else pDictionary.Add("userNo", "0");
            // The stored id is encrypted and is decrypted with config.CRYPTOGRAPHY_KEY. With no
            // stored id the "userId" key is left out entirely, unlike the other overload, which
            // sends it empty.
            if (siteSettings.Contains("UserId"))
            {
                pDictionary.Add("userId", ASECryptography.Decrypt(siteSettings["UserId"].ToString(), config.CRYPTOGRAPHY_KEY));
            }
            pDictionary.Add("loginIp", "");
            pDictionary.Add("rssi", "");
            pDictionary.Add("ssid", "");
            var pParameters = legacy.GetParameterResult(pDictionary);

            Uri pUri = new Uri(String.Format("{0}?{1}", config.VIEWING_LOG, pParameters));
            IWebRequestCreate httpRegister = WebRequestCreator.ClientHttp;
            WebRequest.RegisterPrefix("http://", httpRegister);
            WebRequest.RegisterPrefix("https://", httpRegister);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pUri);
            request.CookieContainer = new CookieContainer();
            // CookieCollection쿠키 컬렉션에서 CookieContainer 컨테이너 
            var cookies = legacy.GetCookieInfo();
            if (cookies != null)
                foreach (var item in cookies)
                {
                    request.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new System.Net.Cookie(item.Key, item.Value) { Path = "/", Expires = System.DateTime.UtcNow.AddDays(1) });
                }
            request.BeginGetResponse(new AsyncCallback(GetViewingWatchLog), request);
        }

        /// <summary>
        /// Ends the request, reads the whole body, then parses it as JSON and scans its "header"
        /// object for "status". Any exception, such as a network error, a non-JSON body or a
        /// missing header, is caught and dropped, so nothing reaches the player.
        /// </summary>
        private void GetViewingWatchLog(IAsyncResult ar)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string result;
                // The finally block closes the reader and the response even if reading fails,
                // before the exception goes on to the outer catch.
                try
                {
                    result = sr.ReadToEnd();
                }
                finally
                {
                    sr.Close();
                    response.Close();
                }

                dynamic json = JsonValue.Parse(result);
                string status = string.Empty;
                // Enumerating as key/value pairs needs "header" to be a JSON object; any other
                // shape throws into the catch below.
                foreach (KeyValuePair<string, JsonValue> item in json["header"])
                {
                    if (item.Key == "status")
                    {
                        // JsonValue.ToString returns JSON text, so a string status keeps its
                        // quotes, for example "\"OK\"".
                        status = item.Value.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SetExploreLoad runs before the state check, so it fires even when nothing is playing.
        /// The pause, and raising PlayClicked then PauseClicked in that order, happen only from
        /// Playing.
        /// </summary>
        private void OnPause()
        {
            SetExploreLoad(5, "", "중지");
            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
            {
                SmoothPlayer.Pause();
                OnPlayClicked();
                OnPauseClicked();
            }
        }
        /// <summary>
        /// Only shows the delete confirmation popup; the deletion itself happens elsewhere.
        /// </summary>
        private void OnMenuItemDelete()
        {
            PopupDeleteAlert.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Saves the slider level in volume so OnUnMuted can put it back, drops the slider to 0,
        /// and shows the volume display for two seconds.
        /// </summary>
        private void OnMuted()
        {
            SmoothPlayer.IsMuted = true;
            volume = sliderVolume.Value;
            sliderVolume.Value = 0;
            btnMuted.Visibility = Visibility.Visible;
            bd_Volume.Visibility = Visibility.Visible;
            ShowVolumeControl(true);

            // The timer is created once, so hideVolume is attached only once however often this
            // runs.
            if (volumeTimer == null)
            {
                // Create the timer
                volumeTimer = new DispatcherTimer();
                // Set the timer to go off every two seconds
                volumeTimer.Interval = new TimeSpan(0, 0, 0, 2, 0);
                volumeTimer.Tick += new EventHandler(hideVolume);
            }
            // Stopping before Start restarts the two-second countdown, so repeated presses keep
            // the display up for a full two seconds after the last one.
            if (volumeTimer.IsEnabled)
            {
                volumeTimer.Stop();
            }
            volumeTimer.Start();
        }

        /// <summary>
        /// Restores the slider to the level saved by OnMuted and shows the volume display for the
        /// same two-second span.
        /// </summary>
        private void OnUnMuted()
        {
            SmoothPlayer.IsMuted = false;
            sliderVolume.Value = volume;
            bd_Volume.Visibility = Visibility.Visible;
            ShowVolumeControl(true);

            if (volumeTimer == null)
            {
                // Create the timer
                volumeTimer = new DispatcherTimer();
                // Set the timer to go off every two seconds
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
        /// Always resets the total time text and shows the basic icon. Only from Playing does it
        /// log, stop, reset the buttons and raise PlayClicked then PauseClicked.
        /// </summary>
        private void OnStop()
        {
            tbTotalTime.Text = "00:00:00";
            btnBasicContentsIcon.Visibility = Visibility.Visible;
            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
            {
                if (SetTag != 0)
                {
                    // The position is read before Stop so the log gets where playback was.
                    // Math.Round rounds half to even, so 83.6 s gives "84" and 82.5 s gives "82".
                    string playt = System.Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds)).ToString();
                    SetViewingWatchLog("13", duration, playt);
                }
                SmoothPlayer.Stop();
                SmoothPlayer.Visibility = Visibility.Visible;
                btnPlay.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Collapsed;
                OnPlayClicked();
                OnPauseClicked();
            }
        }
        /// <summary>
        /// Only while Playing: jumps 5 s ahead, logs type "14" with the new position and sets
        /// playstate to 2.
        /// </summary>
        private void OnNext()
        {
            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
            {
                SmoothPlayer.Position = SmoothPlayer.Position.Add(new TimeSpan(0, 0, 5));
                if (SetTag != 0)
                {
                    string playt = System.Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds)).ToString();
                    SetViewingWatchLog("14", duration, playt);
                }
                playstate = 2;
            }
        }
        /// <summary>
        /// Only while Playing: jumps 5 s back, or to the start if less than 5 s has played, logs
        /// type "15" and sets playstate to 1.
        /// </summary>
        private void OnPrevius()
        {
            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
            {
                // Exactly 5 s takes this branch and lands on 0; for example 12 s becomes 7 s.
                if (SmoothPlayer.Position >= new TimeSpan(0, 0, 5))
                {
                    SmoothPlayer.Position = SmoothPlayer.Position.Add(new TimeSpan(0, 0, -5));
                    if (SetTag != 0)
                    {
                        string playt = System.Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds)).ToString();
                        SetViewingWatchLog("15", duration, playt);
                    }
                    playstate = 1;
                }
                else
                {
                    // Under 5 s, playback goes back to the start, with the timeline slider and time
                    // text at zero.
                    SmoothPlayer.Position = new TimeSpan(0, 0, 0);
                    sliderTimeline.Value = 0;
                    tbCurrentTime.Text = "00:00:00";
                    if (SetTag != 0)
                    {
                        string playt = System.Convert.ToInt32(Math.Round(SmoothPlayer.Position.TotalSeconds)).ToString();
                        SetViewingWatchLog("15", duration, playt);
                    }
                    playstate = 1;
                }
            }
        }
        /// <summary>
        /// Hides the icon and comment, then logs. From Paused it resumes playback. From Closed or
        /// Stopped it restarts the selected item from whichever list is visible. Other states get
        /// only the logs.
        /// </summary>
        private void OnPlay()
        {
            
            btnBasicContentsIcon.Visibility = Visibility.Collapsed;
            ucPlayComment.Visibility = Visibility.Collapsed;
            SetExploreLoad(5, "", "재생");
            if (SetTag != 0)
            {
                // The log is sent before the state check, so a press in any state logs type "12"
                // once SetTag is set.
                SetViewingWatchLog("12");
            }
            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Paused)
            {
                SmoothPlayer.Play();
                OnPlayClicked();
            }
            else if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Closed ||
                SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Stopped)
            {
                // The file list, when visible, wins; an index of -1 means nothing is selected and
                // nothing starts.
                if (LstBox.Visibility == Visibility.Visible)
                {
                    int index = LstBox.SelectedIndex;
                    if (index != -1)
                    {
                        MediaPlay(index, null);
                    }
                }
                else
                {
                    int index = LiveLstBox.SelectedIndex;
                    if (index != -1)
                    {
                        // The live list's selected index is used directly on mPurchaseCollection,
                        // so the two must hold their items in the same order.
                        string code = mPurchaseCollection[index].vod_code.ToString();
                        string drm_yn = mPurchaseCollection[index].drm_yn.ToString();
                        ShowLog(mPurchaseCollection[index].subject.ToString());
                        SetExploreLoad(6, "", mPurchaseCollection[index].subject.ToString());
                        GetLivePlayList(code, drm_yn);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the always-on-top button for its undo button once DisplayManager has raised the
        /// window.
        /// </summary>
        private void OnTopMost()
        {
            DisplayManager.OnTopMost();
            btnUpView.Visibility = Visibility.Collapsed;
            btnUnTopMost.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The null check skips raising the event when no handler is attached; the event args are
        /// passed as null.
        /// </summary>
        private void OnPlayClicked()
        {
            if (PlayClicked != null)
            {
                PlayClicked(this, null);
            }
        }
        private void OnPauseClicked()
        {
            if (PauseClicked != null)
            {
                PauseClicked(this, null);
            }
        }

        /// <summary>
        /// The second argument is SmoothPlayer's current mute flag.
        /// </summary>
        private void OnSoundChanged()
        {
            if (SoundChanged != null)
            {
                SoundChanged(this, SmoothPlayer.IsMuted);
            }
        }

        private void OnStopClicked()
        {
            if (StopClicked != null)
            {
                StopClicked(this, null);
            }
        }

        #region [ Context Menu Action - Method ]
        /// <summary>
        /// Runs the action whose name matches e.Tag; unknown tags do nothing. Afterwards the menu
        /// is hidden in every case and the menu button replaces its toggle. e.Tag must not be null,
        /// because ToString is called on it.
        /// </summary>
        private void OnMenuList(MenuEventArgs e)
        {
            switch (e.Tag.ToString())
            {
                case "mnuFileOpen":
                    FileOpen();
                    break;
                // Acts as a toggle: it pauses from Playing, resumes from Paused and does nothing
                // in other states.
                case "mnuPause":
                    if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
                    {
                        OnPause();
                    }
                    else if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Paused)
                    {
                        OnPlay();
                    }
                    break;
                case "mnuStop":
                    OnStop();
                    break;
                case "mnuPrevius":
                    OnPrevius();
                    break;
                case "mnuNext":
                    OnNext();
                    break;
                case "mnuVolumeUp":
                    OnVolumnUp();
                    break;
                case "mnuVolumeDown":
                    OnVolumnDown();
                    break;
                case "mnuMuted":
                    OnMuted();
                    break;
                case "mnuOriginRatio":
                    OnUniform();
                    break;
                case "mnuFullRatio":
                    OnUniformToFill();
                    break;
                case "mnuMaxRatio":
                    if (App.Current.Host.Content.IsFullScreen)
                    {
                        OnFullRaitoScreen();
                    }
                    else
                    {
                        OnUnFullRaitoScreen();
                    }
                    break;
                case "mnuTopMost":
                    OnTopMost();
                    break;
                case "mnuVerInfo":
                    VersionInfo();
                    break;
                case "mnuKeyBoard":
                    KeyBoardUseGuide();
                    break;
                case "mnuCustomer":
                    CustomerCenter();
                    break;
                case "mnuTalrotorHome":
                    TalrotorHome();
                    break;
                case "mnuLogOut":
                    if (LoginChecked)
                    {
                        UI.ModalDialogController.Launch<UI.LogOutPage>(new UI.LogOutPage(), OnLogOutPage_Closed, DialogStyle.Modal);
                    }
                    else
                    {
                        // The Contains guard keeps Add from throwing when "MainLogin" is already
                        // stored.
                        if (!siteSettings.Contains("MainLogin"))
                        {
                            siteSettings.Add("MainLogin", "0");
                        }
                        OnLogin();
                    }
                    break;
                case "mnuExit":
                    Exit();
                    break;
                case "mnuDevics":
                    if (LoginChecked)
                    {
                        OnDeviceOpenPopup();
                    }
                    else
                    {
                        // The flag is cleared before the login starts, while a logged-in user gets
                        // the device popup directly.
                        IsDeviceChecked = false;
                        OnLogin();
                    }
                    break;
            }

            popupMenu.Hide();
            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Logs in from the encrypted id, password and type in siteSettings. All three keys must exist
        /// and yield non-empty values; otherwise nothing is sent and no message is shown.
        /// </summary>
        private void OnAutoLogin()
        {
            // A fresh GatewayLegacy replaces the shared one that the viewing-log methods also use.
            legacy = new GatewayLegacy();
            string talrotorId = string.Empty;
            string talrotorPw = string.Empty;
            string talrotorType = string.Empty;
            if (siteSettings.Contains("UserId") &&
                siteSettings.Contains("UserPassword") &&
                siteSettings.Contains("UserType"))
            {
                // A null stored value leaves its string empty, so the check below fails and no
                // login is sent.
                if (siteSettings["UserId"] != null)
                    talrotorId = ASECryptography.Decrypt(siteSettings["UserId"].ToString(), config.CRYPTOGRAPHY_KEY);
                if (siteSettings["UserPassword"] != null)
                    talrotorPw = ASECryptography.Decrypt(siteSettings["UserPassword"].ToString(), config.CRYPTOGRAPHY_KEY);
                if (siteSettings["UserType"] != null)
                    talrotorType = siteSettings["UserType"].ToString();
            }


            if (talrotorId != string.Empty && talrotorId != "" && talrotorPw != string.Empty && talrotorPw != "" && talrotorType != string.Empty && talrotorType != "")
            {
                // The message goes through the dispatcher so it is shown on the UI thread.
                if (!pCurrentOnline)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => { MBox.Show("", "네트웍 연결이 원할하지 않아, 자동 로그인에 실패했습니다.", MBox.Buttons.OK, MBox.Icons.Error, null); });
                }
                else
                {
                    Dictionary<string, string> pDictionary = legacy.SetCommonParameter();
                    // The id and password are URL-encoded before the parameters are joined; the
                    // login type is not.
                    pDictionary.Add("userId", HttpUtility.UrlEncode(talrotorId));
                    pDictionary.Add("password", HttpUtility.UrlEncode(talrotorPw));
                    pDictionary.Add("loginType", talrotorType);
                    pDictionary.Add("userType", "");
                    string sParameter = legacy.GetParameterResult(pDictionary);

                    Uri uri = new Uri(String.Format("{0}?{1}", config.LOGIN_ADDR, sParameter));
                    // The request goes to the bare login address, and the parameters travel as a
                    // form-encoded POST body.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(config.LOGIN_ADDR);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    request.BeginGetRequestStream(new AsyncCallback(asynchronousResult =>
                    {
                        try
                        {
                            HttpWebRequest req = (HttpWebRequest)asynchronousResult.AsyncState;
                            // request and req are the same object, since request is passed as the
                            // async state.
                            Stream postStream = request.EndGetRequestStream(asynchronousResult);
                            byte[] byteArray = UTF8Encoding.UTF8.GetBytes(sParameter);
                            postStream.Write(byteArray, 0, byteArray.Length);
                            postStream.Close();
                            // OnAsyncLoginCallback handles the login reply.
                            req.BeginGetResponse(new AsyncCallback(OnAsyncLoginCallback), req);
                        }
                        catch (Exception ex)
                        {
                            // This callback runs off the UI thread.
                            Deployment.Current.Dispatcher.BeginInvoke(() => MessageBox.Show(ex.Message.ToString()));
                        }
                    }), request);
                }
            }
        }
        #region [Folder the]
        /// <summary>
        /// IsActivate lets only one folder window open at a time; the Closing handler clears it.
        /// The new window is placed relative to the main window and stays on top.
        /// </summary>
        private void btnPostionChange_Click(object sender, RoutedEventArgs e)
        {
            if (IsActivate)
                return;
            FolderDialog windowContent = new FolderDialog();
            IsActivate = true;
            window = new Window();
            windowContent.CurrentWindow = window;
            // IsCancel starts as true, so closing the window counts as a cancel unless the dialog
            // clears it first.
            windowContent.IsCancel = true;

            window.Title = "talrotor 다운로드 보관함";
            window.Content = windowContent;
            window.Height = 487;
            window.Width = 320;            
            window.WindowStyle = WindowStyle.SingleBorderWindow;
            //파일 열기 창을 열고 나면 위치가 중앙으로 이동하기 때문에, 메인 window의 위치를 기준으로 잡도록 함. 
            window.Top = Application.Current.MainWindow.Top + 28;
            window.Left = Application.Current.MainWindow.Left + 320;
            window.Show();
            window.TopMost = true;
            window.Closing += (s, e1) =>
            {
                if (!windowContent.IsCancel)
                { 
                    // The folder shown is read from siteSettings, not from the dialog object.
                    String movFilePath = string.Empty;
                    // A stored myDocument path wins over the default "talrotor" folder under My
                    // Documents.
                    if (siteSettings.Contains("myDocument"))
                    {
                        movFilePath = siteSettings["myDocument"].ToString();
                    }
                    else
                    {
                        // The default folder sits under My Documents and ends with a backslash.
                        movFilePath = String.Format("{0}\\{1}\\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "talrotor");
                    }
                    
                    // This is false only when "myDocument" is stored as an empty string; then the
                    // list is cleared and a no-files message is shown.
                    if (!string.IsNullOrEmpty(movFilePath))
                    {
                        txtFileBlock.Text = movFilePath;
                        tooltipFile.Content = movFilePath;

                        string arrMov = movFilePath;

                        #region [선택된 폴더의 파일 가져오기]
                        // EnumerateFiles returns only the files directly in this folder, not those
                        // in subfolders.
                        GetFileDirectoryList(Directory.EnumerateFiles(arrMov));
                        #endregion
                    }
                    else
                    {
                        txtFileBlock.Text = "";
                        tooltipFile.Content = "";
                        mediaPlayListCollection.Clear();
                        ucPlayComment.Visibility = Visibility.Visible;
                        ucPlayComment.Text = "파일 목록이 없습니다.";
                    }
                }
                IsActivate = false;
                // Leaving Cancel false lets the window close in both the confirmed and the
                // cancelled case.
                e1.Cancel = false;
            };
            // Focus returns to the main window and both menus close as soon as the folder window
            // opens.
            MainWindow.Focus();
            contextMenu.Hide();
            popupMenu.Hide();
        }
        #endregion
        #region [ File Open ]
        /// <summary>
        /// Gets a path from the shell open-file dialog and passes it straight to OnFileRead.
        /// </summary>
        private void GetFileOpen()
        {
            string fName = GetShellOpenFile();
            OnFileRead(fName);
        }
        #endregion
    }
}
