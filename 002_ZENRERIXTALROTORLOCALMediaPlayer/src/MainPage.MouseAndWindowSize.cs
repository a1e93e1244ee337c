/*
 * Runs the main page's mouse, list-panel and window-sizing behaviour. Pointer moves near the top
 * or bottom edge fade the toolbars in. While the checklist flag is set, a shared listTimer
 * collapses the media list about two seconds after the last move in full-screen or maximized mode.
 * The close button and OnListOpenClose clear that flag, toggle the list, and keep the window at
 * least 480 by 450. MiniSize and NormalSize rebuild the transport-bar grid, rect_Resize starts
 * window drag-resizes, and a DRM device dialog's close can restart a file or live playlist load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Microsoft.Web.Media.SmoothStreaming;
using System.Net.NetworkInformation;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using System.Windows.Media.Effects;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using System.Windows.Browser;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Threading;



namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Called on every pointer move over the sender; it both reveals the toolbars and drives
        /// the list auto-hide timer, so the work here runs very often.
        /// </summary>
        private void MainPage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Converts the pointer's Y to a percentage of the sender's height: with a 500 px
            // height, Y 480 gives 96 (above 94) and Y 10 gives 2 (below 3), so only the outer
            // bands trigger the fade-in.
            if ((100d / ((UIElement)sender).RenderSize.Height) * e.GetPosition((UIElement)sender).Y > 94 ||
                (100d / ((UIElement)sender).RenderSize.Height) * e.GetPosition((UIElement)sender).Y < 3) {
                    Storyboard fadeIn = (Storyboard)base.Resources["sbView"];
                    Storyboard fade = (Storyboard)base.Resources["sbViewGlobalToolbar"];
                    fadeIn.Begin();
                    fade.Begin();
            }


            // checklist marks the list as under automatic show and hide; it is cleared when the
            // user opens or closes the list by button.
            if (checklist)
            {
                if (listTimer == null)
                {
                    // The timer is created lazily on the first move with the flag set, and the
                    // same instance is reused afterward, so the tick handler is attached only
                    // once.
                    this.listTimer = new DispatcherTimer();
                    // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds,
                    // giving 2.005 seconds.
                    this.listTimer.Interval = new TimeSpan(0, 0, 0, 2, 5);
                    this.listTimer.Tick += delegate(object s, EventArgs e1)
                    {
                        // Stopping inside the tick makes each countdown fire once; the next mouse
                        // move starts it again.
                        if (this.listTimer.IsEnabled)
                        {
                            this.listTimer.Stop();
                        }
                        // A list the user opened with the button (flag cleared) stays open.
                        if (!this.checklist)
                        {
                            return;
                        }
                        // In a normal window the tick changes nothing, so the list stays as it is.
                        if (DisplayManager.IsFullScreen || DisplayManager.WindowState == System.Windows.WindowState.Maximized)
                        {
                            Storyboard MediaListHidden = (Storyboard)base.Resources["sbHidden"];
                            Storyboard btnObjHidden = (Storyboard)base.Resources["sbHiddenGlobalToolbar"];

                            // While playback is stopped, paused or closed, the hide animations are
                            // halted instead of run, so the toolbars are not faded away when
                            // nothing is playing.
                            if (SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Stopped
                                || SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Paused
                                || SmoothPlayer.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Closed)
                            {
                                MediaListHidden.Stop();
                                btnObjHidden.Stop();
                            }
                            else
                            {
                                MediaListHidden.Begin();
                                btnObjHidden.Begin();
                            }
                            // With the list collapsed, the player, focus area, trick-mode bar and
                            // timeline span both grid columns to fill the freed space.
                            MediaLst.Visibility = Visibility.Collapsed;
                            this.OnListVisibled();
                            Grid.SetColumnSpan(this.SmoothPlayer, 2);
                            Grid.SetColumnSpan(this.FocusArea, 2);
                            Grid.SetColumnSpan(this.ucMovieTrickModeBar, 2);
                            Grid.SetColumnSpan(this.sliderTimeline, 2);

                            this.MoveHomeBtn(true);
                        }
                    };
                }
                else
                {
                    // On later moves, the existing timer means the layout is set again for the
                    // current display mode before the countdown restarts.
                    if (DisplayManager.IsFullScreen)
                    {
                        // In full screen the list is a partly transparent overlay, so the video
                        // keeps both columns whether or not the list is shown.
                        this.MediaLst.Opacity = 0.8;
                        if (MediaLst.Visibility == Visibility.Visible)
                        {
                            MediaLst.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            MediaLst.Visibility = Visibility.Collapsed;
                        }

                        Grid.SetColumnSpan(this.SmoothPlayer, 2);
                        Grid.SetColumnSpan(this.FocusArea, 2);
                        Grid.SetColumnSpan(this.ucMovieTrickModeBar, 2);
                        Grid.SetColumnSpan(this.sliderTimeline, 2);
                        this.MoveHomeBtn(true);
                    }
                    // A maximized window gives the list its own column at full opacity and shrinks
                    // the video controls to one column. This block runs after the full-screen one,
                    // so it decides the layout if both apply.
                    if (DisplayManager.WindowState == System.Windows.WindowState.Maximized)
                    {
                        this.MediaLst.Opacity = 1;

                        MediaLst.Visibility = Visibility.Visible;
                        Grid.SetColumnSpan(this.SmoothPlayer, 1);
                        Grid.SetColumnSpan(this.FocusArea, 1);
                        Grid.SetColumnSpan(this.ucMovieTrickModeBar, 1);
                        Grid.SetColumnSpan(this.sliderTimeline, 1);
                        this.MoveHomeBtn(false);
                    }
                    this.OnListVisibled();
                }

                // Stopping and starting resets the countdown, so the list hides only after about
                // two seconds with no pointer movement.
                if (listTimer.IsEnabled)
                {
                    listTimer.Stop();
                }
                this.listTimer.Start();
            }
            else
            {
                // An existing timer is restarted even with the flag cleared, but its tick hides
                // nothing until the flag is set again.
                if (listTimer == null)
                {
                    // With no timer yet and the flag cleared, the list is simply kept visible.
                    MediaLst.Visibility = Visibility.Visible;
                }
                else
                {
                    if (listTimer.IsEnabled)
                    {
                        listTimer.Stop();
                    }
                    listTimer.Start();
                }

            }
        }
        #region Check Network

        /// <summary>
        /// Any network address change triggers a fresh network check.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            this.CheckNetworkState();
        }


        #endregion
        #region Child Drm modal

        /// <summary>
        /// Runs when the DRM device-add dialog closes. Nothing reloads unless the dialog reports
        /// that a device was added.
        /// </summary>
        private void OnDeviceAdd_Closed(object sender, ModalDialogEventArgs e)
        {
            DeviceAdd da = sender as DeviceAdd;
            if (da.deviceAdd)
            {

                // A pending single-file source is reopened through the DRM path. This is
                // independent of the live check below, so both can run.
                if (!string.IsNullOrEmpty(_MediaSourceUri))
                {
                    OnDrmSingleFile(_MediaSourceUri, _filename, null, false);
                }

                if (!string.IsNullOrEmpty(pMediaCode))
                {
                    // The live list's selected index is used directly in mPurchaseCollection, so
                    // the two must stay in the same order. An index of -1 means no selection and
                    // skips the reload.
                    int index = LiveLstBox.SelectedIndex;
                    if (index > -1)
                    {
                        string vodcode = mPurchaseCollection[index].vod_code.ToString();
                        string drmyn = mPurchaseCollection[index].drm_yn.ToString();
                        ShowLog(mPurchaseCollection[index].subject.ToString());
                        SetExploreLoad(6, "", mPurchaseCollection[index].subject.ToString());
                        GetLivePlayList(vodcode, drmyn);
                    }

                }

            }

        }
        #endregion

        #region UI Control Events

        /// <summary>
        /// Clearing the flag before toggling keeps the mouse-move timer from hiding a list the user
        /// chose to show.
        /// </summary>
        private void btnListClose_Click(object sender, RoutedEventArgs e)
        {
            this.checklist = false;
            OnListOpenClose();
        }

        /// <summary>
        /// Toggles the media list with an animation and moves the list items left or right for the
        /// current full-screen state. It then enforces a minimum window size.
        /// </summary>
        private void OnListOpenClose()
        {

            this.checklist = false;
            // The current visibility decides the direction: a visible list is faded out and
            // collapsed, and a collapsed one is faded in and shown.
            if (MediaLst.Visibility == Visibility.Visible)
            {
                Storyboard fadeOut = (Storyboard)base.Resources["sbHiddenMediaLst"];
                fadeOut.Begin();
                this.OnListItemLeftMove(DisplayManager.IsFullScreen);
                MediaLst.Visibility = Visibility.Collapsed;
                this.OnListVisibled();
                // The volume border gets the same margin and top z-order in both branches, so it
                // stays above the list either way.
                bd_Volume.Margin = new Thickness(0, -103, 0, 0);
                Canvas.SetZIndex(bd_Volume, 9999);

            }
            else
            {
                Storyboard fadeOut = (Storyboard)base.Resources["sbViewMediaLst"];
                fadeOut.Begin();
                this.OnListItemRightMove(DisplayManager.IsFullScreen);
                MediaLst.Visibility = Visibility.Visible;
                this.OnListVisibled();
                bd_Volume.Margin = new Thickness(0, -103, 0, 0);
                Canvas.SetZIndex(bd_Volume, 9999);

            }
            // The minimum size is 480 wide and 450 high. Each side is checked against the host
            // content's actual size and grown separately, so a 400 by 500 window becomes 480 by
            // 500.
            int nMWidth = 480;

            if (Application.Current.Host.Content.ActualHeight < 450)
            {
                Application.Current.MainWindow.Height = 450;
            }

            if (Application.Current.Host.Content.ActualWidth < nMWidth)
            {
                Application.Current.MainWindow.Width = nMWidth;
            }




        }



        #endregion
        #region Log
        /// <summary>
        /// Each pointer entry appends "Normal" to the action log, so the log grows with every
        /// entry.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _ActionLog.Add("Normal");
        }
        #endregion


        /// <summary>
        /// Re-selects the LstBox item at pSelectedIndex. The index must be within the list's items.
        /// </summary>
        private void contextPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LstBox.SelectedItem = LstBox.Items[pSelectedIndex];
        }

        /// <summary>
        /// Only shows the delete confirmation popup. The deletion itself happens elsewhere.
        /// </summary>
        private void contextDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PopupDeleteAlert.Visibility = Visibility.Visible;
        }
        #region Resize

        /// <summary>
        /// Rebuilds the transport bar in a compact layout with four columns: 3, 35, 35 and 20
        /// pixels wide.
        /// </summary>
        private void MiniSize()
        {
            // Clearing first keeps repeated size switches from stacking columns.
            ucMediaControl.ColumnDefinitions.Clear();
            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            columnDefinition1.Width = new GridLength(3);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition1);

            ColumnDefinition columnDefinition2 = new ColumnDefinition();
            columnDefinition2.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition2);

            ColumnDefinition columnDefinition4 = new ColumnDefinition();
            columnDefinition4.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition4);


            ColumnDefinition columnDefinition6 = new ColumnDefinition();
            columnDefinition6.Width = new GridLength(20);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition6);

            // Play and pause share column 1, and stop takes column 2; next and previous are
            // collapsed, so they need no column.
            Grid.SetColumn(rect_BottomLeftCorner, 0);
            Grid.SetColumn(btnPlay, 1);
            Grid.SetColumn(btnPause, 1);
            Grid.SetColumn(btnStop, 2);

            btnNext.Visibility = Visibility.Collapsed;
            btnPrevius.Visibility = Visibility.Collapsed;
            ucMediaControl.Width = 86;



        }
        /// <summary>
        /// Rebuilds the full transport bar with six columns: 8 pixels, four of 35, and 20.
        /// </summary>
        private void NormalSize()
        {
            ucMediaControl.ColumnDefinitions.Clear();
            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            columnDefinition1.Width = new GridLength(8);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition1);

            ColumnDefinition columnDefinition2 = new ColumnDefinition();
            columnDefinition2.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition2);

            ColumnDefinition columnDefinition3 = new ColumnDefinition();
            columnDefinition3.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition3);

            ColumnDefinition columnDefinition4 = new ColumnDefinition();
            columnDefinition4.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition4);

            ColumnDefinition columnDefinition5 = new ColumnDefinition();
            columnDefinition5.Width = new GridLength(35);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition5);

            ColumnDefinition columnDefinition6 = new ColumnDefinition();
            columnDefinition6.Width = new GridLength(20);
            ucMediaControl.ColumnDefinitions.Add(columnDefinition6);

            // btnPlay is placed twice and the later call wins, so play and pause share column 2.
            // Stop, next and the empty button follow in columns 3 to 5.
            Grid.SetColumn(rect_BottomLeftCorner, 0);
            Grid.SetColumn(btnPlay, 1);
            Grid.SetColumn(btnPlay, 2);
            Grid.SetColumn(btnPause, 2);
            Grid.SetColumn(btnStop, 3);
            Grid.SetColumn(btnNext, 4);
            Grid.SetColumn(btnEmpty, 5);

            // Next and previous are shown again because MiniSize collapsed them.
            btnNext.Visibility = Visibility.Visible;
            btnPrevius.Visibility = Visibility.Visible;
            ucMediaControl.Width = 174;


        }

        /// <summary>
        /// Matches the pressed corner element to a window resize edge and starts a drag-resize of
        /// the main window.
        /// </summary>
        private void rect_Resize(object sender, MouseButtonEventArgs e)
        {
            if (sender == rect_TopLeftCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.TopLeft);
            }
            else if (sender == rect_TopRightCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.TopRight);
            }
            else if (sender == rect_BottomLeftCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.BottomLeft);
            }
            else if (sender == rect_BottomRightCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.BottomRight);
            }
            else if (sender == virt_TopRightCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.TopRight);
            }
            else if (sender == virt_BottomRightCorner)
            {
                Application.Current.MainWindow.DragResize(WindowResizeEdge.BottomRight);
            }

            // The resize follow-up runs after every call, even when the sender matched no corner.
            this.OnResizeMainWindow();
        }
        #endregion







    }



}
