/*
 * Drives the player's playback controls and the short on-screen notice that reports seeking,
 * volume, mute and file status. The volume, seek and file paths all call SetExploreLoad, which
 * clears the notice through InitExplore, fills in only the fields for the given mode and starts a
 * two-second timer to hide it again. SetExploreLoad also resets the shared playstate field to 0,
 * so a seek notice requested through SetCurrentTime is shown once per playstate value. MediaPlay
 * chooses a file from mediaPlayListCollection and sends it down the DRM or non-DRM opening path
 * based on its extension.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Microsoft.Web.Media.SmoothStreaming;
using System.Json;
using System.Windows.Interactivity;
using System.Runtime.InteropServices.Automation;
using System.Windows.Threading;


using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Effects;

using System.Windows.Browser;

using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.IO;
using System;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {

        private void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The volume control is shown on every slider change, before the new level is worked
            // out.
            ShowVolumeControl(true);

            // The slider value is scaled to a percentage, so 0.37 becomes 37. Anything under 10
            // counts as 0, which also makes the notice report mute.
            double dCaluator = (this.sliderVolume.Value * 100);

            if (dCaluator < 10) dCaluator = 0;

            // nCaluator is only checked against zero. For 37 the steps are Ceiling 37, then 3.7,
            // which rounds to 4, then 40. Any value of 10 or more gives at least 10, so the player
            // is muted exactly when dCaluator was cut to 0.
            int nCaluator = (Convert.ToInt32(Math.Ceiling(dCaluator) * 0.1)) * 10;

            if (nCaluator == 0)
            {
                this.btnMuted.Visibility = Visibility.Visible;
                this.btnVolume.Visibility = Visibility.Collapsed;
                this.SmoothPlayer.IsMuted = true;
            }
            else
            {
                this.btnMuted.Visibility = Visibility.Collapsed;
                this.btnVolume.Visibility = Visibility.Visible;
                this.SmoothPlayer.IsMuted = false;
            }

            // The rounded percentage goes to the notice in mode 4. A text of "0" selects the mute
            // message there.
            SetExploreLoad(4, "", Math.Round(dCaluator, 0).ToString());
            txtVolumeNumber.Text = Math.Round(dCaluator, 0).ToString();

        }

        /// <summary>
        /// p selects which notice fields are filled: 1 and 2 seek with a direction label, 3 seek
        /// without one, 4 volume, 5 now-playing text, 6 file name. Any other value shows only the
        /// empty layer until the timer hides it.
        /// </summary>
        private void SetExploreLoad(int p, string typeString, string writeString)
        {

            ucExploreLayer.Visibility = System.Windows.Visibility.Visible;
            // Clearing first means the fields from an earlier mode do not stay visible next to the
            // new ones.
            InitExplore();

            // The layer moves 15 pixels above its usual spot only when sOuterPocus is not "On" and
            // the toolbar is fully transparent. Every other case uses the top margin of 10.
            if (sOuterPocus != "On")
            {
                if (ucMediaToolBar.Opacity == 0)
                {
                    ucExploreLayer.Margin = new Thickness(10, -15, 0, 0);
                }
                else
                {
                    ucExploreLayer.Margin = new Thickness(10, 10, 0, 0);
                }
            }
            else
            {
                ucExploreLayer.Margin = new Thickness(10, 10, 0, 0);
            }

           
            switch (p)
            {
                case 1:
                    ucExplore.Visibility = System.Windows.Visibility.Visible;
                    ucExplore1.Visibility = System.Windows.Visibility.Visible;
                    ucExplore2.Visibility = System.Windows.Visibility.Visible;
                    ucExplore3.Visibility = System.Windows.Visibility.Visible;
                    // Cases 1 and 2 set the same fields. The direction comes only from typeString,
                    // and ucExplore2 is made visible with the empty text InitExplore gave it.
                    ucExplore.Text = "탐색 :";
                    ucExplore1.Text = typeString;
                    ucExplore3.Text = writeString;
                    break;
                case 2:
                    ucExplore.Visibility = System.Windows.Visibility.Visible;
                    ucExplore1.Visibility = System.Windows.Visibility.Visible;
                    ucExplore2.Visibility = System.Windows.Visibility.Visible;
                    ucExplore3.Visibility = System.Windows.Visibility.Visible;
                    ucExplore.Text = "탐색 :";
                    ucExplore1.Text = typeString;
                    ucExplore3.Text = writeString;
                    break;
                case 3:
                    ucExplore.Visibility = System.Windows.Visibility.Visible;
                    ucExplore3.Visibility = System.Windows.Visibility.Visible;
                    ucExplore.Text = "탐색 :";
                    ucExplore3.Text = writeString;
                    break;
                case 4:
                    // writeString is the rounded volume text built in sliderVolume_ValueChanged.
                    // "0" means muted.
                    if (writeString != "0")
                    {
                        ucExplore.Visibility = System.Windows.Visibility.Visible;
                        ucExplore3.Visibility = System.Windows.Visibility.Visible;

                        // The first nonzero volume notice is shown with empty text and clears
                        // bVolumeFirst. Later ones show the label and a value such as "40%".
                        if (bVolumeFirst)
                        {
                            ucExplore.Text = "";
                            ucExplore3.Text = "";
                            bVolumeFirst = false;
                        }
                        else
                        {
                            ucExplore.Text = "볼륨 :";
                            ucExplore3.Text = string.Format("{0}%", writeString);
                        }
                    }
                    else
                    {
                        ucExplore.Visibility = System.Windows.Visibility.Collapsed;
                        ucExplore.Text = "";

                        // When muted, only the mute text is shown and the label stays collapsed.
                        ucExplore3.Visibility = System.Windows.Visibility.Visible;
                        ucExplore3.Text = "음소거";
                    }
                    break;
                case 5:
                    ucExplorePlaying.Visibility = System.Windows.Visibility.Visible;
                    ucExplorePlaying.Text = writeString;

                    ucExploreFile.Visibility = System.Windows.Visibility.Collapsed;
                    ucExploreFile.Text = "";

                    break;
                case 6:
                    ucExplorePlaying.Visibility = System.Windows.Visibility.Collapsed;
                    ucExplorePlaying.Text = "";

                    // ActualWidth is read when the notice is built, so later resizing does not
                    // change the width set here.
                    double width = this.ActualWidth;
                    // The file name gets the page width minus 530 pixels, and no less than zero.
                    ucExploreFile.Width = Math.Max(0, width - 530);

                    ucExploreFile.Visibility = System.Windows.Visibility.Visible;
                    ucExploreFile.Text = writeString;
                    break;
            }

            // 2초후 메뉴를 화면에서 사라지게 한다.  
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += new EventHandler((s1, e1) =>
            {
                // The Tick handler hides every notice field as well as the layer, then stops its
                // own timer so it fires only once.
                ucExploreLayer.Visibility = System.Windows.Visibility.Collapsed;

                ucExplore.Visibility = System.Windows.Visibility.Collapsed;
                ucExplore1.Visibility = System.Windows.Visibility.Collapsed;
                ucExplore2.Visibility = System.Windows.Visibility.Collapsed;
                ucExplore3.Visibility = System.Windows.Visibility.Collapsed;
                ucExplorePlaying.Visibility = System.Windows.Visibility.Collapsed;
                ucExploreFile.Visibility = System.Windows.Visibility.Collapsed;

                DispatcherTimer ss = (DispatcherTimer)s1;
                ss.Stop();
            });
            // Only the newest notice's timer runs, so an earlier one cannot hide it early.
            if (mExploreTimer != null)
            {
                mExploreTimer.Stop();
            }
            mExploreTimer = timer;
            timer.Start();

            // Resetting playstate stops SetCurrentTime from raising the same seek notice again on
            // its next call.
            playstate = 0;
        }


        private void InitExplore()
        {

            ucExplore.Text = "";
            ucExplore1.Text = "";
            ucExplore2.Text = "";
            ucExplore3.Text = "";
            ucExplorePlaying.Text = "";
            ucExploreFile.Text = "";

            ucExplore.Visibility = System.Windows.Visibility.Collapsed;
            ucExplore1.Visibility = System.Windows.Visibility.Collapsed;
            ucExplore2.Visibility = System.Windows.Visibility.Collapsed;
            ucExplore3.Visibility = System.Windows.Visibility.Collapsed;
            ucExplorePlaying.Visibility = System.Windows.Visibility.Collapsed;
            ucExploreFile.Visibility = System.Windows.Visibility.Collapsed;

        }

        private void tbCurrentTime_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The time is redrawn in the current mode before the flag flips. The switch between
            // elapsed and remaining time appears at the next SetCurrentTime call.
            SetCurrentTime();
            if (_timeRemaining)
                _timeRemaining = false;
            else
                _timeRemaining = true;
        }

        /// <summary>
        /// Elapsed mode uses the Hours, Minutes and Seconds parts of the position. Remaining mode
        /// shows _duration minus the position in the same hh:mm:ss form.
        /// </summary>
        private void SetCurrentTime()
        {
            if (!_timeRemaining)
            {
                tbCurrentTime.Text = string.Format("{0:00}:{1:00}:{2:00}", SmoothPlayer.Position.Hours, SmoothPlayer.Position.Minutes, SmoothPlayer.Position.Seconds);
                // The percentage is rounded up. For example, 30 seconds into a 120-second item
                // gives 25%, and 31 seconds gives 26%.
                string timeFormat = string.Format("{0:00}:{1:00}:{2:00} ({3:00}%)", SmoothPlayer.Position.Hours, SmoothPlayer.Position.Minutes, SmoothPlayer.Position.Seconds, Math.Ceiling(SmoothPlayer.Position.TotalSeconds / _duration.TotalSeconds * 100.0));

                // playstate 1 is reported as a step back, 2 as a step forward and 3 as a plain
                // position. Because SetExploreLoad sets playstate to 0, at most one of these
                // branches runs per call.
                if (playstate == 1) {
                    SetExploreLoad(1, "5초 뒤로 ", timeFormat);
                }
                if (playstate == 2) {
                    SetExploreLoad(2, "5초 앞으로 ", timeFormat);
                }
                if (playstate == 3) {
                    SetExploreLoad(3, "", timeFormat);
                }
            }

            else
            {
                var remaining = _duration.Subtract(SmoothPlayer.Position);
                tbCurrentTime.Text = string.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes,remaining.Seconds);
            }
        }


        private void btnSpeaker_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// A checked speaker button means sound is on, so unchecking mutes and checking unmutes.
        /// </summary>
        private void btnSpeaker_Unchecked(object sender, RoutedEventArgs e)
        {
            OnMuted();
        }

        private void btnSpeaker_Checked(object sender, RoutedEventArgs e)
        {
            OnUnMuted();
        }

        private void btnPlayClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OnPlay();
                // Focus moves to the player after playback starts. Any exception from OnPlay is
                // shown to the user as a message box.
                this.SmoothPlayer.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
        }


        private void btnPauseClick(object sender, RoutedEventArgs e)
        {
            if (SmoothPlayer.CanPause)//일시정지 기능 지원할 경우는 일시정지, 그렇지 않으면 정지 
            {
                // When pausing is supported, a click has no effect unless the player is in the
                // Playing state.
                if (SmoothPlayer.CurrentState == SmoothStreamingMediaElementState.Playing)
                {
                    OnPause();
                }
            }
            else
            {   // 재생 중이거나, 일시정지 상태 일때  정지 
                OnStop();
            }
            // This focuses the page itself, not the player as btnPlayClick does.
            Focus();
        }

        public void MediaPlay(int index, object SelectItem = null)
        {
            // An empty playlist returns before any UI or player state is touched.
            if (mediaPlayListCollection.Count.Equals(0))
                return;

            lblInfo.Visibility = System.Windows.Visibility.Collapsed;
            btnBasicContentsIcon.Visibility = System.Windows.Visibility.Collapsed;

            this.tbTotalTime.Text = "00:00:00";

            // An index of -1 is treated as the first item.
            if (index == -1)
            {
                index = 0;
            }
            
            string OpenFilePath = mediaPlayListCollection[index].FilePath.ToString();
            // Both sources are cleared before the file check, so a missing file still leaves the
            // player with no source.
            this.SmoothPlayer.SmoothStreamingSource = null;

            this.SmoothPlayer.Source = null;
            FileInfo fi = new FileInfo(OpenFilePath);

            // A missing file only shows an error. Unlike an unsupported extension, it does not
            // call OnStop.
            if (fi.Exists == false)
            {
                MBox.Show("파일의 존재 여부를 다시 확인하시기 바랍니다.", "파일 오류로 재생할 수 없습니다.", MBox.Buttons.OK, MBox.Icons.Error, null);
            }
            else
            {
                string strFileName = mediaPlayListCollection[index].FileName;
                // Replace removes the extension text wherever it occurs in the name, so "clip.mp4"
                // becomes "clip" for the log.
                string strPureFileName = strFileName.Replace(fi.Extension, "");
                string strTitleName = mediaPlayListCollection[index].TitleName;

                this.msPlayLocalFileName = strFileName;

                ShowLog(strPureFileName);

                // Extensions are compared in lower case, so ".MP4" and ".mp4" take the same
                // non-DRM path.
                if (fi.Extension.ToLower().Equals(".avi") || fi.Extension.ToLower().Equals(".mp4") || fi.Extension.ToLower().Equals(".avi") || fi.Extension.ToLower().Equals(".wmv") )
                {
                    OnNonDrmSigleFile(OpenFilePath);

                    if (SelectItem != null)
                    {
                        // SelectItem may be any element inside a list row. The nearest ListBoxItem
                        // above it is the one highlighted.
                        SetHighlightLocalFileListBoxItem((Utils.FindVisualAncestorByType(SelectItem as FrameworkElement, typeof(System.Windows.Controls.ListBoxItem)) as System.Windows.Controls.ListBoxItem));
                    }
                }
                else if (fi.Extension.ToLower().Equals(".ismv"))
                {
                    // For .ismv files the selected item is passed on, along with the path and
                    // name, and any highlighting happens inside OnDrmSingleFile.
                    OnDrmSingleFile(mediaPlayListCollection[index].FilePath, mediaPlayListCollection[index].FileName, SelectItem, false);
                }
                else
                {
                    // Every other extension shows an error and stops playback.
                    MBox.Show("해당 파일 확장자는 지원하지 않습니다.", "해당 파일 확장자는 지원하지 않습니다.", MBox.Buttons.OK, MBox.Icons.Error, null);
                    OnStop();
                }

            }
        }
    }
}
