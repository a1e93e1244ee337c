/*
 * Builds the local media list and its marker, delete and login handling inside the main page.
 * GetFileDirectoryList takes file paths and fills mediaPlayListCollection. Plain video files are
 * added directly, and .ismv files go through OnDrmFileCollectionRead, which reads a matching .txt
 * or .key sidecar for the code, key and expiry. A right click on the list stores pSelectedIndex,
 * and the delete button later uses it to remove the file, its sidecars and its entry. Enabled
 * external marker data becomes timeline markers with clickable controls, and clicking one moves
 * the slider and starts playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using Microsoft.Web.Media.SmoothStreaming;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.IO;
using System.Xml.Linq;
using System.Windows.Resources;
using System.Net.Browser;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using System.Text;
using System.Globalization;
using System.Windows.Browser;
using System.IO.IsolatedStorage;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using System.Windows.Controls.Primitives;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.Controls;


namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        #region SmoothPlayer Public Events

        /// <summary>
        /// Chooses a status text by outcome, checking the error first, then cancellation, then
        /// treating everything else as completed.
        /// </summary>
        private void LicenseAcquirer_AcquireLicenseCompleted(object sender, AcquireLicenseCompletedEventArgs e)
        {
            string msg = null;
            if (e.Error != null)
            {
                msg = string.Format("Error : AcquireLicense {0}", e.Error.Message);
            }
            else if (e.Cancelled)
            {
                msg = "Acquire license operation cancelled";
            }
            else
            {
                msg = "Acquire license operation completed";
            }
        }
        #endregion

        #region
        private void btnBasicContentsIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click on the basic contents icon goes straight to the home view.
            TalrotorHome();
        }
        #endregion



        #region MarkerReached event

        private void OnMarkerReached(TimelineMarker marker)
        {
            // The null check skips raising the event when nothing has subscribed, so a marker with
            // no listeners causes no NullReferenceException.
            if (MarkerReached != null)
                MarkerReached(this, marker);
        }

        #endregion


        #region Markers
        private void ProcessParsedMarkerCollection()
        {
            // Nothing happens when no external marker data was parsed, so no controls are placed
            // and no MarkerReached handler is attached.
            if (_externalMarkerData.Count > 0)
            {
                foreach (MarkerData m in _externalMarkerData)
                {
                    // Disabled entries are skipped and never become player markers.
                    if (m.Enabled)
                    {
                        TimelineMarker marker = new TimelineMarker();
                        marker.Text = m.Text;
                        marker.Time = m.Time;
                        marker.Type = m.Type;
                        SmoothPlayer.Markers.Add(marker);
                    }
                }
                // PlaceMarkers runs over every marker the player holds, not only the ones just
                // added, so it must come after the loop.
                PlaceMarkers();
                SmoothPlayer.MarkerReached += new TimelineMarkerRoutedEventHandler(SmoothPlayer_MarkerReached);
            }
        }
        /// <summary>
        /// Builds a marker control for each timeline marker of the player
        /// </summary>
        private void PlaceMarkers()
        {
            // Only markers whose Type equals "marker", ignoring case, get a control. Other types
            // stay on the player without anything drawn for them.
            foreach (TimelineMarker m in SmoothPlayer.Markers)
            {
                // Simple markers show a simple up arrow on the time slider


                if (string.Compare(m.Type, "marker", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    UI.Marker marker = new UI.Marker();
                    {

                        marker.TimelineMarker = m;
                        marker.tbMarker.Text = m.Text;
                        marker.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        marker.Clicked += new UI.Marker.MarkerEventHandler(SmoothPlayer_Clicked);
                        marker.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        // The control margin is half the computed position, and the arrow sits two
                        // units further right and 4.5 units down within it.
                        double position = CalculateMarkerPosition(m, sliderTimeline.ActualWidth);
                        marker.Arrow.Margin = new Thickness(position / 2.0 + 2.0, 4.5, 0.0, 0.0);
                        marker.Margin = new Thickness(position / 2.0, 0.0, 0.0, 0.0);
                        // The negative top margin lifts the marker grid 75 units above the
                        // control.
                        marker.markerGrid.Margin = new Thickness(0, -75, 0, 0);

                        // Each control is stored under its marker time.
                        _markers.Add(m.Time, marker);
                    }
                }
            }
        }

        void SmoothPlayer_Clicked(object sender, TimelineMarker m)
        {

            // The slider value is set to the marker's share of the whole duration, so a marker at
            // 30 s in a 120 s clip gives 0.25.
            double hackSliderOffset = m.Time.TotalSeconds / _duration.TotalSeconds;
            sliderTimeline.Value = hackSliderOffset;

            // Playback resumes from the marker, and OnPlayClicked updates the page for the playing
            // state.
            SmoothPlayer.Play();
            OnPlayClicked();

        }

        #endregion

        #region MediaPlayerList

        void mediaPlayListCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add notifications switch the views. Other changes, including Clear and removal,
            // leave the list and message visibility as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // A collection that has just received an item never has a count below one, so an
                // Add always leads to the visible list branch.
                if (mediaPlayListCollection.Count < 1)
                {
                    LstBox.Visibility = System.Windows.Visibility.Collapsed;
                    ucPlayComment.Visibility = Visibility.Visible;
                    ucPlayComment.Text = "파일 목록이 없습니다.";
                }
                else
                {
                    LstBox.Visibility = System.Windows.Visibility.Visible;
                    ucPlayComment.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void GetFileDirectoryList(IEnumerable<string> iEnumerable)
        {
            // Existing entries are cleared first so a new listing replaces the old one.
            if (mediaPlayListCollection.Count > 0)
                mediaPlayListCollection.Clear();

            // nIndex advances for every path, including skipped extensions, so FileIndex keeps the
            // position in the input. For example, a.wmv, b.jpg and c.mp4 get indexes 0 and 2.
            int nIndex = 0;
            foreach (string s in iEnumerable)
            {
                FileInfo finfo = new FileInfo(s.ToString());
                string currentFileName = finfo.Name;
                string currentDirectoryName = finfo.DirectoryName;
                // The extension is lowered before the comparison, so ".WMV" and ".wmv" are both
                // accepted.
                string extensionName = finfo.Extension.ToLower().ToString();
                string fullPath = finfo.FullName;


                // Plain video files need no key and are flagged IsNonable, with the file name also
                // serving as the title.
                if (extensionName.Equals(".wmv") || extensionName.Equals(".avi") || extensionName.Equals(".mp4"))
                {
                    string mediaCode = string.Empty;
                    mediaCode = currentFileName;
                    mediaPlayListCollection.Add(new MediaList()
                    {
                        FileIndex = nIndex,
                        FileName = currentFileName,
                        FilePath = string.Format("{0}\\{1}", currentDirectoryName, currentFileName),
                        IsDrmable = false,
                        IsNonable = true,
                        TitleName = mediaCode
                    });
                }
                else if (extensionName.Equals(".ismv"))
                {
                    // An .ismv file is added by OnDrmFileCollectionRead, using the full path and
                    // the bare name.
                    OnDrmFileCollectionRead(nIndex, fullPath, currentFileName);
                }
                nIndex++;
            }
            // The message replaces the list when no path produced an entry, including an empty
            // input.
            if (mediaPlayListCollection.Count > 0)
            {
                LstBox.ItemsSource = mediaPlayListCollection;
                LstBox.Visibility = System.Windows.Visibility.Visible;
                ucPlayComment.Visibility = Visibility.Collapsed;
            }
            else
            {
                LstBox.Visibility = System.Windows.Visibility.Collapsed;
                ucPlayComment.Visibility = Visibility.Visible;
                ucPlayComment.Text = "파일 목록이 없습니다.";
            }
        }

        /// <summary>
        /// sDirectory receives the media file's full path, not a folder. Its folder is searched,
        /// and sFile is the bare file name used for the entry and in messages.
        /// </summary>
        private void OnDrmFileCollectionRead(int nIndex, String sDirectory, String sFile)
        {
            FileInfo txtFileInfo = new FileInfo(sDirectory);
            String dir = txtFileInfo.DirectoryName.ToString();

            DirectoryInfo directory = new DirectoryInfo(dir);

            String txtFile = String.Empty;
            // The pattern is the media name without its extension plus ".*", searched through
            // subfolders too. String.Replace removes every occurrence of the extension text, so
            // "a.ismv" gives "a.*".
            foreach (FileInfo fileInfo in directory.EnumerateFiles(
                txtFileInfo.Name.ToString().Replace(txtFileInfo.Extension, "") + ".*", SearchOption.AllDirectories))
            {
                // The extension check is case-sensitive. When more than one .txt or .key matches,
                // the last one enumerated is used.
                if (fileInfo.Extension == ".txt" || fileInfo.Extension == ".key")
                {
                    txtFile = fileInfo.FullName;
                }
            }

            // When no sidecar was found, txtFile stays empty, File.Exists returns false for it,
            // and the file is listed without key data.
            if (File.Exists(txtFile))
            {
                // Any failure while reading or parsing the sidecar leaves this file out of the
                // list, with a message naming it.
                try
                {
                    FileInfo fInfo = new FileInfo(txtFile);
                    FileStream fStream = fInfo.OpenRead();
                    StreamReader stStream = new StreamReader(fStream, Encoding.UTF8);
                    String txt = stStream.ReadToEnd();
                    // Fields are separated by "|" and empty entries are kept, so
                    // "C||20301231235959" yields an empty key and the expiry in its own slot.
                    String[] txtCode = txt.Split(new String[] { "|", "|" }, StringSplitOptions.None);
                    string f_code = String.Empty;
                    string f_key = String.Empty;
                    string f_exp = String.Empty;

                    // Only the first three fields are read, in the order code, key and expiry.
                    // Extra fields are ignored, and missing ones stay empty.
                    for (int i = 0; i < txtCode.Length; i++)
                    {
                        if (i == 0) f_code = txtCode[i].ToString();
                        if (i == 1) f_key = txtCode[i].ToString();
                        if (i == 2) f_exp = txtCode[i].ToString();
                    }
                    string f_exp_date = String.Empty;
                    // IndexOf("9999") must be greater than zero, so a "9999" at the very start
                    // does not count. Such a value goes on to ParseExact like any other.
                    if (f_exp.IndexOf("9999") > 0 || f_exp.Equals("0") || f_exp.Equals("2099-12-31 23:59:59") || f_exp.Equals("20991231235959"))
                    {
                        // The fixed label shown here stands in for a date whenever the expiry
                        // counts as unlimited.
                        f_exp_date = "무제한";
                    }
                    else
                    {
                        try
                        {
                            // The expiry must be exactly 14 digits in yyyyMMddHHmmss form. It is
                            // rewritten as "yyyy-MM-dd HH:mm:ss", and any other text leaves
                            // ExpiresDate empty instead of failing the whole entry.
                            f_exp_date = DateTime.ParseExact(f_exp, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        catch
                        {
                            f_exp_date = "";
                        }

                    }
                    // The title comes from the sidecar's name without its extension, not from the
                    // media file name.
                    string f_file = fInfo.Name.Replace(fInfo.Extension, "");

                    // A sidecar-backed entry carries the key, code and expiry, with the license
                    // server and broadcast URL left empty.
                    mediaPlayListCollection.Add(new MediaList()
                    {
                        FileIndex = nIndex,
                        FileName = sFile,
                        FilePath = sDirectory,
                        DrmKey = f_key,
                        MediaCode = f_code,
                        ExpiresDate = f_exp_date,
                        Drm_license_server = "",
                        BroadURL = "",
                        IsDrmable = true,
                        IsNonable = false,
                        TitleName = f_file
                    });

                    stStream.Close();
                    fStream.Close();
                }
                catch (Exception)
                {
                    // A sidecar that cannot be read leaves the file out of the list, and says so.
                    MBox.Show("", string.Format("{0}\n파일 정보를 읽을 수 없습니다.", sFile), MBox.Buttons.OK, MBox.Icons.Error);
                }
            }
            else
            {
                // Without a sidecar the file is still listed as DRM content, with an empty code,
                // key and expiry.
                try
                {
                    string f_code = "";
                    string f_key = "";
                    string f_exp_date = string.Empty;
                    f_exp_date = "";

                    // The title is the name up to the first dot, so "a.b.ismv" gives "a".
                    string f_file = sFile.Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];

                    mediaPlayListCollection.Add(new MediaList()
                    {
                        FileIndex = nIndex,
                        FileName = sFile,
                        FilePath = sDirectory,
                        DrmKey = f_key,
                        MediaCode = f_code,
                        ExpiresDate = f_exp_date,
                        Drm_license_server = "",
                        BroadURL = "",
                        IsDrmable = true,
                        IsNonable = false,
                        TitleName = f_file
                    });
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Menu Item Events

        private void ucContextMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete from the context menu is passed on to OnMenuItemDelete.
            this.OnMenuItemDelete();
        }

        private void DeleteAlert_Closed(object sender, ModalDialogEventArgs e)
        {
        }
        #endregion

        #region ListBox Event 
        private void LstBox_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu is placed at the click point inside the list box, then moved so that it
            // stays inside the list.
            var pos = e.GetPosition(LstBox);

            //Width
            if (LstBox.ActualWidth <= (pos.X + contextMenu.Width))
            {
                // A menu that would cross the right edge is aligned to it. For example, width 300,
                // menu 120 and a click at X 250 give 370, which is at least 300, so X becomes 180.
                pos.X = LstBox.ActualWidth - contextMenu.Width;
            }

            //Height
            if (LstBox.ActualHeight <= (pos.Y + contextMenu.Height))
            {
                // Near the bottom, the menu opens above the pointer instead of being clamped.
                pos.Y = pos.Y - contextMenu.Height;
            }

            //Context Margin
            contextMenu.Margin = new Thickness(pos.X, pos.Y, 0, 0);

            //SelItem 검증
            if (LstBox.SelectedItem == null)
            {
                // The margin has already moved, but without a selection neither pSelectedIndex nor
                // the menus change.
                return;
            }

            //Index
            pSelectedIndex = LstBox.SelectedIndex;

            // The popup menu is hidden before the context menu shows, so only one is open. Marking
            // the event handled keeps the right click from going further.
            popupMenu.Hide();
            contextMenu.Show();
            e.Handled = true;
        }

        private void LstBox_SelectionSelected(object sender, SelectionChangedEventArgs e)
        {
            // A new selection clears singleClick and gives focus back to the main window.
            singleClick = false;
            this.MainWindow.Focus();
        }
        #endregion

        #region MenuItems
        private void x_copy_2_Click(object sender, RoutedEventArgs e)
        {
            PopupDeleteAlert.Visibility = Visibility.Collapsed;
            return;
        }
        #endregion

        #region btnCancelButton
        private void btnCancelButton_Click(object sender, RoutedEventArgs e)
        {
            PopupDeleteAlert.Visibility = Visibility.Collapsed;
            return;
        }
        #endregion

        #region btnDeleteButton
        private void btnDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // pSelectedIndex comes from the last right click, so the entry deleted is the one the
            // context menu was opened on, even if the selection has changed since.
            LstBox.SelectedItem = LstBox.Items[pSelectedIndex];
            if (LstBox.SelectedItem != null)
            {
                int index = LstBox.SelectedIndex;
                string fullPath = (LstBox.SelectedItem as MediaList).FilePath.ToString();
                FileInfo fInfo = new FileInfo(fullPath);
                string dir = fInfo.DirectoryName;

                // The entry is matched to the playing file by file name only. The warning is
                // queued on the dispatcher, and the dialog closes without deleting anything.
                if (msPlayLocalFileName == (LstBox.SelectedItem as MediaList).FileName)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MBox.Show("", "현재 재생 중인 파일은 삭제할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error, null);
                    });
                    PopupDeleteAlert.Visibility = Visibility.Collapsed;
                    return;
                }


                try
                {
                    // Assigning Archive alone replaces every other attribute flag, including
                    // ReadOnly. It is done only for a file that may be deleted, and a missing file
                    // fails here.
                    fInfo.Attributes = FileAttributes.Archive;
                    fInfo.Delete();
                }
                catch (Exception)
                {
                    // Any failure to set attributes or delete shows the same message as the
                    // playing-file case and leaves the list unchanged.
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MBox.Show("", "현재 재생 중인 파일은 삭제할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error, null);
                    });
                    PopupDeleteAlert.Visibility = Visibility.Collapsed;
                    return;
                }

                // Sidecar .txt and .key files beside the media file are removed only after the
                // media file itself was deleted; files in subfolders are not its sidecars. One that
                // cannot be deleted is left, and the entry of the deleted file still goes.
                DirectoryInfo directory = new DirectoryInfo(dir);
                foreach (FileInfo fileInfo in directory.EnumerateFiles(
                fInfo.Name.ToString().Replace(fInfo.Extension, "") + ".*", SearchOption.TopDirectoryOnly))
                {
                    if (fileInfo.Extension == ".txt" || fileInfo.Extension == ".key")
                    {
                        try
                        {
                            FileInfo delfileInfo = new FileInfo(fileInfo.FullName);
                            delfileInfo.Delete();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                (LstBox.ItemsSource as ObservableCollection<MediaList>).RemoveAt(index);

                // After removal the entry before the deleted one is selected. For example,
                // deleting index 0 selects the new first item when any items remain.
                if (index - 1 >= 0)
                {
                    LstBox.SelectedIndex = index - 1;
                }
                else if (LstBox.Items.Count >= 1)
                {
                    LstBox.SelectedIndex = index;
                }

            }

            // The confirmation dialog closes after every path that reaches the end, including the
            // case of no selection.
            PopupDeleteAlert.Visibility = Visibility.Collapsed;
        }
        #endregion




        /// <summary>
        /// The file counts as unlocked as soon as it opens with FileMode.Open. Each failed attempt
        /// sleeps one second on the calling thread. A secondsToWait of 0 retries until it opens,
        /// and otherwise true comes back after that many failures.
        /// </summary>
        public bool IsFileLocked(string filePath, int secondsToWait)
        {
            bool isLocked = true;
            int i = 0;

            while (isLocked && ((i < secondsToWait) || (secondsToWait == 0)))
            {
                try
                {

                    // Only an IOException leads to a retry. Any other exception from File.Open
                    // leaves the method.
                    using (File.Open(filePath, FileMode.Open)) { }
                    return false;
                }
                catch (IOException e)
                {
                    i++;
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }

            return isLocked;
        }



        #region

        public void AccessLogin()
        {
            // A fresh GatewayLegacy replaces the page's shared legacy instance before the login
            // state is decided.
            legacy = new GatewayLegacy();
            Dictionary<string, string> dicLoginCookie = legacy.GetCookieInfo();

            // Automatic login runs only when siteSettings contains "token". Otherwise the login
            // controls are shown.
            if (!siteSettings.Contains("token"))
            {
                this.btnlogOut.Visibility = System.Windows.Visibility.Collapsed;
                this.btnlogin.Visibility = System.Windows.Visibility.Visible;
                this.mnuLogOut.Text = "로그인";
                LoginChecked = false;
            }
            else
            {
                OnAutoLogin();

            }
        }
        #endregion


        #region 


        private void cboVODitemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The live list is detached and emptied before the new package's content is requested,
            // so earlier rows are not shown in the meantime.
            this.LiveLstBox.ItemsSource = null;
            this.LiveLstBox.Items.Clear();


            ucPlayComment.Visibility = Visibility.Collapsed;

            // The ListBoxItem that contains the sender, if any, is kept as mPlayVodListItem.
            this.mPlayVodListItem = ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.Utils.FindVisualAncestorByType(sender as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;

            if (cboVODitemList.SelectedItem != null)
            {
                if (mPurchaseCollection != null)
                {
                    // Purchase entries are removed one at a time from the end, and only when a
                    // package is selected.
                    for (int i = this.mPurchaseCollection.Count - 1; i >= 0; --i)
                    {
                        this.mPurchaseCollection.RemoveAt(i);
                    }
                }
            }


            PackageListItem selectedPackage = (PackageListItem)cboVODitemList.SelectedItem;

            if (LiveListBoxZoneStackPanel() != null)
            {
                OnZoneStackPanel("ShowAddButton");
                // An interval of one tick makes the timer fire on the next dispatcher pass. The
                // handler then resets the add button and zone panel once and stops the timer.
                DispatcherTimer Timer = new DispatcherTimer();
                Timer.Interval = new TimeSpan(1L);
                Timer.Tick += new EventHandler((object s, EventArgs ex) =>
                {
                    OnZoneStackPanel("ResetAddButton");
                    LiveListBoxZoneStackPanel().Reset();
                    Timer.Stop();
                }
                );

                Timer.Start();


            }

            if (selectedPackage != null)
            {
                #region get Play expire date
                // A non-empty CEXPDATE must have at least eight characters. Its first four, the
                // next two and the next two become the dot-separated end of the period.
                if (selectedPackage.CEXPDATE == "")
                {
                    lblExpireDt.Text = "";
                }
                else
                {
                    String sFormat = string.Format("(이용기간 : {0}.{1}.{2} 까지 사용)", selectedPackage.CEXPDATE.Substring(0, 4), selectedPackage.CEXPDATE.Substring(4, 2), selectedPackage.CEXPDATE.Substring(6, 2));
                    lblExpireDt.Text = sFormat;
                }
                #endregion

                // The individual purchase item loads the purchase list from page 1. Every other
                // package stores its PACKAGEATTR in sPackageCode and loads page 1 of its contents.
                if (selectedPackage.PRODNAME.Equals("개별구매"))
                {
                    purchaseNo = 1;
                    this.PurchaseList(purchaseNo);
                }
                else
                {
                    pageNo = 1;
                    sPackageCode = selectedPackage.PACKAGEATTR;
                    this.GetPackageInContentList(selectedPackage.PACKAGEATTR, pageNo);
                }

            }
        }


        public void PurchaseList(int purchaseNo)
        {
            legacy = new GatewayLegacy();
            Dictionary<string, string> postProperty = null;
            // Each page asks for 20 VOD items, and the page number and size are passed on to
            // ResponsePurchaseList.
            int pageSize = 20;

            postProperty = legacy.SetCommonParameter();
            postProperty.Add("pageNo", purchaseNo.ToString());
            postProperty.Add("pageSize", pageSize.ToString());
            postProperty.Add("contentType", "vod");

            string result = legacy.GetParameterResult(postProperty);

            System.Uri url = new System.Uri(string.Format("{0}?{1}", config.INDIVIDUAL_PURCHASE_LIST, result));

            IWebRequestCreate creator = System.Net.Browser.WebRequestCreator.ClientHttp;
            // Both schemes are registered to the client HTTP stack, which allows a CookieContainer
            // to be set on the request.
            WebRequest.RegisterPrefix("http://", creator);
            WebRequest.RegisterPrefix("https://", creator);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.CookieContainer = new CookieContainer();

            Dictionary<string, string> logCookInfo = legacy.GetCookieInfo();

            if (LoginChecked == true)
            {
                if (logCookInfo != null)
                {
                    foreach (KeyValuePair<string, string> info in logCookInfo)
                    {
                        // Every cookie returned by GetCookieInfo is attached for the API domain
                        // with path "/" and a one-day expiry.
                        req.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new Cookie(info.Key, info.Value) { Path = "/", Expires = DateTime.UtcNow.AddDays(1) });
                    }
                    // The request is sent only when LoginChecked is true and cookie info exists.
                    // If logged in with no cookie info, nothing is sent and the view is unchanged.
                    req.BeginGetResponse(new AsyncCallback(asyncResult => ResponsePurchaseList(asyncResult, purchaseNo, pageSize)), req);
                }
            }
            else
            {
                // When not logged in, the live list is hidden and the message asks for login
                // instead of making a request.
                LiveLstBox.Visibility = System.Windows.Visibility.Collapsed;
                ucPlayComment.Visibility = Visibility.Visible;
                ucPlayComment.Text = "로그인이 필요합니다.";
            }
        }
        #endregion




    }
}
