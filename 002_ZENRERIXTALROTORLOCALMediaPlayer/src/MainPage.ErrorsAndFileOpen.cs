/*
 * Turns smooth-streaming player failures into user messages and opens local media files. For a
 * licence-acquisition failure it first retries with a second licence server and then re-opens the
 * local file once. Files chosen in a dialog or given by path go either to direct stream playback
 * or to a DRM path. That path reads a sidecar key file and sends an HTTP request whose response
 * goes to OnDrmPlayerCallBack. Retry state lives in the last_fullName, last_pName, last_broadURL,
 * last_drmKey and drm_license_server_* fields, written by the open paths and read by the 6002
 * case. The rest handles menus, window sizing, mouse input and external pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using System.Net;
using System.Xml.Linq;
using Microsoft.Web.Media.SmoothStreaming;
using System.Windows.Browser;
using System.Runtime.InteropServices.Automation;
using System.Json;
using System.Linq;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Windows.Controls.Primitives;

using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        #region  스무스스트리밍 player event
        /// <summary>
        /// DRM 에러 Event
        /// </summary>
        private void OnSmoothPlayerMediaFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            // All three start empty, so a message too short to carry a code leaves pErrorCode
            // empty and the switch falls to its default branch.
            string pErrorCode = string.Empty;
            string pErrorMsg = string.Empty;
            string pErrorAlerMsg = string.Empty;

            // The exception message is read as a four-character code, one separator character and
            // then the text. For example "6002 License failed" gives code "6002" and pErrorMsg
            // "License failed(6002)". A message of five characters or fewer is shown unchanged.
            if (e.ErrorException.Message.Length > 5)
            {
                pErrorCode = e.ErrorException.Message.Substring(0, 4);
                pErrorMsg = e.ErrorException.Message.Substring(5, e.ErrorException.Message.Length - 5) + "(" + pErrorCode + ")";
            }
            else
            {
                pErrorMsg = e.ErrorException.Message;
            }

            // Codes in the 3000 range are shown with MBox and an error icon. Codes in the 6000
            // range show a fixed MessageBox text that repeats the code. Any unmatched code,
            // including an empty one, shows the message parsed above.
            switch (pErrorCode)
            {
                // 3001 and 3016 show the same unsupported-extension message, and 3000 shows a
                // cannot-play message.
                case "3001":
                    MBox.Show("", "해당 파일 확장자는 지원하지 않습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                    break;

                case "3000":
                    MBox.Show("", "재생 할 수 없는 파일입니다", MBox.Buttons.OK, MBox.Icons.Error);
                    break;

                case "3016":
                    MBox.Show("", "해당 파일 확장자는 지원하지 않습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                    break;

                // Each DRM code from here on maps to its own fixed text. Only 6002 changes player
                // state; the others only inform the user.
                case "6000":
                    pErrorAlerMsg = "(에러코드 : 6000)\n DRM 콘텐츠를 재생하지 못했습니다. \n 자세한 문의는 고객센터로 연락바랍니다. \n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6001":
                    pErrorAlerMsg = "(에러코드 : 6001) \n 개별화 구성 요소 소프트웨어를 사용자 컴퓨터로 다운로드하지 못했습니다. \n 자세한 문의는 고객센터로 연락바랍니다. \n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6003":
                    pErrorAlerMsg = "(에러코드 : 6003)\n 개별화 구성 요소 소프트웨어를 설치하지 못했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6004":
                    pErrorAlerMsg = "(에러코드 : 6004)\n 클라이언트에 설치된 Silverlight가 최신 버전이 아니어서 업데이트해야 합니다. \n Silverlight 삭제 후 재설치를 해보시기 바랍니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6005":
                    pErrorAlerMsg = "(에러코드 : 6005)\n 파일 헤더 처리에 실패했습니다. 예를 들어 헤더의 구성이 잘못되었을 수 있습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6006":
                    pErrorAlerMsg = "(에러코드 : 6006)\n Silverlight 클라이언트에서 라이선스를 처리하지 못했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6007":
                    pErrorAlerMsg = "(에러코드 : 6007)\n DRM 콘텐츠를 재생하지 못했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6008":
                    pErrorAlerMsg = "(에러코드 : 6008)\n 사용자가 클라이언트의 Silverlight 구성 설정에서 DRM을 사용하지 않도록 설정했습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6009":
                    pErrorAlerMsg = "(에러코드 : 6009)\n 개별화 최대 시도 횟수를 초과했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6010":
                    pErrorAlerMsg = "(에러코드 : 6010)\n DRM 프로토콜 오류가 발생했습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6011":
                    pErrorAlerMsg = "(에러코드 : 6011) \n DRM 라이선스 서버에 접속 할 수 없습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6012":
                    pErrorAlerMsg = "(에러코드 : 6012) \n DRM 라이선스 취득 리디렉션 오류가 발생했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6013":
                    pErrorAlerMsg = "(에러코드 : 6013)\n 사용자 PC의 구성이 변경되어 DRM 상태가 유효하지 않습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6017":
                    pErrorAlerMsg = "(에러코드 : 6017)\n DRM 콘텐츠를 재생하지 못했습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                // Licence acquisition failed, so up to two recoveries are tried before giving up.
                // A stream, with both last_drmKey and last_broadURL set, moves from the first
                // listed licence server to the second and replays. The break skips the reset
                // below, but the total-time reset after the switch still runs.
                case "6002":
                    if ((last_drmKey != "") && (last_broadURL != ""))
                    {
                        if (drm_license_server_list.Count > 1)
                        {
                            // The switch only happens while the first server is current. If the
                            // second server then also fails, this test is false, so no third
                            // attempt is made.
                            if (drm_license_server_str == (string)drm_license_server_list[0])
                            {
                                drm_license_server_str = (string)drm_license_server_list[1];
                                PlayDRM(last_broadURL, last_drmKey, drm_license_server_str);
                                break;
                            }
                        }
                    }

                    // A local DRM file is re-opened through OnDrmSingleFileRetry, which clears
                    // last_fullName and last_pName after relaunching. A second 6002 for the same
                    // file therefore skips this branch and reaches the final message.
                    if ((last_pName != "") && (last_fullName != ""))
                    {
                        OnDrmSingleFileRetry();
                        break;
                    }
                    // Every retry path has been used, so all retry state is cleared. A later
                    // failure from a different source must not retry this one.
                    last_drmKey = "";
                    last_broadURL = "";
                    drm_license_server_list = null;
                    drm_license_server_str = "";
                    last_pName = "";
                    last_fullName = "";
                    pErrorAlerMsg = "(에러코드 : 6002)\n DRM 라이선스를 취득하지 못했습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6021":
                    pErrorAlerMsg = "(에러코드 : 6021)\n 지금 사용중이신 OS에서는 DRM컨텐츠를 시청 하실 수 없습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6030":
                    pErrorAlerMsg = "(에러코드 : 6030)\n 라이선스에 지원되지 않는 라이선스 보호가 포함되어 있습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6031":
                    pErrorAlerMsg = "(에러코드 : 6031)\n 보안되는 비디오 출력 연결의 무결성이 손상되었거나 손실되었습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6023":
                    pErrorAlerMsg = "(에러코드 : 6023)\n microsoft.com에 대한 접속이 불가능 합니다. \n 특정 멀웨어/스파이웨어 감염시 나타날 수 있는 증상이므로 \n 치료 후 재시도 해보시기 바랍니다. \n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6032":
                    pErrorAlerMsg = "(에러코드 : 6032)\n 현재 사용하고 계신 그래픽카드는 지원하지 않습니다. \n 그래픽카드 드라이버를 최신 버전으로 업데이트 하시기 바랍니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6033":
                    pErrorAlerMsg = "(에러코드 : 6033)\n HDCP가 적용되지 않은 장치가 비디오 출력에 연결되었습니다. \n 비디오 출력에 HDMI 또는 DVI로 연결하시면 정상 재생됩니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6034":
                    pErrorAlerMsg = "(에러코드 : 6034)\n 그래픽 어댑터 또는 드라이버가 훼손되었습니다.";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6035":
                    pErrorAlerMsg = "(에러코드 : 6035)\n 새 그래픽 연결이 추가되어 일시적으로 재생이 중지되었습니다.\n 새로 추가한 연결을 해제한 후 다시 시도해주시기 바랍니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다. \n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6036":
                    pErrorAlerMsg = "(에러코드 : 6036)\n 그래픽 장치의 드라이버 인증서가 유효하지 않습니다. \n 그래픽카드 드라이버를 최신 버전으로 업데이트 하시기 바랍니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6040":
                    pErrorAlerMsg = "(에러코드 : 6040)\n 도메인이 가득 차서 사용자가 더 이상 이 도메인에 클라이언트를 추가할 수 없습니다. \n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6041":
                    pErrorAlerMsg = "(에러코드 : 6041)\n 클라이언트가 도메인 멤버가 아닙니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6042":
                    pErrorAlerMsg = "(에러코드 : 6042)\n 도메인 계정 식별자가 알려져 있지 않습니다.\n 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                case "6043":
                    pErrorAlerMsg = "(에러코드 : 6043)\n DRM 초기화에 실패하였습니다.\n Silverlight를 제거하고 다시 설치하시면 됩니다.\n 문제가 지속될 경우 자세한 문의는 고객센터로 연락바랍니다.\n\n 플레이어 고객센터 : 1600-0000";
                    MessageBox.Show(pErrorAlerMsg);
                    break;

                // 3050 and 3222 both report an unstable internet connection with the same text.
                case "3050":
                    MessageBox.Show("인터넷 연결이 불안정합니다.");
                    break;

                case "3222":
                    MessageBox.Show("인터넷 연결이 불안정합니다.");
                    break;
                default:
                    MessageBox.Show(pErrorMsg);
                    break;
            }
            // Runs after every case, including the ones that started a retry, so the total-time
            // display always shows zero after a failure.
            tbTotalTime.Text = "00:00:00";
        }

        /// <summary>
        /// 팀 클립 Error Event
        /// </summary>
        private void OnSmoothPlayerClipError(object sender, ClipEventArgs e)
        {
            // Shows the clip event's context as plain text and takes no other action.
            System.Windows.MessageBox.Show(e.Context.ToString());
        }

        /// <summary>
        ///  Binding Error Event
        /// </summary>
        private void OnSmoothPlayerBindingValidationError(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            // The action name is shown on every call. Then an added error also shows its exception
            // message, and a removed error is only marked handled.
            System.Windows.MessageBox.Show(e.Action.ToString());

            if (e.Action == ValidationErrorEventAction.Added)
                System.Windows.MessageBox.Show(e.Error.Exception.Message.ToString());
            else if (e.Action == ValidationErrorEventAction.Removed)
                e.Handled = true;
        }

        /// <summary>
        /// 스무스스트리밍 에러 발생 처리
        /// </summary>
        private void SmoothPlayer_SmoothStreamingErrorOccurred(object sender, Microsoft.Web.Media.SmoothStreaming.SmoothStreamingErrorEventArgs e)
        {
            // Only raises the flag. Any reaction to the streaming error happens where
            // isErrorOccurred is read.
            isErrorOccurred = true;
        }
        #endregion

        #region 상단부 최상위 메뉴
        /// <summary>
        /// Page 로드 함수
        /// </summary>
        private void OnPageRead()
        {
            // Each list box is visible only while its backing collection has items, so an empty
            // purchase list or play list is collapsed.
            if (mPurchaseCollection.Count > 0)
            {
                LiveLstBox.Visibility = Visibility.Visible;
            }
            else
            {
                LiveLstBox.Visibility = Visibility.Collapsed;

            }

            if (mediaPlayListCollection.Count > 0)
            {
                LstBox.Visibility = Visibility.Visible;
            }
            else
            {
                LstBox.Visibility = Visibility.Collapsed;
            }

        }

        #region 팝업 및 일반 메뉴처리
        /// <summary>
        /// popUpMenu의 MouSeleave
        /// </summary>
        private void OnPopUpMenuMouseLeave(object sender, MouseEventArgs e)
        {
            // Closes any open child menu along with the popup. It then swaps the menu buttons
            // back, undoing what OnMenuClicked shows.
            popupMenu.CloseChild();
            popupMenu.Hide();

            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 메뉴 선택 처리
        /// </summary>
        private void OnMenuClicked(object sender, RoutedEventArgs e)
        {
            // The context menu is hidden first so that only one menu is open at a time, and the
            // toggle button replaces the menu button while the popup is shown.
            contextMenu.Hide();
            popupMenu.Show();
            btnMenu.Visibility = Visibility.Collapsed;
            btnToggleMenu.Visibility = Visibility.Visible;
        }


        #endregion 팝업 및 일반 메뉴처리
        #endregion


        #region mainwindow control list
        /// <summary>
        /// 미디어 파일 재생 종료 및 DeviceID값 리셋처리
        /// </summary>
        private void OnMainWindowClosing(object sender, ClosingEventArgs e)
        {
            // The saved device ID under "CookieExCookies" is dropped on close only when no "token"
            // entry is stored. When a token exists, the device ID survives to the next run.
            if (!siteSettings.Contains("token") && siteSettings.Contains("CookieExCookies")) {
                // DeviceID Reset
                siteSettings.Remove("CookieExCookies");
            }

            // Runs on every close, whether or not the device ID was removed.
            AllowMonitorPowerdown();
        }
        #endregion
         
        #region MainWindow의 TopMost처리

        /// <summary>
        /// 미디어 창 TopMost기능 비활성 처리
        /// </summary>
        private void btnUnTopMostUnchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the top-most toggle leaves top-most mode, while the click handler below
            // enters it.
            OnUnTopMost();
        }

        /// <summary>
        /// 미디어 창 TopMost기능 활성 처리
        /// </summary>
        private void btnUpViewClick(object sender, RoutedEventArgs e)
        {
            OnTopMost();
        }
        #endregion

        /// <summary>
        /// Key Up Event 처리
        /// </summary>
        private void MainPage_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// MVVM INotifyPropertyChanged property event
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Toggles the picture fit. Uniform switches to UniformToFill, and any other stretch mode,
        /// not only UniformToFill, returns to Uniform.
        /// </summary>
        private void btnOrigin_Click(object sender, RoutedEventArgs e)
        {
            if (SmoothPlayer.Stretch == System.Windows.Media.Stretch.Uniform)
            {
                OnUniformToFill();
            }
            else
            {
                OnUniform();
            }
        }

        #region 파일 Read

        /// <summary>
        /// 파일을 읽어오는 함수 : 드래그 앤 드롭
        /// </summary>
        private void OnFileRead(string sOpenFile)
        {
            // Blank or whitespace-only paths are ignored. A file that cannot be opened is reported
            // as a file error.
            if (!string.IsNullOrEmpty(sOpenFile.Trim()) && sOpenFile.Trim().Length > 0 && (sOpenFile.Trim() != ""))
            {
                try
                {
                    // A path to a file that does not exist is skipped without any message. Only
                    // exceptions reach the error box.
                    FileInfo oFileInfo = new FileInfo(sOpenFile);

                    if (oFileInfo.Exists)
                    {
                        // The logged name drops the extension text, so "movie.ismv" is logged as
                        // "movie".
                        ShowLog(oFileInfo.Name.Replace(oFileInfo.Extension, ""));
                        // The comparison is case-sensitive, so only a lower-case ".ismv" extension
                        // takes the DRM path. Every other extension is played as a plain file.
                        if (oFileInfo.Extension.Equals(".ismv"))
                        {
                            OnDrmSingleFile(oFileInfo.FullName, oFileInfo.Name, null, false);
                        }
                        else
                        {
                            OnNonDrmSigleFile(oFileInfo.FullName);
                        }

                        // 탐색기 좌측 IsReLoaded 필드 제어
                        SetExploreLoad(6, "", oFileInfo.Name.Replace(oFileInfo.Extension, ""));
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    MBox.Show("", "파일 오류로 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                }
            }
        }

        /// <summary>
        /// 파일을 읽어오는 함수 : 일반 방식
        /// </summary>
        private void FileOpen()
        {
            // The filter has one entry listing mp4, avi, wmv and ismv, and FilterIndex 1 selects
            // it. With Multiselect off, the loop below sees at most one file.
            OpenFileDialog oOpenFileDialog = new OpenFileDialog();

            oOpenFileDialog.Filter = "Media File|*.mp4; *.avi; *.wmv; *.ismv";
            oOpenFileDialog.Multiselect = false;
            oOpenFileDialog.FilterIndex = 1;

            // Leaves full-screen before the dialog is shown, so the dialog opens over a normal
            // window.
            if (DisplayManager.IsFullScreen == true)
            {
                OnNormalmize();
            }

            var result = oOpenFileDialog.ShowDialog();
            // A cancelled dialog returns false, so nothing is opened and sOuterPocus stays
            // unchanged.
            if (result == true)
            {
                // Set only once a file has actually been chosen.
                sOuterPocus = "On";
                foreach (FileInfo oFileInfo in oOpenFileDialog.Files)
                {
                    // Routes the chosen file exactly as OnFileRead does: lower-case ".ismv" goes
                    // to the DRM path, and everything else plays directly.
                    ShowLog(oFileInfo.Name.Replace(oFileInfo.Extension, ""));
                    if (oFileInfo.Extension.Equals(".ismv"))
                    {
                        OnDrmSingleFile(oFileInfo.FullName, oFileInfo.Name, null, false);
                    }
                    else
                    {
                        OnNonDrmSigleFile(oFileInfo.FullName);
                    }

                    // 탐색기 좌측 IsReLoaded 필드 제어
                    SetExploreLoad(6, "", oFileInfo.Name.Replace(oFileInfo.Extension, ""));
                }
            }
        }
        #endregion

        #region 일반 단일 파일
        private void OnNonDrmSigleFile(string MediaSourceUri)
        {
            // SetTag is reset on every plain-file open, before the new source is set.
            SetTag = 0;
            FileInfo oFileInfo;
            // The path is turned into a FileInfo so the file can be opened for reading, and that
            // stream becomes the player's source.
            oFileInfo = new FileInfo(MediaSourceUri);

            System.IO.FileStream fileStream = oFileInfo.OpenRead();
            PlayerSetSource(fileStream);

            // AutoPlay makes the new source start as soon as it opens. SmoothPlayer_MediaOpened is
            // then attached exactly once, whatever number of times files are opened.
            SmoothPlayer.AutoPlay = true;
            // Every open runs this again, so the handler is taken off before it is added.
            SmoothPlayer.MediaOpened -= new RoutedEventHandler(SmoothPlayer_MediaOpened);
            SmoothPlayer.MediaOpened += new RoutedEventHandler(SmoothPlayer_MediaOpened);
        }
        
        private void OnDrmSingleFileRetry()
        {
            // A retry needs both the path and the name. They are cleared afterwards even though
            // OnDrmSingleFile has just stored them, so each file gets at most one automatic retry
            // per failure.
            if ((last_fullName != "") && (last_pName != ""))
            {
                OnDrmSingleFile(last_fullName, last_pName, null, true);
            }
            last_fullName = "";
            last_pName = "";
        }
        
        /// <summary>   
        /// DRM을 이용한 파일읽어오기
        /// </summary>
        private void OnDrmSingleFile(string pFullName, string pName, object SelectItem = null, bool retryOn = false)
        {
            // Recording the path and name here is what lets a 6002 failure re-open this file.
            last_fullName = pFullName;
            last_pName = pName;
            // A local file, not a stream, is now the one a 6002 licence failure retries.
            last_broadURL = "";
            // Cleared together with last_broadURL, so the 6002 handler does not try a
            // licence-server switch for a local file.
            last_drmKey = "";
            FileInfo oFileInfo = new FileInfo(pFullName);
            string sPath = oFileInfo.DirectoryName.ToString();
            // The directory is taken from the media file's own path.
            DirectoryInfo oDirectoryInfo = new DirectoryInfo(sPath);
            string keyFullName = string.Empty;

            // Searches that directory and all its subdirectories for any file with the same base
            // name. For "movie.ismv" the pattern is "movie.*", and the last .txt or .key match
            // found becomes the key file.
            foreach (FileInfo oFileStream in oDirectoryInfo.EnumerateFiles(oFileInfo.Name.ToString().Replace(oFileInfo.Extension, "") + ".*", SearchOption.AllDirectories))
            {
                if (oFileStream.Extension == ".txt" || oFileStream.Extension == ".key")
                {
                    keyFullName = oFileStream.FullName;
                }
            }

            // With no match keyFullName stays empty, the file is not found, and the method stops
            // with a file error before any request is made.
            if (!File.Exists(keyFullName))
            {
                MBox.Show("", "파일 오류로 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                return;
            }

            try
            {
                // The new GatewayLegacy is kept in the legacy field, which OnDeviceOpenPopup later
                // reads cookies from.
                legacy = new GatewayLegacy();
                string deviceId = Utils.GetDeviceID();
                // The login cookies are read before the request is built so they can be attached
                // to it below.
                Dictionary<string, string> cookieInfo = legacy.GetCookieInfo();

                FileInfo fi = new FileInfo(keyFullName);
                var stream = fi.OpenRead();
                StreamReader read = new StreamReader(stream, System.Text.Encoding.UTF8);
                // The whole key file is read as UTF-8 text and the reader is closed before the
                // contents are split.
                var lines = read.ReadToEnd();
                read.Close();
                // The key file holds "|"-separated fields: the media code first, then the DRM key.
                // Empty fields are kept, so "A||B" yields an empty key. Fewer than two fields
                // throws here, and the catch below reports a file error.
                string[] keyData = lines.Split(new string[] { "|" }, System.StringSplitOptions.None);
                // Starts from the shared request parameters and adds the media code, a
                // cache-busting time stamp, the DRM key and the device ID.
                Dictionary<string, string> keyInfo = legacy.SetCommonParameter();
                // The media code from the key file's first field is kept in pMediaCode and also
                // sent as "mediaCode".
                pMediaCode = keyData[0].ToString();
                keyInfo.Add("mediaCode", keyData[0].ToString());
                // noCache is whole seconds since 1970-01-01 UTC. For example, 100.9 seconds past
                // that moment gives "100", because the int cast truncates.
                keyInfo.Add("noCache", Convert.ToString((int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds));
                keyInfo.Add("drmKey", keyData[1].ToString());
                keyInfo.Add("deviceId", deviceId);

                // The parameter set is turned into a query string and appended to config.DRM_ADDR
                // after a "?".
                var drmInfo = legacy.GetParameterResult(keyInfo);
                var drmUrl = new Uri(string.Format("{0}?{1}", config.DRM_ADDR, drmInfo));

                // HTTP NOT SUPPORT FIXED
                System.Net.IWebRequestCreate creator = System.Net.Browser.WebRequestCreator.ClientHttp;
                // Registering the client HTTP stack for both schemes lets the CookieContainer set
                // below take effect, since Silverlight's browser stack ignores it.
                System.Net.WebRequest.RegisterPrefix("http://", creator);
                System.Net.WebRequest.RegisterPrefix("https://", creator);
                // When offline, a warning is queued on the UI thread, but the request below is
                // still sent.
                if (pCurrentOnline == false)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MBox.Show("", "네트워크 연결이 원활하지 않아 DRM 콘텐츠를 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
                    });
                }

                // The request gets a fresh cookie container, so only the cookies added here are
                // sent.
                var req = (HttpWebRequest)WebRequest.Create(drmUrl);
                req.CookieContainer = new CookieContainer();
                if (cookieInfo != null)
                {
                    foreach (KeyValuePair<string, string> cookie in cookieInfo)
                    {
                        // Every login cookie is attached for the API host (no Domain of its
                        // own), with the root path and a one-day expiry.
                        req.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new Cookie(cookie.Key, cookie.Value) { Path = "/", Expires = DateTime.UtcNow.AddDays(1) });
                    }
                }

                // The only difference between the branches is the flag passed to
                // OnDrmPlayerCallBack: 1 for a retry and 0 for a first attempt. Both also pass the
                // media code, the noCache value, the path and the selected item.
                if (retryOn)
                {
                    req.BeginGetResponse(asyncResult => OnDrmPlayerCallBack(asyncResult, keyData[0].ToString(), keyInfo["noCache"], pFullName, 1, SelectItem), req);
                }
                else
                {
                    req.BeginGetResponse(asyncResult => OnDrmPlayerCallBack(asyncResult, keyData[0].ToString(), keyInfo["noCache"], pFullName, 0, SelectItem), req);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                MBox.Show("", "파일 오류로 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error);
            }
        }
        #endregion

        #region 탐색기 메뉴 별 처리
        /// <summary>
        /// 컨텍스트 메뉴 을 선택했을 때 Event처리
        /// </summary>
        void contextMenu_ItemSelected(object sender, MenuEventArgs e)
        {
            // A selection with no tag returns at once, so the context menu is not hidden in that
            // case.
            if (e.Tag == null)
                return;

            switch (e.Tag.ToString())
            {
                case "contextPlay":
                    // The selected index is read before the right-clicked item is highlighted, and
                    // that index is what MediaPlay receives.
                    int iSelectIndex = LstBox.SelectedIndex;
                    SetHighlightLocalFileListBoxItem(mLocalFileRClickItem);
                    MediaPlay(iSelectIndex);
                    break;

                // Delete has no action here other than closing the menu below.
                case "contextDelete":
                    break;
            }

            contextMenu.Hide();
        }
        /// <summary>
        /// Every menu-list selection is passed unchanged to OnMenuList.
        /// </summary>
        private void MenuList_ItemSelected(object sender, MenuEventArgs e)
        {
            OnMenuList(e);
        }
        #endregion

        #region 다바이스 등록 창 Open

        public void OnDeviceOpenPopup()
        {
            // The token is read from the login cookies; the indexer throws if no "_talrotor_token"
            // entry exists. It is set for both the dev and API domains before the browser opens
            // the registration page.
            Dictionary<string, string> cookieInfo = legacy.GetCookieInfo();
            // This relies on the legacy field already holding an instance, which OnDrmSingleFile
            // creates.
            string token = cookieInfo["_talrotor_token"].ToString();
            InternetSetCookie(config.TALROTOR_DEV_DOMAIN, "_talrotor_token", token);
            InternetSetCookie(config.TALROTOR_API_DOMAIN, "_talrotor_token", token);

            // COM automation starts an external browser on the configured device-registration
            // address. AutomationFactory works only in an elevated-trust out-of-browser
            // application.
            dynamic shell = AutomationFactory.CreateObject("Shell.Application");
            shell.ShellExecute("iexplore.exe", config.MODEN_DEVICE_REGIST.ToString());
        }
        #endregion

        /// <summary>
        /// MouseLeftButtonDown Event 처리
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any left press closes both menus first.
            popupMenu.Hide();
            contextMenu.Hide();

            // The window can be dragged by its content only when it is not maximized.
            if (DisplayManager.WindowState != WindowState.Maximized)
                Application.Current.MainWindow.DragMove();
            // A double-click toggles full-screen. From a normal window it enters full-screen and
            // swaps the full-screen buttons. From full-screen it restores the normal layout below.
            if (e.ClickCount == 2)
            {
                if (DisplayManager.IsFullScreen == false)
                {
                    MediaLst.Opacity = 1;
                    btnFullScreen.Visibility = Visibility.Visible;
                    btnFullCancelScreen.Visibility = Visibility.Collapsed;
                    DisplayManager.IsFullScreen = true;
                }
                else
                {
                    OnFullRaitoScreen();

                    // The toolbar-hiding storyboard is stopped so the toolbar does not keep hiding
                    // after full-screen ends.
                    Storyboard sbHiddenGlobalToolbar = (Storyboard)this.Resources["sbHiddenGlobalToolbar"];
        
                    MediaLst.Visibility = Visibility.Collapsed;
                    sbHiddenGlobalToolbar.Stop();

                    // The list is collapsed, toggled, made visible and then passed to
                    // OnListVisibled. Its final visibility decides the minimum width below.
                    OnListOpenClose();
                    MediaLst.Visibility = Visibility.Visible;
                    
                    OnListVisibled();

                    // The minimum size is 450 high and 480 wide, or 880 wide when the list is
                    // showing. For example, a 600-wide window with the list visible is widened to
                    // 880.
                    int currWidth = 480;
                    if (MediaLst.Visibility != Visibility.Collapsed)
                    {
                        currWidth = 880;
                    }

                    if (System.Windows.Application.Current.Host.Content.ActualHeight < 450)
                    {
                        Application.Current.MainWindow.Height = 450;
                    }
                    if (System.Windows.Application.Current.Host.Content.ActualWidth < currWidth)
                    {
                        Application.Current.MainWindow.Width = currWidth;
                    }
                    MediaLst.Opacity = 1;
                    // The player is limited to one grid column so the list has room beside it, and
                    // then the window layout is recalculated.
                    Grid.SetColumnSpan(SmoothPlayer, 1);

                    OnResizeMainWindow();
                }
            }
        }

        /// <summary>
        /// MouseLeftButtonUp Event 처리
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left button release closes both menus, just as the press does.
            popupMenu.Hide();
            contextMenu.Hide();
        }

        /// <summary>
        /// MouseRightButtonDown Event 처리
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-button presses and releases also close both menus.
            popupMenu.Hide();
            contextMenu.Hide();
        }

        /// <summary>
        /// MouseRightButtonUp Event 처리
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            popupMenu.Hide();
            contextMenu.Hide();
        }

        /// <summary>
        /// VersionInfo Event 처리
        /// </summary>
        private void VersionInfo()
        {
            // The version dialog is non-modal, and focus returns to the page when it closes.
            ModalDialogController.Launch(new VersionInfo(), OnVersionInfo_Closed, DialogStyle.NonModal);
        }

        private void OnVersionInfo_Closed(object sender, ModalDialogEventArgs e)
        {
            // Focus is taken back so keyboard input reaches the page again after the dialog.
            Focus();
        }

        /// <summary>
        /// 사용 가이드 Event 처리
        /// </summary>
        private void KeyBoardUseGuide()
        {
            // Applies the same 450 by 880 minimum window size as the full-screen exit, so the
            // guide dialog fits.
            if (System.Windows.Application.Current.Host.Content.ActualHeight < 450)
            {
                Application.Current.MainWindow.Height = 450;
            }

            if (System.Windows.Application.Current.Host.Content.ActualWidth < 880)
            {
                Application.Current.MainWindow.Width = 880;
            }

            ModalDialogController.Launch(new KeyBoardUseGuide(), OnKeyBoardUseGuide_Closed, DialogStyle.NonModal);
        }

        private void OnKeyBoardUseGuide_Closed(object sender, ModalDialogEventArgs e)
        {
            // Focus is taken back once the guide closes, as after the version dialog.
            Focus();
        }

        /// <summary>
        /// 고객센터 Open 처리
        /// </summary>
        private void CustomerCenter()
        {
            // Opens the fixed help page through the same COM shell object used for device
            // registration.
            dynamic shell = AutomationFactory.CreateObject("Shell.Application");
            shell.ShellExecute("http://www.media-service.example/faq/main.do".ToString());
        }
    }
}
