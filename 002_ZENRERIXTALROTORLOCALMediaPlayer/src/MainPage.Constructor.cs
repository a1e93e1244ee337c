/*
 * Builds the player page and, under elevated permissions, wires the whole page together. It reads
 * a start mode, hooks up the display manager and local messaging, and picks the media folder; that
 * folder is stored in site settings under "myDocument" and defaults to a "talrotor" folder in the
 * user's documents. It then scans that folder and subscribes the toolbar, list, slider, keyboard,
 * window, player, update and network events to handlers in the rest of the class. The fields below
 * hold state that those handlers share. Some work runs after the constructor: marker processing is
 * queued on the dispatcher, and file opening waits for a one-shot two-second timer. The handlers
 * at the end reset the menu buttons and restyle the list when full screen changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Json;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Messaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;

using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.Controls;

using Microsoft.Web.Media.SmoothStreaming;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only in the constructor's elevated branch, so it stays null when the app runs
        /// without elevated permissions.
        /// </summary>
        private IsolatedStorageSettings siteSettings = null;
        /// <summary>
        /// Created in the elevated branch only; null otherwise.
        /// </summary>
        public ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.Config config = null;
        public bool bVolumeFirst = true;
        public bool bStage = true;
        private string duration = "";
        private string lastViewTime = "";
        public bool IsDeviceChecked = true;
        public bool LoginChecked = false;
        public string subFileLoginPath = string.Empty;
        public string subdirectory = string.Empty;
        public string subFilePath = string.Empty;
        private bool singleClick = false;
        private int pSelectedIndex = 0;
        private int nPausePlayTime = 0;
        private string drm_yn = "";
        private JsonArray drm_license_server_list = null;
        private string drm_license_server_str = "";
        private string last_broadURL = "";
        private string last_drmKey = "";
        private string last_fullName = "";
        private string last_pName = "";
        private int playstate = 0;
        public GatewayLegacy legacy = null;
        private int SetTag = 0;
        public ObservableCollection<MediaList> mediaPlayListCollection = new ObservableCollection<MediaList>();
        private ObservableCollection<ContentsList> mPurchaseCollection = new ObservableCollection<ContentsList>();
        private ObservableCollection<PackageListItem> PackageCollection = new ObservableCollection<PackageListItem>();
        private int currentPlayIndex = 0;
        private bool _timeRemaining = false;
        /// <summary>
        /// Its 50 ms interval (20 ticks per second) and Tick handler are set in the constructor;
        /// this file never starts it.
        /// </summary>
        private DispatcherTimer _playTimer = new DispatcherTimer();
        private bool bclick = true;
        private bool _seekable = true;
        /// <summary>
        /// Keyed by media position, so adding two markers at the same TimeSpan with Add would
        /// throw.
        /// </summary>
        private Dictionary<TimeSpan, Marker> _markers = new Dictionary<TimeSpan, Marker>();
        private Dictionary<TimeSpan, Marker> _cCs = new Dictionary<TimeSpan, Marker>();
        private List<MarkerData> _externalMarkerData = new List<MarkerData>();
        private bool isBtnVolume = false;
        private bool isBdVolume = false;
        /// <summary>
        /// Replaced by the volume slider's value during construction, so this 0.5 matters only
        /// until then.
        /// </summary>
        private double volume = 0.5;
        private MainPage.INI_StorageCache cache = null;
        public List<String> _ActionLog = null;
        private bool playVideoWhenSliderDragIsOver = false;
        private bool duringTickEvent = false;
        private string _MediaSourceUri = string.Empty;
        private string _filename = string.Empty;
        private bool isErrorOccurred = false;
        private bool bResult = false;
        private bool checklist = true;
        private string sOuterPocus = "";
        private int previousIndex = -1;
        private int IntPrevius = 0;
        private int pageNo = 1;
        private int purchaseNo = 1;
        private string sPackageCode = string.Empty;
        /// <summary>
        /// Public, so other code can change the page size; it starts at 20 items.
        /// </summary>
        public int mnPageSizePackageInContentList = 20;
        private bool IsActivate = false;
        private bool mbLastListBoxHide = false;
        // The list's width when it was last hidden; a collapsed list reads as zero wide.
        private double mdListBoxWidth = 0;
        // The timer of the newest explorer notice, which hides it two seconds later.
        private DispatcherTimer mExploreTimer = null;
        private ListBoxItem mPlayLocalFileListItem = null;
        private ListBoxItem mLocalFileRClickItem = null;
        private string msPlayLocalFileName = "";
        private string msPlayLocalFileListIndex = "";
        private FileStream mstream = null;
        private ListBox dragSource = null;
        private LocalMessageReceiver mLocalMessageReceiver = null;
        /// <summary>
        /// A list rather than a single sender, so several local message senders can be kept at
        /// once.
        /// </summary>
        private List<LocalMessageSender> marLocalMessageSender = new List<LocalMessageSender>();
        private ZoneListBox.ZoneStackPanel m_ZoneStackPanelLiveListBox = null;
        public DispatcherTimer TimerLiveBoxScroll = null;
        private bool mbContinueUCMore = false;
        public DispatcherTimer TimerChangeDisplayStatusLiveBoxScroll = null;
        public double mdOldVerticalOffset = 0;
        private ListBoxItem mPlayVodListItem = null;
        private string msPlayVodListIndex = null;

        /// <summary>
        /// InitializeComponent must run first, because every named element used below
        /// (SmoothPlayer, LstBox, sliders, buttons) is created there.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();


            #region Local Init

            // Everything below runs only when the app has elevated permissions. Without them the
            // page keeps only what InitializeComponent built: no handlers, timers, folder scan or
            // settings, and siteSettings and config stay null.
            if (Application.Current.HasElevatedPermissions)
            {
                // 최초로 App를 실행하였을 때 설정 정보를 disk에 단독으로 저장하도록 localsettings
                // 실행중에 UI에서 폴더팝업변경을 하면 값이 바뀜에 따라서 해당 폴더들이 바뀌는 형식으로
                siteSettings = System.IO.IsolatedStorage.IsolatedStorageSettings.SiteSettings;
                // An empty start option maps to mode 0, and any other value goes through
                // short.Parse. A non-numeric value throws FormatException out of the constructor.
                string startOption = GetAppStartOption();
                short mode = (short)(startOption == "" ? 0 : short.Parse(startOption));
                DeviceChange(mode);

                config = new ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.Config();

                // Dialogs shown through ModalControl are hosted in LayoutRoot; this is set before
                // any of the later setup calls below.
                ModalControl.ParentHost = this.LayoutRoot;

                // Hands the display manager the main window, the host content and a callback, so
                // display-status changes come back through OnChangeDisplayStatus.
                ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.DisplayManager.LoadDisplays(Application.Current.MainWindow, Application.Current.Host.Content, new ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.DisplayManager.DelegateOnChangeDisplayStatus(this.OnChangeDisplayStatus));

                // The receiver is installed before the startup message is sent, so this instance
                // is already listening when that message goes out.
                InstallLocalMessageReceiver();

                string param = GetAppStartSendLocalMessage();
                if (param != "")
                {
                    SendLocalMessage(param);
                }

                this.checklist = true;
                SmoothPlayer.Focus();
                btnPostionChange.Click += new RoutedEventHandler(btnPostionChange_Click);

                // XAML bindings resolve against the page itself, which raises PropertyChanged for
                // its bound properties.
                base.DataContext = this;
                this.bResult = false;

                // This local hides the field of the same name; the chosen path is kept in site
                // settings and shown in the UI, not stored in the field.
                string subdirectory = string.Empty;
                if (siteSettings.Contains("myDocument") == false)
                {
                    // With Documents at D:\Docs this yields D:\Docs\talrotor\ (trailing backslash
                    // included). The folder is created if missing, and then the path is saved.
                    subdirectory = string.Format("{0}\\{1}\\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "talrotor");
                    DirectoryInfo di = new DirectoryInfo(subdirectory);
                    if (di.Exists == false)
                    {
                        Directory.CreateDirectory(subdirectory);
                    }
                    siteSettings.Add("myDocument", subdirectory);
                }
                else
                {
                    subdirectory = siteSettings["myDocument"].ToString();
                    // A stored empty path is swapped for the default one. That folder is not
                    // created here; the existence check below creates it.
                    if (string.IsNullOrEmpty(subdirectory))
                    {
                        siteSettings.Remove("myDocument");
                        subdirectory = string.Format("{0}\\{1}\\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "talrotor");
                        siteSettings.Add("myDocument", subdirectory);
                        subdirectory = siteSettings["myDocument"].ToString();
                    }
                }


                // An existing folder is scanned as it is. A missing one (for example a deleted
                // custom folder) makes the code fall back to the default path, create it and scan
                // that instead.
                DirectoryInfo di1 = new DirectoryInfo(subdirectory);
                if (di1.Exists == true)
                {
                    // 파일 불러오기
                    GetFileDirectoryList(Directory.EnumerateFiles(subdirectory));
                }
                else
                {
                    // The key is removed first because adding an existing key to
                    // IsolatedStorageSettings throws.
                    siteSettings.Remove("myDocument");
                    subdirectory = string.Format("{0}\\{1}\\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "talrotor");
                    siteSettings.Add("myDocument", subdirectory);
                    di1 = new DirectoryInfo(subdirectory);
                    if (di1.Exists == false)
                    {
                        di1.Create();
                    }
                    GetFileDirectoryList(Directory.EnumerateFiles(subdirectory));
                }
                // The text block and its tooltip show the folder that was actually scanned.
                txtFileBlock.Text = subdirectory;
                tooltipFile.Content = subdirectory;

                // 리스트 오픈 저장하기
                Storyboard myStoryboard = (Storyboard)this.Resources["sbViewMediaLst"];
                myStoryboard.Begin();

                // 마우스 LeftButtonUp 이벤트가 갑자기 전체 화면에 wmp 처럼 뜨는 문제점 임시해결안
                this.AddHandler(System.Windows.Controls.Control.MouseLeftButtonUpEvent,
             new MouseButtonEventHandler(checkWindowsSize), true);
                this.Visibility = System.Windows.Visibility.Visible;
                spinner.Visibility = System.Windows.Visibility.Collapsed;
                #endregion

                #region Local Layout Handler

                // mouse down 이벤트 스테이지에서 처리
                this.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
                this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
                this.MouseRightButtonDown += new MouseButtonEventHandler(OnMouseRightButtonDown);
                this.MouseRightButtonUp += new MouseButtonEventHandler(OnMouseRightButtonUp);
                this.MouseEnter += new MouseEventHandler(OnMouseEnter);

                // MenuPopUp
                btnMenu.Click += new RoutedEventHandler(OnMenuClicked);
                btnToggleMenu.Click += new RoutedEventHandler(OnToggleMenuClicked);
                popupMenu.MouseLeave += new MouseEventHandler(OnPopUpMenuMouseLeave);
                popupMenu.Visibility = Visibility.Collapsed;

                // Media Window Start
                ucMediaToolBar.MouseEnter += OnMediaToolBar_MouseEnter;

                //Media Up down
                btnUpView.Click += new RoutedEventHandler(btnUpViewClick);

                //Media Topmost
                btnUnTopMost.Click += new RoutedEventHandler(btnUnTopMostUnchecked);

                //Media S
                btnPlay.Click += new RoutedEventHandler(btnPlayClick);
                btnPause.Click += new RoutedEventHandler(btnPauseClick);
                MouseMove += new MouseEventHandler(MainPage_MouseMove);

                // Media Current Time
                tbCurrentTime.MouseLeftButtonUp += new MouseButtonEventHandler(tbCurrentTime_MouseLeftButtonUp);

                //Media Slider & Timer
                sliderTimeline.LargeChange = 0.1;
                sliderTimeline.SmallChange = 0.05;
                sliderTimeline.Maximum = 1;
                sliderVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderVolume_ValueChanged);
                contextMenu.MouseLeave += new MouseEventHandler(OnContextMenuMouseLeave);
                sliderTimeline.SizeChanged += new SizeChangedEventHandler(sliderTimeline_SizeChanged);
                sliderTimeline.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderTimeline_ValueChanged);

                // Every resize of the host content re-runs the page's own layout code.
                Application.Current.Host.Content.Resized += (s, e) =>
                {
                    this.OnResizeMainWindow();
                };

                // Each tick calls _playTimer_Tick; the timer only runs once something else starts
                // it.
                _playTimer.Interval = TimeSpan.FromMilliseconds(50);
                _playTimer.Tick += new EventHandler(_playTimer_Tick);
                // The remembered volume starts from the slider's XAML value, separate from
                // SmoothPlayer.Volume, which is set to 0.5 further down.
                volume = sliderVolume.Value;

                btnList.Click += new RoutedEventHandler(btnList_Click);
                btnListClose.Click += new RoutedEventHandler(btnListClose_Click);

                btnPrevius.Click += new RoutedEventHandler(btnPrevius_Click);
                btnNext.Click += new RoutedEventHandler(btnNext_Click);

                btnStop.Click += new RoutedEventHandler(btnStop_Click);

                btnFolder.Click += new RoutedEventHandler(btnFolder_Click);

                SmoothPlayer.MediaOpened += new RoutedEventHandler(SmoothPlayer_MediaOpened);

                LstBox.MouseRightButtonDown += new MouseButtonEventHandler(LstBox_MouseRightButtonDown);
                LstBox.MouseRightButtonUp += new MouseButtonEventHandler(LstBox_MouseRightButtonUp);

                mediaPlayListCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(mediaPlayListCollection_CollectionChanged);

                // Queued on the dispatcher, so marker processing runs after the constructor
                // returns and the page is built.
                this.Dispatcher.BeginInvoke(new Action(ProcessParsedMarkerCollection));

                LayoutRoot.MouseLeave += new MouseEventHandler(LayoutRoot_MouseLeave);
                LayoutRoot.MouseEnter += new MouseEventHandler(LayoutRoot_MouseEnter);

                Application.Current.MainWindow.Closing += new EventHandler<System.ComponentModel.ClosingEventArgs>(OnMainWindowClosing);
                Application.Current.Host.Content.FullScreenChanged += new EventHandler(Current_FullScreenChanged);

                btnVolume.Click += new RoutedEventHandler(btnVolume_Click);
                btnVolume.MouseEnter += new MouseEventHandler(btnVolume_MouseEnter);
                btnVolume.MouseLeave += new MouseEventHandler(btnVolume_MouseLeave);
                // The mute button shares every volume handler with btnVolume, so both behave the
                // same on click and hover.
                btnMuted.Click += new RoutedEventHandler(btnVolume_Click);
                btnMuted.MouseEnter += new MouseEventHandler(btnVolume_MouseEnter);
                btnMuted.MouseLeave += new MouseEventHandler(btnVolume_MouseLeave);
                // The volume panel starts hidden; the hover handlers on the buttons and the panel
                // decide when it shows.
                bd_Volume.Visibility = Visibility.Collapsed;
                bd_Volume.MouseEnter += new MouseEventHandler(bd_Volume_MouseEnter);
                bd_Volume.MouseLeave += new MouseEventHandler(bd_Volume_MouseLeave);

                SmoothPlayer.Volume = 0.5;

                // The original-size and full buttons share one click handler.
                btnOrigin.Click += new RoutedEventHandler(btnOrigin_Click);
                btnFull.Click += new RoutedEventHandler(btnOrigin_Click);

                SmoothPlayer.BindingValidationError += new EventHandler<ValidationErrorEventArgs>(OnSmoothPlayerBindingValidationError);
                SmoothPlayer.ClipError += new EventHandler<ClipEventArgs>(OnSmoothPlayerClipError);
                SmoothPlayer.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(OnSmoothPlayerMediaFailed);
                // Marking every right press on LayoutRoot as handled keeps Silverlight's built-in
                // right-click menu from appearing over the page.
                LayoutRoot.MouseRightButtonDown += (s, e) => { e.Handled = true; };
                // Arrow and page keys are marked handled on both key up and key down. They then
                // stop at the list and do not bubble to parent handlers such as LayoutRoot's.
                LstBox.KeyUp += (s, e) =>
                {
                    if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown || e.Key == Key.PageUp)
                    {
                        e.Handled = true;
                    }
                };
                LstBox.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown || e.Key == Key.PageUp)
                    {
                        e.Handled = true;
                    }
                };
                // The same handler serves LayoutRoot on key down and the media list on key up.
                LayoutRoot.KeyDown += new KeyEventHandler(MainPageKeyUp);

                MediaLst.KeyUp += new KeyEventHandler(MainPageKeyUp);

                // Enter toggles the ratio view. In full screen it stops both hide storyboards,
                // reopens the list and resizes the layout; otherwise it calls OnUnFullRaitoScreen.
                MainWindow.KeyDown += (s, e) =>
                {
                    switch (e.Key)
                    {
                        case Key.Enter:
                            if (Application.Current.Host.Content.IsFullScreen == true)
                            {
                                this.OnFullRaitoScreen();
                                /// 화면을 생성하여야 하니까... 이 것도 임시 해결안...
                                myStoryboard = (Storyboard)this.Resources["sbHidden"];
                                Storyboard myStoryboard1 = (Storyboard)this.Resources["sbHiddenGlobalToolbar"];

                                MediaLst.Visibility = System.Windows.Visibility.Collapsed;
                                myStoryboard.Stop();
                                myStoryboard1.Stop();

                                this.OnListOpenClose();
                                MediaLst.Visibility = System.Windows.Visibility.Visible;
                                this.OnListVisibled();

                                // The window must stay at least 450 high, and 880 wide with the
                                // list visible or 480 without it. Content 700 wide with the list
                                // shown therefore sets the window width to 880.
                                int minwidth = 480;
                                if (MediaLst.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    minwidth = 880;
                                }
                                if (System.Windows.Application.Current.Host.Content.ActualHeight < 450)
                                {
                                    System.Windows.Application.Current.MainWindow.Height = 450;
                                }
                                if (System.Windows.Application.Current.Host.Content.ActualWidth < minwidth)
                                {
                                    System.Windows.Application.Current.MainWindow.Width = minwidth;
                                }
                                MediaLst.Opacity = 1;
                                // The player then spans one grid column, leaving room for the list
                                // beside it.
                                Grid.SetColumnSpan(SmoothPlayer, 1);
                                this.OnResizeMainWindow();
                            }
                            else
                            {
                                this.OnUnFullRaitoScreen();
                            }
                            break;
                    }
                };
                
                // The toolbar, player and trick-mode bar all route wheel input to the same
                // handler.
                ucMediaToolBar.MouseWheel += new MouseWheelEventHandler(LayoutRoot_MouseWheel);
                SmoothPlayer.MouseWheel += new MouseWheelEventHandler(LayoutRoot_MouseWheel);
                ucMovieTrickModeBar.MouseWheel += new MouseWheelEventHandler(LayoutRoot_MouseWheel);

                // After 200 ms it stops itself and clears singleClick, so anything that sets the
                // flag and starts this timer has a 200 ms window before the flag resets.
                TimerList = new DispatcherTimer();
                TimerList.Interval = TimeSpan.FromMilliseconds(200);
                TimerList.Tick += (s, e2) =>
                {
                    TimerList.Stop();
                    this.singleClick = false;
                };

                LstBox.SelectionChanged += new SelectionChangedEventHandler(LstBox_SelectionSelected);

                #endregion

                Application.Current.Exit += new EventHandler(CurrentExit);
                SmoothPlayer.CurrentStateChanged += new RoutedEventHandler(SmoothPlayer_CurrentStateChanged);
                SmoothPlayer.Loaded += new RoutedEventHandler(SmoothPlayer_Load);
                SmoothPlayer.SmoothStreamingErrorOccurred += new EventHandler<SmoothStreamingErrorEventArgs>(SmoothPlayer_SmoothStreamingErrorOccurred);
                // License completion events go to SmoothPlayer_AcquireLicenseCompleted.
                SmoothPlayer.LicenseAcquirer.AcquireLicenseCompleted += new EventHandler<AcquireLicenseCompletedEventArgs>(SmoothPlayer_AcquireLicenseCompleted);

                // handledEventsToo is true because the slider can mark left presses handled
                // itself; without it this handler would miss those presses.
                sliderVolume.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(sliderVolume_MouseLeftButtonDown), true);        

                // The action log exists only from this point on, and stays null when the elevated
                // branch is skipped.
                _ActionLog = new List<String>();

                OnPageRead();

                btnRefresh.Click += new RoutedEventHandler(btnRefresh_Click);

                // Play and then pause are invoked in this order during startup.
                OnPlayClicked();
                OnPauseClicked();


                // The completion handler is attached before the check starts, so the result cannot
                // arrive unobserved.
                Application.Current.CheckAndDownloadUpdateCompleted += new CheckAndDownloadUpdateCompletedEventHandler(Current_CheckAndDownloadUpdateCompleted);
                Application.Current.CheckAndDownloadUpdateAsync();

                ManualSetup();
                // Future address changes go to NetworkChanged, and the immediate call records the
                // current state without waiting for a change.
                NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChanged);
                CheckNetworkState();

                AccessLogin();

                // A one-shot timer: it fires once, two seconds after construction, calls
                // GetFileOpen and stops, so the call is not repeated.
                gfileOpen = new DispatcherTimer();
                gfileOpen.Interval = new TimeSpan(0, 0, 2);
                gfileOpen.Tick += (s, e) =>
                {
                    GetFileOpen();
                    gfileOpen.Stop();
                };
                gfileOpen.Start();

                OnListVisibled();
                PreventMonitorPowerdown();
            }
        }

        #region 추가

        /// <summary>
        /// Closes the popup menu and its child when the pointer reaches the toolbar. It also puts
        /// back the menu button in place of the toggle button.
        /// </summary>
        private void OnMediaToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            popupMenu.CloseChild();
            popupMenu.Hide();
            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Returns to the closed-menu state: the menu button is shown, and both the context menu
        /// and popup menu are hidden.
        /// </summary>
        private void OnToggleMenuClicked(object sender, RoutedEventArgs e)
        {
            btnMenu.Visibility = Visibility.Visible;
            btnToggleMenu.Visibility = Visibility.Collapsed;

            contextMenu.Hide();
            popupMenu.Hide();
        }

        /// <summary>
        /// Reads full-screen state from DisplayManager rather than the event arguments. In full
        /// screen the list drops to 0.8 opacity and the cancel button replaces the full-screen
        /// button.
        /// </summary>
        void Current_FullScreenChanged(object sender, EventArgs e)
        {
            if (Framework.Core.Utility.DisplayManager.IsFullScreen == true)
            {
                MediaLst.Opacity = 0.8;
                btnFullScreen.Visibility = Visibility.Collapsed;
                btnFullCancelScreen.Visibility = Visibility.Visible;
            }
            else
            {
                MediaLst.Opacity = 1;
                btnFullScreen.Visibility = Visibility.Visible;
                btnFullCancelScreen.Visibility = Visibility.Collapsed;
            }
        }

    }
}
