/*
 * Turns a playback service's answer into playback on the Smooth Streaming player.
 * OnDrmPlayerCallBack reads the DRM answer for a media source, picks a licence server by
 * licServerOrder and sets up the player's licence acquirer and source; any result code other than
 * "000" goes to ShowContentAnswer. GetLivePlayList sends a stream request with the common
 * parameters and login cookies, and OnLivePlayCallBack sends the answer to PlayNonDRM, PlayDRM or
 * ShowContentAnswer. Both callbacks run off the UI thread, so their UI work is posted through the
 * dispatcher. drm_license_server_list and drm_license_server_str are written by both paths and
 * hold what a licence retry uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Net.NetworkInformation;
using GalnoTra;
using System.Windows.Browser;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer;
using System.Windows.Interactivity;
using Microsoft.Web.Media.SmoothStreaming;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;


using System.Json;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        #region [콜백 - onDrmPlayerCallBack]
        /// <summary>
        /// 콜백(각 지점별 결과에 대한 처리)
        /// </summary>
        /// <param name="asyncResult"></param>
        private void OnDrmPlayerCallBack(IAsyncResult asyncResult, string mediaCd, string noCache, string MediaSourceUri, int licServerOrder = 0, object selectItem = null)
        {
            // Every failure in this callback, including a missing JSON key or a bad cast, lands in
            // the outer catch; only a failed request is shown as a network problem.
            try
            {
                // The request object comes back as AsyncState, so the caller must pass the same
                // HttpWebRequest to BeginGetResponse. EndGetResponse throws a WebException when
                // the request fails, and the outer catch reports that as a network problem.
                var request = (HttpWebRequest)asyncResult.AsyncState;
                var response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                var streamReader = new StreamReader(response.GetResponseStream());
                dynamic drmJsonCd;
                // The reader and the response are closed in finally, so the connection is released
                // even when parsing throws. drmJsonCd is dynamic, so every later lookup on it is
                // resolved at run time.
                try
                {
                    drmJsonCd = JsonValue.Parse(streamReader.ReadToEnd());
                }
                finally
                {
                    streamReader.Close();
                    response.Close();
                }
                JsonValue drmStreamList = drmJsonCd["body"]["stream"];        //drm_stream_list
                // The code is parsed again from its JSON text. "000" means success, and any other
                // code is passed on to ShowContentAnswer.
                dynamic resultCode = JsonValue.Parse(drmJsonCd["body"]["result"]["code"].ToString());

                if (resultCode == "000")
                {
                    JsonValue drmBillStream = drmJsonCd["body"]["bill"]["stream"];

                    // The list is written on the callback thread, not through the dispatcher. It
                    // is kept so that a later licence failure can try another entry.
                    drm_license_server_list = (JsonArray)drmStreamList["drm_license_server_list"];
                    // licServerOrder indexes the list. With two servers, order 0 or 1 picks an
                    // entry, while order 2 leaves drm_license_server_str at whatever value it
                    // already held.
                    if (drm_license_server_list.Count > 0 && licServerOrder < drm_license_server_list.Count)
                    {
                        drm_license_server_str = (string)drm_license_server_list[licServerOrder];
                    }

                    // An empty server string ends the callback with no message and no playback.
                    if (drm_license_server_str == "")
                    {
                        return;
                    }

                    string drmServerURL     = drm_license_server_str;                                                           //drm_license_url
                    // Each value is parsed again from its JSON text and cast to string, which
                    // drops the quotes. A missing key throws into the outer catch.
                    string drmKey           = (string)JsonValue.Parse(drmStreamList["drm_license_assertion"].ToString());    //drm_license_assertion
                    string broadURL         = (string)JsonValue.Parse(drmStreamList["broadcast"]["broad_url"].ToString());   //broad_url
                    string LicenseDate      = (string)JsonValue.Parse(drmBillStream["exp_date"].ToString());   //exp_date
                    string securityCode     = "SECURITY_CODE_PLACEHOLDER";       //CMS 에서 발급
                    // The owner id takes the last three characters of mediaCd and the first three
                    // of noCache. For example, "AB12345" and "987654" give "cj*talrotor/345/987".
                    // Either value shorter than three characters throws here.
                    string licOwnerid       = "cj*talrotor/" + mediaCd.Substring(mediaCd.Length - 3, 3) + "/" + noCache.ToString().Substring(0, 3);       //CMS 에서 발급 

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    { 
                            lblInfo.Visibility = Visibility.Visible;
                            lblInfo.Text = "영상 재생 준비중입니다."; 

                    });

                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        try
                        {
                            Uri MediaUri = null;

                            if (MediaSourceUri.StartsWith("http"))
                            {
                                MediaUri = new Uri(MediaSourceUri);
                            }
                            else
                            {
                                MediaUri = new Uri(MediaSourceUri);
                            }

                            // The content type comes from the end of the URI, ignoring case.
                            // "a.ISMV" and "a.mp4" give PIFF, ".../Manifest" gives SSM and "a.mpd"
                            // gives DASH; any other ending stays Unkonwn.
                            INI_StorageCache.ContentType type = INI_StorageCache.ContentType.Unkonwn;

                            if (MediaSourceUri.EndsWith("ismv", StringComparison.OrdinalIgnoreCase) || MediaSourceUri.EndsWith("mp4", StringComparison.OrdinalIgnoreCase))
                            {
                                type = INI_StorageCache.ContentType.PIFF;

                            }
                            else if (MediaSourceUri.EndsWith("manifest", StringComparison.OrdinalIgnoreCase))
                            {
                                type = INI_StorageCache.ContentType.SSM;
                            }
                            else if (MediaSourceUri.EndsWith("mpd", StringComparison.OrdinalIgnoreCase))	 
                            {
                                type = INI_StorageCache.ContentType.DASH;
                            }


                            cache.contentType = type;
                            
                            SetTag = 0;

                            // The licence server URI and the assertion, which is sent as the
                            // challenge's custom data, are set before the source is assigned.
                            SmoothPlayer.LicenseAcquirer.LicenseServerUriOverride = new Uri(drmServerURL);
                            SmoothPlayer.LicenseAcquirer.ChallengeCustomData = drmKey;
                            SmoothPlayer.SmoothStreamingSource = MediaUri;
                            // The handler is removed before it is added, so only one subscription
                            // remains when this runs again for another file or a retry. Without
                            // this, MediaOpened would run the handler once for each earlier run.
                            SmoothPlayer.MediaOpened -= SmoothPlayer_MediaOpened;
                            SmoothPlayer.MediaOpened += SmoothPlayer_MediaOpened;

                            // The nearest ListBoxItem above the clicked element is passed on to be
                            // highlighted.
                            SetHighlightLocalFileListBoxItem(Utils.FindVisualAncestorByType(selectItem as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem);
                           
                        }
                        catch (Exception exception)
                        {
                            // A malformed file is reported as a file error and any other failure
                            // with its own message; both stop playback.
                            if (exception.Message.ToString().Equals("Malformed file format."))
                            {
                                ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("", "파일 오류로 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                            }
                            else
                            {
                                ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("", exception.Message, MBox.Buttons.OK, MBox.Icons.Error);
                            }
                            // Playback stops after either message.
                            OnStop();
                        }
                    });
                    
                }
                else
                {
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        // Quotes are stripped from the code's JSON text, so "\"060\"" becomes 060
                        // for the switch.
                        string resultMessage = resultCode.ToString().Replace("\"", "");//resultcode
                        _MediaSourceUri = MediaSourceUri;

                        // FileInfo only splits the path here. For example, "C:\media\a.ismv" gives
                        // "a.ismv", which is kept in _filename for codes 060 and 100 only.
                        FileInfo fileInfoChecker = new FileInfo(_MediaSourceUri);
                        if (resultMessage == "060" || resultMessage == "100")
                        {
                            _filename = fileInfoChecker.Name;
                        }
                        ShowContentAnswer(resultMessage, (JsonValue)drmJsonCd);
                    });
                }
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(delegate()
                {
                    // Only a WebException counts as a network failure. A JSON, key or cast error
                    // shows the file error together with its own message.
                    if (e is WebException)
                    {
                        ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("", "네트워크 연결이 원활하지 않아 \n DRM 콘텐츠를 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                    }
                    else
                    {
                        ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("", "파일 오류로 재생할 수 없습니다.\n" + e.Message, MBox.Buttons.OK, MBox.Icons.Error);
                    }
                });
            }
        } 

        /// <summary>
        /// Tells the user why the service refused to play a title, by its result code. 060 opens
        /// device registration and 100 the login, whose close handlers play again.
        /// </summary>
        private void ShowContentAnswer(string resultMessage, JsonValue drmJsonCd)
        {
            // The code arrives without quotes. An unlisted code shows the service's own text from
            // body.result.message.
            switch (resultMessage)
            {
                case "051":
                    ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("컨텐츠 시청정보 에러", "해당 영상은 이용 기간이\n만료된 콘텐츠입니다.", MBox.Buttons.OK, MBox.Icons.Error);
                    break;
                case "050":
                    ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("컨텐츠 시청정보 에러", "구매하지 않은 콘텐츠입니다.\n현재 로그인한 아이디로 구매했는지 여부를 확인해주세요", MBox.Buttons.OK, MBox.Icons.Error);
                    break;
                case "060":
                    ModalDialogController.Launch<DeviceAdd>(new DeviceAdd(), OnDeviceAdd_Closed, DialogStyle.Modal);
                    // bResult is set only in the device registration case.
                    bResult = true;
                    break;
                case "090":
                    ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("컨텐츠 시청정보 에러", "유효하지 않은 콘텐츠입니다.\n현재 로그인한 아이디로 구매했는지 여부를 확인해주세요", MBox.Buttons.OK, MBox.Icons.Error);
                    break;
                case "100":
                    ModalDialogController.Launch<LogInPage>(new LogInPage(), OnLoginPage_Closed, DialogStyle.Modal);
                    break;
                default:
                    // The message is parsed again from its JSON text. A missing message key throws
                    // here, on the UI thread, because this method has no catch.
                    ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("컨텐츠 시청정보 에러", JsonValue.Parse(drmJsonCd["body"]["result"]["message"].ToString()), MBox.Buttons.OK, MBox.Icons.Error, null);
                    break;
            }
        }
        #endregion 

        #region [스트리밍 재생 - GetLivePlayList]
        /// <summary>
        /// Plays a purchased title: asks the service for its stream (common parameters, the media
        /// code and the login cookies), then plays it with its licence settings, or without when
        /// drmYn is not "True". The answer is read as the DRM answer in OnDrmPlayerCallBack is.
        /// </summary>
        private void GetLivePlayList(string vodCode, string drmYn)
        {
            // A new gateway object supplies the login cookies and the common query parameters, and
            // mediaCode is added to those parameters.
            legacy = new GatewayLegacy();
            Dictionary<string, string> cookieInfo = legacy.GetCookieInfo();
            Dictionary<string, string> streamInfo = legacy.SetCommonParameter();
            streamInfo.Add("mediaCode", vodCode);
            // The parameter string is joined to the content viewing address after "?".
            Uri streamUrl = new Uri(string.Format("{0}?{1}", config.REALTIME_CONTENT_VIEWING_INFO, legacy.GetParameterResult(streamInfo)));

            // The viewing logs of this title report it by these fields; an episode's code starts
            // with "E", as the purchase lists read it.
            pMediaCode = vodCode;
            // An empty vodCode throws here, before any request is sent.
            pVodType = vodCode.Substring(0, 1);
            pRelateMediaCode = string.Empty;
            // A stream, not a local file, is now the one a 6002 licence failure retries.
            last_fullName = "";
            last_pName = "";

            // Registering the client HTTP stack for both schemes lets the request carry cookies
            // that are added by hand through CookieContainer.
            WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
            WebRequest.RegisterPrefix("https://", System.Net.Browser.WebRequestCreator.ClientHttp);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(streamUrl);
            req.CookieContainer = new CookieContainer();
            if (cookieInfo != null)
            {
                foreach (KeyValuePair<string, string> cookie in cookieInfo)
                {
                    // With no Domain of its own, the cookie takes the API host.
                    req.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new Cookie(cookie.Key, cookie.Value) { Path = "/", Expires = DateTime.UtcNow.AddDays(1) });
                }
            }
            // drmYn is captured by the lambda, and the request travels as AsyncState for the
            // callback to end.
            req.BeginGetResponse(asyncResult => OnLivePlayCallBack(asyncResult, drmYn), req);
        }

        /// <summary>
        /// Reads the stream answer for GetLivePlayList. Unlike OnDrmPlayerCallBack, every failure
        /// here, including parse and key errors, is reported as a network problem.
        /// </summary>
        private void OnLivePlayCallBack(IAsyncResult asyncResult, string drmYn)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                StreamReader reader = new StreamReader(response.GetResponseStream());
                JsonValue streamJson;
                try
                {
                    streamJson = JsonValue.Parse(reader.ReadToEnd());
                }
                finally
                {
                    reader.Close();
                    response.Close();
                }
                // Quotes are stripped so the code compares as plain text; "\"000\"" becomes 000.
                string resultMessage = streamJson["body"]["result"]["code"].ToString().Replace("\"", "");

                if (resultMessage != "000")
                {
                    this.Dispatcher.BeginInvoke(delegate() { ShowContentAnswer(resultMessage, streamJson); });
                    return;
                }

                JsonValue stream = streamJson["body"]["stream"];
                string broadURL = (string)JsonValue.Parse(stream["broadcast"]["broad_url"].ToString());
                // drmYn must equal "True" exactly, so "true" or "Y" plays the stream without DRM.
                if (drmYn != bool.TrueString)
                {
                    this.Dispatcher.BeginInvoke(delegate() { PlayNonDRM(broadURL); });
                    return;
                }

                // Only the first server in the list is used here, whereas the local-file path
                // picks one by licServerOrder.
                JsonArray serverList = (JsonArray)stream["drm_license_server_list"];
                string drmKey = (string)JsonValue.Parse(stream["drm_license_assertion"].ToString());
                // As with a local file, no licence server means nothing plays.
                string server = serverList.Count > 0 ? (string)serverList[0] : "";
                if (server == "")
                {
                    return;
                }
                this.Dispatcher.BeginInvoke(delegate()
                {
                    // What a 6002 licence failure needs to retry on the next server.
                    drm_license_server_list = serverList;
                    drm_license_server_str = server;
                    last_broadURL = broadURL;
                    last_drmKey = drmKey;
                    // The shared retry fields are set on the UI thread just before PlayDRM starts
                    // playback with that first server.
                    PlayDRM(broadURL, drmKey, drm_license_server_str);
                });
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(delegate()
                {
                    ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.MBox.Show("", "네트워크 연결이 원활하지 않아 \n 콘텐츠를 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                });
            }
        }
        #endregion

    }
}
