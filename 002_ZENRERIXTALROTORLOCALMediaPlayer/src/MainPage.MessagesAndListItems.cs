/*
 * Handles messages between running instances, plus the list, popup, volume and scroll behavior of
 * the main page. InstallLocalMessageReceiver listens on the first free name in a numbered series,
 * and SendLocalMessage sends to every name in that series, so each instance sharing the series
 * receives a message; an "uninstall" message clears stored site settings and closes the window.
 * The highlight helpers mark the playing item of the local-file list and the live list, keeping
 * both the container and its index so OnListBoxItemVisualStateChanging can restore the mark on a
 * reused container. OnZoneStackPanel and OnChangeDisplayStatus size the live list's more-button
 * row and move its scroll position, deferring scrolls to one-tick DispatcherTimers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;
using System.Windows.Media.Effects;
using System.ComponentModel;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.Controls;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using System.Collections.Generic;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using System.Windows.Browser;
using GalnoTra;
using System.Windows.Messaging;
using ZoneListBox;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Tries the names msLocalMessageName+0 up to msLocalMessageName+(mnMaxLocalMessage-1) in
        /// order and keeps the first one it can listen on. For example, with a series of 3 and the
        /// name "X" already held as "X0" by another instance, "X0" fails, its receiver is disposed,
        /// and "X1" is bound.
        /// </summary>
        private void InstallLocalMessageReceiver()
        {
            // 최대 개수까지 바인딩 시도.
            for (int nTryCount = 0; nTryCount < mnMaxLocalMessage; nTryCount++)
            {
                // Only ListenFailedException is caught here, which Listen throws when the name is
                // already in use; any other exception leaves the method.
                try
                {
                    mLocalMessageReceiver = null;
                    mLocalMessageReceiver = new LocalMessageReceiver(msLocalMessageName + nTryCount);
                    // The handler is attached before Listen so that no message arriving right
                    // after binding is missed.
                    mLocalMessageReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(OnLocalMessageReceiver);
                    mLocalMessageReceiver.Listen();
                }
                catch (ListenFailedException)
                {
                    // The receiver that could not listen is released before the next name.
                    mLocalMessageReceiver.Dispose();
                    // Moves on to the next numbered name; the break below runs only after Listen
                    // succeeded, so the loop stops at the first bound name.
                    continue;
                }

                // 바인딩 완료.
                break;
            }
        }
        /// <summary>
        /// 기존 Simple.Base.MessageForSilverLight 서비스 기능을 로컬 메시징 기능으로 대체하기 위한 핸들러.
        /// </summary>
        /// <param name="sender">LocalMessageReceiver</param>
        /// <param name="e">MessageReceivedEventArgs</param>
        private void OnLocalMessageReceiver(object sender, MessageReceivedEventArgs e)
        {
            {
                // Only the "uninstall" message is acted on; any other text is ignored.
                if (e.Message == "uninstall")
                {

                    // Each stored key is checked with Contains before Remove, so keys that were
                    // never saved are simply skipped.
                    if (siteSettings.Contains("myDocument") == true)
                    {
                        siteSettings.Remove("myDocument");
                    }
                    if (siteSettings.Contains("CookieExCookies") == true)
                    {
                        siteSettings.Remove("CookieExCookies");
                    }
                    if (siteSettings.Contains("UserId") == true)
                    {
                        siteSettings.Remove("UserId");
                    }
                    if (siteSettings.Contains("UserPassword") == true)
                    {
                        siteSettings.Remove("UserPassword");
                    }
                    if (siteSettings.Contains("token") == true)
                    {
                        siteSettings.Remove("token");
                    }
                    if (siteSettings.Contains("UserType") == true)
                    {
                        siteSettings.Remove("UserType");
                    }
                    if (siteSettings.Contains("FaceBookOAuth") == true)
                    {
                        siteSettings.Remove("FaceBookOAuth");
                    }
                    if (siteSettings.Contains("TwitterOAuth") == true)
                    {
                        siteSettings.Remove("TwitterOAuth");
                    }
                    if (siteSettings.Contains("device") == true)
                    {
                        siteSettings.Remove("device");
                    }
                    if (siteSettings.Contains("MainLogin") == true)
                    {
                        siteSettings.Remove("MainLogin");
                    }
                    if (siteSettings.Contains("userno") == true)
                    {
                        siteSettings.Remove("userno");
                    }

                    // The window is closed only after every listed key has been removed.
                    Application.Current.MainWindow.Close();
                }
            }
        }

        /// <summary>
        /// Sends sMessage to every numbered name, including the one this instance listens on, so
        /// receivers bound to any slot of the series get it.
        /// </summary>
        private void SendLocalMessage(string sMessage)
        {
            try
            {
                // The senders are made once, on the first send; later calls reuse the same list,
                // one sender per numbered name.
                if (marLocalMessageSender.Count == 0)
                {
                    for (int nTryCount = 0; nTryCount < mnMaxLocalMessage; nTryCount++)
                    {
                        marLocalMessageSender.Add(new LocalMessageSender(msLocalMessageName + nTryCount));
                        // Every sender reports to OnSendLocalMessageCompleted.
                        marLocalMessageSender[nTryCount].SendCompleted += new EventHandler<SendCompletedEventArgs>(OnSendLocalMessageCompleted);
                    }
                }
            }
            catch (Exception)
            {
                // If the senders cannot be created, nothing is sent.
                return;
            }
            try
            {
                for (int nIndex = 0; nIndex < mnMaxLocalMessage; nIndex++)
                {
                    // SendAsync returns at once; delivery is reported later through SendCompleted,
                    // and exceptions raised while starting a send are swallowed by the catch
                    // below.
                    marLocalMessageSender[nIndex].SendAsync(sMessage);
                }
            }
            catch (Exception)
            {
            }

        }

        private void OnSendLocalMessageCompleted(object sender, SendCompletedEventArgs e)
        {
        }
        #region --- Custom Control Event Handlers ---
        /// <summary>
        /// Marking the arrow and page keys as handled stops the ScrollViewer from scrolling on
        /// them; for every key, focus then moves to MainWindow.
        /// </summary>
        private void ScrollViewer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.PageUp || e.Key == Key.PageDown)
            {
                e.Handled = true;
            }
            MainWindow.Focus();
        }
        #region --- List visible or close ---
        /// <summary>
        /// Shows exactly one of btnList and btnListClose, chosen by the current visibility of
        /// MediaLst, so it must run after MediaLst's visibility changes.
        /// </summary>
        private void OnListVisibled()
        {
            if (MediaLst.Visibility == Visibility.Visible)
            {
                btnList.Visibility = Visibility.Collapsed;
                btnListClose.Visibility = Visibility.Visible;
            }
            else
            {
                btnList.Visibility = Visibility.Visible;
                btnListClose.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        #region --- Popup menu ---
        /// <summary>
        /// Marking the right-button press as handled keeps it from bubbling to ancestors; in
        /// Silverlight it also keeps the built-in right-click menu from opening.
        /// </summary>
        private void PopupBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void DisabledVisualElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Reads the index text from the item's LblFileIndex element; a null item or a template
        /// without that element gives "".
        /// </summary>
        private string GetListFileIndex(ListBoxItem PlaylstItem)
        {
            if (PlaylstItem == null)
                return "";

            TextBlock FileIndex = Utils.FindVisualDescendantByName(PlaylstItem, "LblFileIndex") as TextBlock;
            if (FileIndex != null)
            {
                return FileIndex.Text;
            }
            return "";
        }

        /// <summary>
        /// Switches an item of the local-file list between normal and playing looks. Off sets the
        /// name text to white, hides imageArrawPlay, shows imageArraw and enters UserStatesNormal;
        /// on swaps the two images and enters UserStatesPlayStates. Missing template parts are
        /// skipped, and a null item does nothing.
        /// </summary>
        private void HighlightLocalFileListBoxItem(bool bHighlight, ListBoxItem PlaylstItem)
        {
            if (PlaylstItem == null)
                return;

            if (bHighlight == false)
            {
                TextBlock FileName = Utils.FindVisualDescendantByName(PlaylstItem, "LblFileName") as TextBlock;
                if (FileName != null)
                {
                    FileName.Foreground = new SolidColorBrush(Colors.White);
                }
                Image imageArrawPlay = Utils.FindVisualDescendantByName(PlaylstItem, "imageArrawPlay") as Image;
                if (imageArrawPlay != null)
                {
                    imageArrawPlay.Visibility = Visibility.Collapsed;
                }

                Image imageArraw = Utils.FindVisualDescendantByName(PlaylstItem, "imageArraw") as Image;
                if (imageArraw != null)
                {
                    imageArraw.Visibility = Visibility.Visible;
                }

                VisualStateManager.GoToState(PlaylstItem, "UserStatesNormal", true);
            }
            else
            {
                TextBlock FileName = Utils.FindVisualDescendantByName(PlaylstItem, "LblFileName") as TextBlock;
                Image imageArraw = Utils.FindVisualDescendantByName(PlaylstItem, "imageArraw") as Image;
                if (imageArraw != null)
                {
                    imageArraw.Visibility = Visibility.Collapsed;
                }

                Image imageArrawPlay = Utils.FindVisualDescendantByName(PlaylstItem, "imageArrawPlay") as Image;
                if (imageArrawPlay != null)
                {
                    imageArrawPlay.Visibility = Visibility.Visible;
                }

                VisualStateManager.GoToState(PlaylstItem, "UserStatesPlayStates", true);
            }
        }

        /// <summary>
        /// The old item is un-highlighted before its reference is replaced, so only one item
        /// carries the mark. The index is stored because containers can be reused, and
        /// OnListBoxItemVisualStateChanging matches by index. A null item clears the mark and
        /// stores "".
        /// </summary>
        private void SetHighlightLocalFileListBoxItem(ListBoxItem NewSelectItem)
        {
            HighlightLocalFileListBoxItem(false, mPlayLocalFileListItem);
            mPlayLocalFileListItem = NewSelectItem;
            HighlightLocalFileListBoxItem(true, NewSelectItem);
            msPlayLocalFileListIndex = GetListFileIndex(NewSelectItem);
        }

        /// <summary>
        /// sender is an element inside an item template, so the owning ListBoxItem is found by
        /// walking up the visual tree.
        /// </summary>
        private void OnListBoxItemVisualStateChanging(object sender, VisualStateChangedEventArgs args)
        {
            if (sender == null)
                return;

            ListBoxItem ClickItem = Utils.FindVisualAncestorByType(sender as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;
            if (ClickItem != null)
            {
                // 팝업메뉴에 의해서 바인딩된 다른 자동으로 리스트 아이템이 재활용 되면서 시각요소가 리셋되는 현상을 방지.
                if (mPlayLocalFileListItem != null && ClickItem != null)
                {
                    // When the container now shows the playing local file, its highlight is set
                    // again and the built-in state mapping below is skipped, so hover or normal
                    // states do not wipe the playing look.
                    string sIndex = GetListFileIndex(ClickItem);
                    if (sIndex == msPlayLocalFileListIndex)
                    {
                        mPlayLocalFileListItem = ClickItem;
                        HighlightLocalFileListBoxItem(true, ClickItem);
                        return;
                    }
                }
            }

            if (ClickItem != null)
            {
                // 팝업메뉴에 의해서 바인딩된 다른 자동으로 리스트 아이템이 재활용 되면서 시각요소가 리셋되는 현상을 방지.
                if (mPlayVodListItem != null && ClickItem != null)
                {
                    // GetVodListFileIndex returns the index of the item the container shows.
                    string sIndex = GetVodListFileIndex(ClickItem);
                    // The same recovery for the live list, matched by container index instead of
                    // label text.
                    if (sIndex == msPlayVodListIndex)
                    {
                        mPlayVodListItem = ClickItem;
                        HighlightVodListBoxItem(true, ClickItem);
                        return;
                    }
                }
            }


            // Maps the built-in MouseOver, Normal and Disabled states onto the template's
            // UserStates group; any other state name changes nothing.
            if (args.NewState.Name == "MouseOver")
            {
                VisualStateManager.GoToState(ClickItem, "UserStatesMouseOver", true);
            }
            else if (args.NewState.Name == "Normal")
            {
                VisualStateManager.GoToState(ClickItem, "UserStatesNormal", true);
            }
            else if (args.NewState.Name == "Disabled")
            {
                VisualStateManager.GoToState(ClickItem, "UserStatesDisabled", true);
            }
        }

        #endregion
        #endregion
        
        /// <summary>
        /// Loads the next batch when the more button is pressed. When the selected item's PRODNAME
        /// equals the name compared here, purchaseNo is raised and that purchase page is requested.
        /// </summary>
        private void ucMore_Click(object sender, RoutedEventArgs e)
        {
            if ((cboVODitemList.SelectedItem as PackageListItem).PRODNAME.Equals("개별구매"))
            {
                ++purchaseNo;
                PurchaseList(purchaseNo);
            }
            else
            {
                string packageCode = (cboVODitemList.SelectedItem as PackageListItem).PACKAGEATTR;
                
                // sPackageCode still holds the previous package here because it is updated only
                // after the request. For example, clicking twice on package A takes pageNo from 1
                // to 2, while switching to package B resets it to 1.
                if(sPackageCode.Equals(packageCode))
                {
                    ++pageNo;
                }
                else
                {
                    pageNo = 1;
                }
                GetPackageInContentList(packageCode, pageNo);
                sPackageCode = packageCode;
            }
        }

        /// <summary>
        /// Finds the ZoneStackPanel inside LiveLstBox's template once, calls Init(this) on it and
        /// caches it; while the panel cannot be found, null is returned and the search repeats on
        /// the next call.
        /// </summary>
        public ZoneStackPanel LiveListBoxZoneStackPanel()
        {
            if(m_ZoneStackPanelLiveListBox == null)
            {
                m_ZoneStackPanelLiveListBox = Utils.FindVisualDescendantByType(LiveLstBox, typeof(ZoneStackPanel)) as ZoneStackPanel;
                if(m_ZoneStackPanelLiveListBox != null)
                {
                    m_ZoneStackPanelLiveListBox.Init(this);
                }
            }
            return m_ZoneStackPanelLiveListBox;
        }
        /// <summary>
        /// Acts on the named actions below; for any action, known or not, focus returns to
        /// LiveLstBox at the end.
        /// </summary>
        public void OnZoneStackPanel(string sAction)
        {
            if (sAction == "ShowAddButton")
            {
                // The button row is given the panel's mAddButtonHeight and the button is shown
                // only while mbContinueUCMore is set; the deferred scroll below runs either way.
                if (mbContinueUCMore)
                {
                    if (LiveListBoxZoneStackPanel() != null)
                    {
                        LiveLstBoxGrid.RowDefinitions[1].Height = new GridLength(LiveListBoxZoneStackPanel().mAddButtonHeight);
                        ucMore.Visibility = Visibility.Visible;
                    }

                }

                #region --- Dispatcher Which line needs a delay. ---
                // A one-tick interval runs the scroll on a later dispatcher pass, after the newly
                // shown button has taken part in layout. That lets ScrollToBottom reach the true
                // end.
                // The Tick handler is added once, when the timer is made.
                if (TimerLiveBoxScroll == null)
                {
                    TimerLiveBoxScroll = new DispatcherTimer();
                    TimerLiveBoxScroll.Interval = TimeSpan.FromTicks(1);
                    TimerLiveBoxScroll.Tick += (s, e) =>
                    {
                        TimerLiveBoxScroll.Stop();
                        ScrollViewer sv = LiveLstBox.GetScrollHost();
                        if (sv != null)
                        {
                            sv.UpdateLayout();
                            sv.ScrollToBottom();
                        }
                    };
                }
                else
                {
                    // Stopping a pending timer before Start means several quick calls produce a
                    // single scroll.
                    TimerLiveBoxScroll.Stop();
                }

                TimerLiveBoxScroll.Start();
                #endregion
            }
            else if (sAction == "ResetAddButton")
            {
                // Collapsing row 1 hides the more button, and clearing mbEndOfScroll lets the
                // panel detect reaching the end again.
                LiveLstBoxGrid.RowDefinitions[1].Height = new GridLength( 0.0);
                ucMore.Visibility = Visibility.Collapsed;

                if (LiveListBoxZoneStackPanel() != null)
                {
                    LiveListBoxZoneStackPanel().mbEndOfScroll = false;
                }
            }
            else if (sAction == "HideAddButton")
            {
                LiveLstBoxGrid.RowDefinitions[1].Height = new GridLength(0.0);
                ucMore.Visibility = Visibility.Collapsed;
                if (LiveListBoxZoneStackPanel() != null)
                {
                    // Moves the view back up by the panel's top item margin after the button row
                    // is removed. For example, an offset of 500 with a margin of 40 becomes 460.
                    LiveListBoxZoneStackPanel().SetVerticalOffset(LiveListBoxZoneStackPanel().VerticalOffset - LiveListBoxZoneStackPanel().ComputeTopItemMargin());
                }
            }
            else if (sAction == "ComplectedAddButton")
            {
                if (LiveListBoxZoneStackPanel() != null)
                {
                    if (LiveLstBox.Items.Count > mnPageSizePackageInContentList )
                    {
                    }
                }
            }
            else if (sAction == "EndOfScroll")
            {
            }

            LiveLstBox.Focus();
        }

        /// <summary>
        /// For "FullScreen" or "Maximized", saves the live list's scroll position and restores it
        /// on a later dispatcher pass, after the resize has been laid out; other statuses change
        /// nothing. The result is always "".
        /// </summary>
        public string OnChangeDisplayStatus(string sStatus)
        {
            bool bIgnorePackage = false;
            if (sStatus == "FullScreen" || sStatus == "Maximized")
            {
                bIgnorePackage = true;
            }

            if (bIgnorePackage)
            {
                ScrollViewer sv = LiveLstBox.GetScrollHost();
                if (sv != null)
                {
                    // UpdateLayout brings the scroll host up to date before the current offset is
                    // read.
                    sv.UpdateLayout();
                }

                if (LiveListBoxZoneStackPanel() != null)
                {
                    LiveListBoxZoneStackPanel().mbEndOfScroll = false;

                    /*리스트 위치를 이전 위치로~~*/
                    mdOldVerticalOffset = LiveListBoxZoneStackPanel().VerticalOffset;
                    // The Tick handler is added once, when the timer is made.
                    if (TimerChangeDisplayStatusLiveBoxScroll == null)
                    {
                        TimerChangeDisplayStatusLiveBoxScroll = new DispatcherTimer();
                        TimerChangeDisplayStatusLiveBoxScroll.Interval = TimeSpan.FromTicks(1);
                        TimerChangeDisplayStatusLiveBoxScroll.Tick += (s, e) =>
                        {
                            TimerChangeDisplayStatusLiveBoxScroll.Stop();

                            // The Tick handler reads mdOldVerticalOffset when it runs, so a later
                            // call that saves a new offset before the tick wins.
                            LiveListBoxZoneStackPanel().SetVerticalOffset(mdOldVerticalOffset);
                        };
                    }
                    else
                    {
                        // Stops a pending restore so the timer starts again from this call.
                        TimerChangeDisplayStatusLiveBoxScroll.Stop();
                    }

                    TimerChangeDisplayStatusLiveBoxScroll.Start();
                }
            }

            return "";
        }
        /// <summary>
        /// The same order as the local-file version: clear the old item, store the new one,
        /// highlight it, then store its index for later matching.
        /// </summary>
        private void SetHighlightVodListBoxItem(ListBoxItem PlaylstItem)
        {
            HighlightVodListBoxItem(false, mPlayVodListItem);
            mPlayVodListItem = PlaylstItem;
            HighlightVodListBoxItem(true, PlaylstItem);
            msPlayVodListIndex = GetVodListFileIndex(mPlayVodListItem);
        }
        /// <summary>
        /// Shows or hides the item's visibleImage and enters UserStatesPlayStates or
        /// UserStatesNormal; a null item does nothing.
        /// </summary>
        private void HighlightVodListBoxItem(bool bHighlight, ListBoxItem PlaylstItem)
        {
            if (PlaylstItem == null)
                return;

            if (bHighlight == false)
            {
                Image visibleImage = Utils.FindVisualDescendantByName(PlaylstItem, "visibleImage") as Image;
                visibleImage.Visibility = Visibility.Collapsed;
                VisualStateManager.GoToState(PlaylstItem, "UserStatesNormal", true);
            }
            else
            {
                Image visibleImage = Utils.FindVisualDescendantByName(PlaylstItem, "visibleImage") as Image;
                visibleImage.Visibility = Visibility.Visible;
                VisualStateManager.GoToState(PlaylstItem, "UserStatesPlayStates", true);
            }
        }
        private void ShowVolumeControl(bool bShow)
        {
            if (bShow)
            {
                bd_Volume.Visibility = Visibility.Visible;
                // Focus is moved to the page whenever the volume panel is shown.
                Focus();
            }
            else
            {
                bd_Volume.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The index in the live list of the item the container shows, or "-1" for a container
        /// of another list.
        /// </summary>
        private string GetVodListFileIndex(ListBoxItem PlaylstItem)
        {
            if (PlaylstItem == null)
                return "";

            // IndexFromContainer gives the position of the item this container shows in
            // LiveLstBox; the number is turned into a string so it can be compared with
            // msPlayVodListIndex.
            return LiveLstBox.ItemContainerGenerator.IndexFromContainer(PlaylstItem).ToString();
        }

        private void sliderVolume_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Turns the click height into a value from the bottom: bottom gives 0 and top gives 1.
            // For example, a height of 100 and a click at Y 25 gives (100 - 25) / 100 = 0.75.
            sliderVolume.Value = (sliderVolume.ActualHeight - e.GetPosition(sliderVolume).Y) / sliderVolume.ActualHeight;
        }
        public void MyLog(string str)
        {
        }
        private void ucMediaToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// When the pointer enters the player, the popup menu and its child are closed and btnMenu
        /// is shown in place of btnToggleMenu.
        /// </summary>
        private void SmoothPlayer_MouseEnter(object sender, MouseEventArgs e)
        {
            popupMenu.CloseChild();
            popupMenu.Hide();
            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;
        }
    }

    #region --- Http Read/Write Cache ---

    // GalnoTra 기반 ISmoothStreamingCache 구현 클래스.
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        public partial class INI_StorageCache : ISmoothStreamingCache
        {
            /// <summary>
            /// Callback type taking one string, used for the log and error callbacks.
            /// </summary>
            public delegate void onDelegate(string s);
            onDelegate logDelegate;
            onDelegate errorDelegate;
            /// <summary>
            /// Stores the log callback, replacing any earlier one rather than adding to it.
            /// </summary>
            public void setDelegate(onDelegate del) {
                logDelegate = del;
            }
            /// <summary>
            /// Stores the error callback, replacing any earlier one.
            /// </summary>
            public void SetErrorDelegate(onDelegate del) {
                errorDelegate = del;
            }
            /// <summary>
            /// Stores the splitter for later use by the cache; calling again replaces it.
            /// </summary>
            public void SetPiffSplitter(PIFFSplitter splitter)  {
                mpiffSplitter = splitter;
            }
            /// <summary>
            /// Stores the converter for later use by the cache; calling again replaces it.
            /// </summary>
            public void SetDashConverter(DashConverter converter) {
                dashConverter = converter;
            }
        }
    }
    #endregion
}
