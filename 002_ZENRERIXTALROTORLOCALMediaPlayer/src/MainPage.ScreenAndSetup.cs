/*
 * Lays out the media player's main page and handles its window, list and file input. The list can
 * sit beside the player, overlay it, or be hidden; each layout is set by changing column spans,
 * z-order, opacity and visibility, and the out-of-browser window is kept at a minimum size.
 * FullRatio, OnFullRaitoScreen, OnUnFullRaitoScreen and OnResizeMainWindow share the
 * DisplayManager.IsFullScreen flag and _ActionLog, and the last log entry can stop a resize.
 * Clicks on list items play or select media, dropped files go to DRM or non-DRM playback, and
 * PlayerSetSource owns the open stream through mstream. ManualSetup fetches version data
 * asynchronously and hands it to ProcessManualSetup, which compares versions and shows a setup
 * dialog on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.Automation;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Json;
using System.Windows.Threading;
using System.Windows.Interop;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    /// <summary>
    /// 메인 플레이어 화면과 Event 관리 클래스
    /// </summary>
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 왼쪽 리스트 창 아이콘 방향 지시
        /// </summary>
        /// <param name="p"></param>
        private void OnListItemRightMove(bool p)
        {
            // When p is true the list is drawn above the player (z-index 1, 80% opacity) and the
            // player and FocusArea span both columns, so the list overlays the video instead of
            // taking its own column.
            if (p)
            {
                Canvas.SetZIndex(MediaLst, 1);
                MediaLst.Opacity = 0.8d;
                Grid.SetColumnSpan(SmoothPlayer, 2);
                Grid.SetColumnSpan(FocusArea, 2);
                MoveHomeBtn(false);
                Grid.SetColumnSpan(lblInfo, 1);
                Grid.SetColumnSpan(ucMovieTrickModeBar, 1);
                Grid.SetColumnSpan(sliderTimeline, 1);
            }
            else
            {
                // Restores the side-by-side layout: the list is fully opaque and the player and
                // FocusArea go back to one column each.
                MediaLst.Opacity = 1;
                Grid.SetColumnSpan(SmoothPlayer, 1);
                Grid.SetColumnSpan(FocusArea, 1);
                MoveHomeBtn(false);
                Grid.SetColumnSpan(lblInfo, 1);
                Grid.SetColumnSpan(ucMovieTrickModeBar, 1);
                Grid.SetColumnSpan(sliderTimeline, 1);
                Grid.SetColumnSpan(sliderTimeline, 1);
                // Only an exact 400 x 300 host area is resized, to 800 x 300, which gives the list
                // column room beside the player; any other size is left as it is.
                if (Application.Current.Host.Content.ActualHeight == 300
                    && Application.Current.Host.Content.ActualWidth == 400)
                {
                    Application.Current.MainWindow.Width = 800;
                    Application.Current.MainWindow.Height = 300;
                }
            }

            // The volume box margin is reset to the same value in both branches, so it is the same
            // after either layout change.
            bd_Volume.Margin = new Thickness(0, 0, 144, 3);
        }

        /// <summary>
        /// 미디어 플레이어 사이즈 정리
        /// </summary>
        private void FullRatio()
        {
            // FullRatio flips DisplayManager.IsFullScreen: when it is set, OnFullRaitoScreen
            // clears it, and otherwise OnUnFullRaitoScreen sets it.
            if (DisplayManager.IsFullScreen)
            {
                OnFullRaitoScreen();
                Grid.SetColumnSpan(sliderTimeline, 1);
                MediaLst.Visibility = Visibility.Collapsed;
                // The list is collapsed before OnListOpenClose runs and made visible again after,
                // so the open/close logic always starts from a collapsed list.
                OnListOpenClose();
                MediaLst.Visibility = Visibility.Visible;
                OnListVisibled();

                // 전체화면중에 사이즈를 최저 사이즈로 설정
                int imiwidthSize = 480;

                // 작은 화면 모드일때 리스트가 나와 있지 않을경우 사이즈를 조절
                if (!MediaLst.Visibility.Equals(Visibility.Collapsed))
                {
                    // The 880 minimum counts the list column as well as the player. For example,
                    // with the list still visible and a host 700 wide, the window is widened to
                    // 880. With the list collapsed, the minimum is 480.
                    imiwidthSize = 880;
                }

                // The height minimum is 450 in both layouts.
                if (Application.Current.Host.Content.ActualHeight < 450)
                {
                    Application.Current.MainWindow.Height = 450;
                }

                if (Application.Current.Host.Content.ActualWidth < imiwidthSize)
                {
                    Application.Current.MainWindow.Width = imiwidthSize;
                }

                MediaLst.Opacity = 1;
                Grid.SetColumnSpan(SmoothPlayer, 1);

                // OnResizeMainWindow runs the same minimum-size checks and restores the
                // control-bar layout, unless the last logged action is "Minimized".
                OnResizeMainWindow();
            }
            else
            {
                OnUnFullRaitoScreen();
            }
        }

        /// <summary>
        /// 작은화면으로 메인창을 재정의
        /// </summary>
        private void OnUnFullRaitoScreen()
        {
            // Sets DisplayManager.IsFullScreen and logs "OpenFullScreen". The list is collapsed
            // and the player, focus area, trick-mode bar and timeline span both columns, so the
            // video fills the page width.
            Application.Current.Host.Content.FullScreenOptions = FullScreenOptions.None;
            DisplayManager.IsFullScreen = true;
            MediaLst.Opacity = 1;
            Canvas.SetZIndex(MediaLst, 1);
            Grid.SetColumnSpan(SmoothPlayer, 2);
            Grid.SetColumnSpan(FocusArea, 2);
            Grid.SetColumnSpan(ucMovieTrickModeBar, 2);
            MoveHomeBtn(true);
            Grid.SetColumnSpan(sliderTimeline, 2);
            MediaLst.Visibility = Visibility.Collapsed;
            _ActionLog.Add("OpenFullScreen");

            // Swaps the two full-screen buttons so only the one that leaves this mode is shown.
            btnFullScreen.Visibility = Visibility.Collapsed;
            btnFullCancelScreen.Visibility = Visibility.Visible;
            OnListVisibled();
            btnNext.Visibility = System.Windows.Visibility.Visible;
            btnPrevius.Visibility = System.Windows.Visibility.Visible;
            Grid.SetColumnSpan(btnNext, 1);
            Grid.SetColumnSpan(btnPlay, 1);
            Grid.SetColumnSpan(btnStop, 1);
            Grid.SetColumnSpan(btnPrevius, 1);
            // The timeline was set to span two columns above and is set back to one column here,
            // after OnListVisibled; the later value is the one that holds.
            Grid.SetColumnSpan(sliderTimeline, 1);
            ucMediaControl.Width = 160;
        }
      

        /// <summary>
        /// 전체 사이즈로 변경해주는 처리 
        /// </summary>
        private void OnFullRaitoScreen()
        {
            // Mirror of OnUnFullRaitoScreen for the control bar: clears
            // DisplayManager.IsFullScreen, logs "CloseFullScreen" and shows the enter-full-screen
            // button. The list and player spans are left to the caller.
            Application.Current.Host.Content.FullScreenOptions = FullScreenOptions.None;
            DisplayManager.IsFullScreen = false;
            _ActionLog.Add("CloseFullScreen");
            btnFullScreen.Visibility = Visibility.Visible;
            btnFullCancelScreen.Visibility = Visibility.Collapsed;
            btnNext.Visibility = Visibility.Visible;
            btnPrevius.Visibility = Visibility.Visible;
            Grid.SetColumnSpan(btnNext, 1);
            Grid.SetColumnSpan(btnPlay, 1);
            Grid.SetColumnSpan(btnStop,1);
            Grid.SetColumnSpan(btnPrevius,1);
            Grid.SetColumnSpan(sliderTimeline, 1);
            ucMediaControl.Width = 160;
        }

        /// <summary>
        /// 탐색기 우클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemTemplateGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Remembers which list row was right-clicked by walking up from the clicked template
            // element to its ListBoxItem. The field is null when no ListBoxItem ancestor is found.
            this.mLocalFileRClickItem = Utils.FindVisualAncestorByType(sender as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;
        }

        /// <summary>
        /// 탐색기 좌클릭 Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemTemplateGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click plays the currently selected row. A single click only starts
            // TimerList and raises singleClick, so a second click can arrive before single-click
            // handling runs.
            if (e.ClickCount == 2)
            {
                try
                {
                    int iSelectFile = LstBox.SelectedIndex;
                    // With no row selected the index is -1, and the double-click is ignored.
                    if (iSelectFile == -1)
                    {
                        return;
                    }
                    MediaPlay(iSelectFile, sender);
                }
                catch (Exception ex)
                {
                    // The error message box is queued on the dispatcher, so it opens after this
                    // handler returns.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(ex.Message.ToString());
                    });
                }
            }
            else
            {
                if (TimerList != null)
                {
                    TimerList.Start();
                    singleClick = true;
                }
            }
        }

        /// <summary>
        /// Turns off the window's top-most state and swaps the buttons so only the one that turns
        /// it back on is shown.
        /// </summary>
        private void OnUnTopMost()
        {
            DisplayManager.OnUnTopMost();
            btnUpView.Visibility = Visibility.Visible;
            btnUnTopMost.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// A mouse handler that re-applies the minimum window size and the control-bar layout.
        /// </summary>
        private void checkWindowsSize(object sender, MouseButtonEventArgs e)
        {
            OnResizeMainWindow();

        }


        /// <summary>
        /// Forwards only the key arguments to the single-argument MainPageKeyUp overload, which
        /// does the key handling.
        /// </summary>
        private void MainPageKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            MainPageKeyUp(e);
        }

        /// <summary>
        /// 초기 화면 로드 
        /// </summary>
        private void SetDownLoadList()
        {
            // Initial layout: the list is hidden and the player, focus area, trick-mode bar and
            // timeline span both columns. The window is then set to 880 x 660.
            MediaLst.Visibility = Visibility.Collapsed;
            Grid.SetColumnSpan(SmoothPlayer, 2);
            Grid.SetColumnSpan(FocusArea, 2);
            MoveHomeBtn(true);
            Grid.SetColumnSpan(ucMovieTrickModeBar, 2);
            Grid.SetColumnSpan(sliderTimeline, 2);
            Application.Current.MainWindow.Width = 880;
            Application.Current.MainWindow.Height = 660;
        }

        /// <summary>
        /// 컨텍스트 메뉴에서 마우스가 벗어날 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContextMenuMouseLeave(object sender, MouseEventArgs e)
        {
        }


        
        /// <summary>
        /// On a network change event, pCurrentOnline is recomputed from scratch.
        /// </summary>
        private void NetworkChanged(object sender, EventArgs e)
        {
            CheckNetworkState();
        }

        private void CheckNetworkState()
        {
            // pCurrentOnline mirrors NetworkInterface.GetIsNetworkAvailable and is true when any
            // network connection is available.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                pCurrentOnline = true;
            }
            else
            {
                pCurrentOnline = false;
            }
        }


        private void SmoothPlayer_AcquireLicenseCompleted(object sender, AcquireLicenseCompletedEventArgs e)
        {
            string message = null;
            if (e.Error != null)
            {
                message = string.Format("Error : AcquireLicense {0}", e.Error.Message);
            }
            else
            {
                if (!e.Cancelled)
                {
                    message = "Acquire license operation completed";
                }
                else
                {
                    message = "Acquire license operation cancelled";
                }
            }
        }



        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The path in txtFileBlock overrides the stored "myDocument" path. If that folder does
            // not exist, the list falls back to the "talrotor" folder under My Documents.
            if (siteSettings.Contains("myDocument"))
            {
                // The file list is only rebuilt when a "myDocument" setting exists. Focusing the
                // window and hiding both menus happen in every case.
                string path = siteSettings["myDocument"].ToString();

                if (txtFileBlock.Text != path)
                {
                    path = txtFileBlock.Text;
                }

                DirectoryInfo di = new DirectoryInfo(path);

                if (di.Exists)
                {
                    // 화면 데이타 갱신
                    GetFileDirectoryList(System.IO.Directory.EnumerateFiles(path));
                }
                else
                {
                    // OOB 다운로드 경로 폴더
                    path = string.Format(@"{0}\{1}\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "talrotor");

                    // 화면 데이타 갱신: a missing folder lists no files.
                    GetFileDirectoryList(Directory.Exists(path) ? System.IO.Directory.EnumerateFiles(path) : Enumerable.Empty<string>());
                }

                // The text box and tooltip show the folder that was actually listed, which may be
                // the My Documents fallback rather than the typed path.
                txtFileBlock.Text = path;
                tooltipFile.Content = path;
            }
             
            // Focus goes back to the main window and both menus are hidden, whether or not the
            // list was refreshed.
            MainWindow.Focus();
            contextMenu.Hide();
            popupMenu.Hide();

        }
        /// <summary>
        /// 메인 윈도우 크기의 변화
        /// </summary>
        private void OnResizeMainWindow()
        {
            // Only the last entry of _ActionLog matters: the loop starts at Count - 1 and stops on
            // its first pass. An empty log leaves strLast empty, so the resize goes ahead.
            string strLast = string.Empty;
            if (_ActionLog == null) return;
            for (int index = _ActionLog.Count - 1; index >= 0; --index)
            {
                if (_ActionLog.Count - 1 == index)
                {
                    strLast = _ActionLog[index];
                    break;
                }
            }

            // No resize happens while the last recorded action is "Minimized", so the window is
            // not enlarged while it is minimized.
            if (strLast == "Minimized")
            {
                return;
            }

            // 전체화면중에 사이즈를 최저 사이즈로 설정
            int iwidthSize = 480;

            // 작은 화면 모드일때 리스트가 나와 있지 않을경우 사이즈를 조절
            if (!MediaLst.Visibility.Equals(Visibility.Collapsed))
            {
                // A visible list needs 880 of width, player plus list; a collapsed list needs 480.
                // For example, a 600-wide host with the list collapsed is left alone, but with the
                // list visible it is widened to 880.
                iwidthSize = 880;
            }

            if (Application.Current.Host.Content.ActualHeight < 450)
            {
                Application.Current.MainWindow.Height = 450;
            }

            if (Application.Current.Host.Content.ActualWidth < iwidthSize)
            {
                Application.Current.MainWindow.Width = iwidthSize;
            }

            // Re-applies the control-bar layout: previous and next are shown, each transport
            // button takes one column and the media control is 160 wide.
            btnNext.Visibility = System.Windows.Visibility.Visible;
            btnPrevius.Visibility = System.Windows.Visibility.Visible;
            Grid.SetColumnSpan(btnNext, 1);
            Grid.SetColumnSpan(btnPlay, 1);
            Grid.SetColumnSpan(btnStop, 1);
            Grid.SetColumnSpan(btnPrevius, 1);
            Grid.SetColumnSpan(sliderTimeline, 1);
            ucMediaControl.Width = 160;
            
        }

       /// <summary>
       /// Runs in two stages: an asynchronous GET to config.MANUAL_SETUP_INFO, then the version
       /// check in the callback. The callback runs off the UI thread, so ProcessManualSetup sends
       /// its dialog through the dispatcher.
       /// </summary>
       public void ManualSetup()
        {          
            //-버젼정보확인
            Uri theUri = new Uri(config.MANUAL_SETUP_INFO);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(theUri);
            string updateurl = "";
                
           // The request object is passed as the async state, and the callback gets it back from
           // AsyncState to call EndGetResponse.
           req.BeginGetResponse(new AsyncCallback((IAsyncResult asyncResult) =>
            {
                try
                {
                    HttpWebRequest r = (HttpWebRequest)asyncResult.AsyncState;
                    HttpWebResponse resp = (HttpWebResponse)r.EndGetResponse(asyncResult);
                    StreamReader sr = new StreamReader(resp.GetResponseStream());
                    string resstring;
                    try
                    {
                        resstring = sr.ReadToEnd();
                    }
                    finally
                    {
                        // The reader and response are closed in a finally block, so they are
                        // released even when reading the body throws.
                        sr.Close();
                        resp.Close();
                    }

                    // The response is expected to be JSON with an "oob" object holding string
                    // "version" and "updateurl" members. A missing member or bad JSON throws, and
                    // the catch below ends the check without showing anything.
                    var json = JsonValue.Parse(resstring);

                    // 수동설치버젼 체크
                    string serverVersion = json["oob"]["version"];
                    // 수동설치 다운로드 URL
                    updateurl = json["oob"]["updateurl"];

                    ProcessManualSetup(serverVersion, updateurl);
                  
                }
                catch (Exception ex)
                {

                }
            }),req);
        }



        /// <summary>
        /// 현재 버젼
        /// </summary>
        /// <param name="sServerVersion"></param>
        /// <param name="sUpdateURL"></param>
        public void ProcessManualSetup(string sServerVersion, string sUpdateURL)
        {
            //PATH : \\JALVETRO\\OOB\\Config.dat
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\JALVETRO\\OOB\\Config.dat";
            // GetPrivateProfileString fills this 4096-character buffer with the VERSION/LAUNCER
            // value from Config.dat, or with config.VERSION when the entry or file is missing, and
            // returns the number of characters written.
            string strCur = new string(' ', 4096);				// 버퍼 생성
            int nCurLenth = GetPrivateProfileString("VERSION", "LAUNCER", config.VERSION, strCur, 4096, strPath);	//-Config.dat로부터 버젼을 읽어온다            
            // Only the first nCurLenth characters hold the value; the rest of the buffer is still
            // spaces.
            string sCurVersion = strCur.Substring(0, nCurLenth);

            string[] arrSV = sServerVersion.Split('.');
            string[] arrCV = sCurVersion.Split('.');

            if (arrSV.Length != 4 || arrCV.Length != 4) return;
            bool bNewVersion = false;
            try
            {
                for(int i=0; i< arrSV.Length; i++)
                {
                    if (Convert.ToInt32(arrSV[i]) > Convert.ToInt32(arrCV[i]))
                    {
                        bNewVersion = true;
                        break;
                    }
                    else if (Convert.ToInt32(arrSV[i]) < Convert.ToInt32(arrCV[i]))
                    {
                        break;
                    }
                    else if (Convert.ToInt32(arrSV[i]) == Convert.ToInt32(arrCV[i]) && i == (arrSV.Length - 1))
                    {
                        break;
                    }
                }
            }catch(Exception ex)
            {
                // A part that is not a number makes Convert.ToInt32 throw, and that is treated as
                // no newer version.
                bNewVersion = false;
            }
            //-Launcher버젼 비교-//
            if (bNewVersion)
            {
                // The setup dialog is opened on the dispatcher, because this method can be reached
                // from the web response callback. It is non-modal, so the player stays usable.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ModalDialogController.Launch<ManualSetup>(new ManualSetup(sUpdateURL), new EventHandler<ModalDialogEventArgs>(OnManualSetup_Closed), DialogStyle.NonModal);
                });
            }
        }

        /// <summary>
        /// 수동설치화면 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnManualSetup_Closed(object sender, ModalDialogEventArgs e)
        {
        }
   
        /// <summary>
        /// DRM/스마트 다운로드 다운로드 리스트 SELECT
        /// </summary>
        private void GetDownloadList()
        {            
            // Switches the list area to the downloaded-files view: the folder path and refresh
            // button are shown, and the expiry label, VOD combo and purchased-VOD list are hidden.
            btnPostionChange.Visibility = Visibility.Visible;
            txtFileBlock.Visibility = Visibility.Visible;
            lblExpireDt.Visibility = Visibility.Collapsed;
            cboVODitemList.Visibility = Visibility.Collapsed;
            OnListVisibled();
            LiveLstBox.Visibility = Visibility.Visible;
            btnRefresh.Visibility = Visibility.Visible;
            btnRefresh.Visibility = Visibility.Visible;
            ucPlayComment.Visibility = Visibility.Collapsed;
            // LiveLstBox was made visible a few lines above; this later setting leaves it
            // collapsed.
            LiveLstBox.Visibility = Visibility.Collapsed;
            // 파일목록이 있을경우 파일 목록을 리스트
            if (mediaPlayListCollection.Count > 0)
            {
                // With at least one entry in mediaPlayListCollection the file list is shown. With
                // none, a no-files message replaces it and the "more" control is hidden.
                LstBox.Visibility = Visibility.Visible;
            }
            else
            {
                // 파일이 없다면 파일이 없다라고 표시
                ucPlayComment.Visibility = Visibility.Visible;
                ucPlayComment.Text = "파일 목록이 없습니다.";
                LstBox.Visibility = Visibility.Collapsed;
                ucMore.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// drm에서 오류메시지 캐치
        /// </summary>
        /// <param name="log"></param>
        private void ErrorEvent(string log)
        {
            // Only records that an error happened; the log text is not kept.
            isErrorOccurred = true;
        }

        private void txtFileBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            String filepath = txtFileBlock.Text;
            // Opens the folder shown in the text box in Windows Explorer through the
            // Shell.Application COM object. Silverlight's AutomationFactory only works out of
            // browser with elevated trust.
            dynamic shell = AutomationFactory.CreateObject("Shell.Application");
            shell.ShellExecute("explorer.exe", filepath);
        }

        /// <summary>
        /// DRM 꽂혀있는 기기를 찾는일 
        /// </summary>
        /// <param name="p"></param>
        private void DeviceChange(Int32 p)
        {
            // The "device" setting always ends up holding the latest device number as a string. An
            // existing entry is removed before being added again, so the key is replaced rather
            // than stored twice.
            if (siteSettings.Contains("device"))
            {
                siteSettings.Remove("device");
                siteSettings.Add("device", p.ToString());
            }
            else
            {
                siteSettings.Add("device", p.ToString());
            }
        }

        /// <summary>
        /// 특정한 포인트에서 담고있는 요소를 찾는 메서드
        /// </summary>
        /// <param name="Reqtype"></param>
        /// <param name="potMouse"></param>
        /// <returns></returns>
        private FrameworkElement GetElementFromPoint(Type Reqtype, Point potMouse)
        {
            // 포인트에 해당하는 요소를 모두 찾아서 가져온다.
            IEnumerable<UIElement> FindEleList = VisualTreeHelper.FindElementsInHostCoordinates(potMouse, LstBox);

            // Elements are searched only inside LstBox's visual tree. The first one, in the order
            // FindElementsInHostCoordinates returns them, whose runtime type equals Reqtype
            // exactly is returned; subclasses do not match.
            if (FindEleList != null)
            {
                // 요청받은 타입과 같은 UI요소를 찾는다.
                foreach (UIElement FindEle in FindEleList)
                {
                    FrameworkElement TargetEle = (FrameworkElement)FindEle;

                    if (TargetEle.GetType() == Reqtype)
                    {
                        return TargetEle;
                    }
                }
            }

            // null means nothing of the requested type is under the point.
            return null;
        }

        /// <summary>
        /// 특정한 포인트에서 담고 있는 ListBoxItem 선택
        /// </summary>
        /// <param name="potMouse"></param>
        private void SelectMediaItemFromPoint(Point potMouse)
        {
            // When the point is not over a list row, the selection is left unchanged.
            FrameworkElement TargetEle = GetElementFromPoint(typeof(ListBoxItem), potMouse);

            if (TargetEle != null)
            {
                ListBoxItem SelectedViewItem = TargetEle as ListBoxItem;

                // Both the container's IsSelected and the list's SelectedItem are set to the
                // container.
                SelectedViewItem.IsSelected = true;
                LstBox.SelectedItem = SelectedViewItem;
            }
        }

        /// <summary>
        /// 리스트 오른쪽 마우스 클릭시 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LstBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // GetPosition(null) gives the point relative to the application root, which is the
            // host coordinate space the element lookup expects. This lets a right-click select the
            // row under the pointer.
            SelectMediaItemFromPoint(e.GetPosition(null));
        }



        /// <summary>
        /// 포커스 들어갔을경우
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FocusAreaMouseEnter(object sender, MouseEventArgs e)
        {
            // This checks the host's IsFullScreen, not DisplayManager.IsFullScreen. Only then does
            // moving into the focus area set checklist and run the list open/close logic.
            if (Application.Current.Host.Content.IsFullScreen)
            {
                checklist = true;
                OnListOpenClose();
            }
        }

        public void DestroyPlayFileStream()
        {
            try
            {
                // Closes the stream the player was last given and tells the cache to release its
                // play stream. Any exception is shown in a message box instead of being passed up.
                if (mstream != null)
                {
                    mstream.Close();
                }

                if (cache != null)
                {
                    cache.DestroyPlayFileStream();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Order matters here: DestroyPlayFileStream closes the previous mstream before the new
        /// stream is stored. If the assignment came first, the stream just given to the player
        /// would be closed.
        /// </summary>
        private void PlayerSetSource(FileStream stream)
        {
            SmoothPlayer.SetSource(stream);
            DestroyPlayFileStream();
            mstream = stream;
        }

        /// <summary>
        /// Handles files dropped on the player. Each dropped file is logged and shown by its name
        /// without extension, then played; any exception ends the remaining files and shows a
        /// message box.
        /// </summary>
        private void SmoothPlayer_Drop(object sender, DragEventArgs e)
        {
            try
            {

                // check for valid file drop
                if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // grab file path list
                    FileInfo[] filenames = (FileInfo[])e.Data.GetData(DataFormats.FileDrop);
                    // Files are handled one at a time in drop order, so with several files each
                    // one starts playback in turn.
                    foreach (FileInfo i in filenames)
                    {
                        ShowLog(i.Name.Replace(i.Extension, ""));
                        SetExploreLoad(6, "", i.Name.Replace(i.Extension, ""));
                        // The comparison is case-sensitive: only a lowercase ".ismv" extension
                        // takes the DRM path, and every other file, such as "clip.mp4" (shown as
                        // "clip"), goes to non-DRM playback.
                        if (i.Extension.Equals(".ismv"))
                        {
                            OnDrmSingleFile(i.FullName, i.Name, null, false);
                        }
                        else
                        {
                            OnNonDrmSigleFile(i.FullName);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// 구매한 vod 목록 dobuleclicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveItemTemplateGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on a purchased VOD row loads its play list. A single click starts
            // TimerList the same way as the file list.
            if (e.ClickCount == 2)
            {
                try
                {
                    // The LiveLstBox index is used directly as an index into mPurchaseCollection,
                    // so both must list the purchases in the same order.
                    int iSelectFile = LiveLstBox.SelectedIndex;
                    if (iSelectFile == -1)
                    {
                        return;
                    }
                    // 선택된 파일 색없데이트
                    SetHighlightVodListBoxItem(Utils.FindVisualAncestorByType(sender as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem);

                    // The VOD code and DRM flag of the chosen purchase are passed to
                    // GetLivePlayList after the row is highlighted and its subject is shown.
                    String vodCode = mPurchaseCollection[iSelectFile].vod_code.ToString();
                    String drmYn = mPurchaseCollection[iSelectFile].drm_yn.ToString();

                    ShowLog(mPurchaseCollection[iSelectFile].subject.ToString());
                    SetExploreLoad(6, "", mPurchaseCollection[iSelectFile].subject.ToString());
                    GetLivePlayList(vodCode, drmYn);
                }
                catch (Exception ex)
                {
                    // As with the file list, the error message box is queued on the dispatcher, so
                    // it opens after the handler returns.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(ex.Message.ToString());
                    });
                }
            }
            else
            {
                if (TimerList != null)
                {
                    TimerList.Start();
                    singleClick = true;
                }
            }
        }
    }
}
