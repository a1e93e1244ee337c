/*
 * Part of the main page class of an out-of-browser media player. It declares native calls into
 * wininet and kernel32 and reads start-up values from an INI-style file under My Documents. Two of
 * those keys are cleared after reading, so each value is handed over only once. It also holds
 * playback, marker and menu state, declares the player's events, and reacts to a finished
 * application update check by showing a modal window that closes the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Browser;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Linq.Expressions;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.Controls;
using MediaState = System.Windows.Media.MediaElementState;
using MarkerEventHandler = ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.Marker.MarkerEventHandler;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        #region IE에 강제로 로그인정보를 넣어줌
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr IpBuffer, int IpdwBufferLength);
        /// <summary>
        /// WinINet option passed to InternetSetOption to end the current browser session, which
        /// discards session cookies.
        /// </summary>
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        #endregion

        #region STOP 방지 추가
        /// <summary>
        /// These timers start null, so any code using them must create them first.
        /// </summary>
        public DispatcherTimer volumeTimer = null;
        public DispatcherTimer listTimer = null;
        public DispatcherTimer gfileOpen = null;
        #endregion







        /// <summary>
        /// ES_CONTINUOUS makes the system and display requirements stay in force until the next
        /// SetThreadExecutionState call with ES_CONTINUOUS.
        /// </summary>
        private void PreventMonitorPowerdown()
        {
            SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_DISPLAY_REQUIRED);
        }

        /// <summary>
        /// Passing ES_CONTINUOUS alone clears the requirements set by PreventMonitorPowerdown, so
        /// the two calls must be paired.
        /// </summary>
        private void AllowMonitorPowerdown()
        {
            SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE flags);

        /// <summary>
        /// The native call writes into the string passed as lpReturnString and returns the number
        /// of characters copied, not counting the terminating null.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(
  string lpAppName, string lpKeyName, string lpDefault,
  string lpReturnString, int nSize, string lpFilename);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringW", CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int WritePrivateProfileString(
  string lpAppName, string lpKeyName, string lpString, string lpFilename);

        /// <summary>
        /// Reads FILE/OPEN and then overwrites it with an empty value, so the value is used once.
        /// If OPEN=C:\a.mp4, the first call returns the path and later calls return an empty
        /// string.
        /// </summary>
        string GetShellOpenFile()
        {
            string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\LORVENOR\\OOB\\OOB.dat";

            // 4096 spaces act as the output buffer, and the API truncates longer values to fit.
            // Substring(0, result) drops the unused padding; a missing key gives result 0 and an
            // empty string.
            string retFileName = new string(' ', 4096);
            int result = MainPage.GetPrivateProfileString("FILE", "OPEN", "", retFileName, 4096, fileName);
            string ret = retFileName.Substring(0, result);
            MainPage.WritePrivateProfileString("FILE", "OPEN", "", fileName);

            return ret;
        }

        /// <summary>
        /// Unlike the other two readers, this one writes the value back unchanged, so the option
        /// survives repeated reads. A missing key is written back as an empty entry.
        /// </summary>
        string GetAppStartOption()
        {
            string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\LORVENOR\\OOB\\OOB.dat";

            string retValue = new string(' ', 4096);
            int result = MainPage.GetPrivateProfileString("START", "OPTION", "", retValue, 4096, fileName);
            string start_option = retValue.Substring(0, result);

            MainPage.WritePrivateProfileString("START", "OPTION", start_option, fileName);

            return start_option;
        }

        /// <summary>
        /// Consumed once in the same way as GetShellOpenFile: the key is blanked after it is read.
        /// </summary>
        string GetAppStartSendLocalMessage()
        {
            string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\LORVENOR\\OOB\\OOB.dat";

            string ipcSendMsg = new string(' ', 4096);
            int msgLength = MainPage.GetPrivateProfileString("START", "OOB_IPC_MSG", "", ipcSendMsg, 4096, fileName);
            string resMsg = ipcSendMsg.Substring(0, msgLength);

            MainPage.WritePrivateProfileString("START", "OOB_IPC_MSG", "", fileName);

            return resMsg;
        }



        #region Member Fields

        private const string msLocalMessageName = "TVINGOOBMSG";
        private const int mnMaxLocalMessage = 100;

        private Window window;

        public DispatcherTimer TimerList;

        private TimeSpan _duration;

        /// <summary>
        /// MediaState is an alias for MediaElementState, set up in the using directives.
        /// </summary>
        private MediaState _MediaState { get; set; }


        #endregion

        #region Marker 처리 변수
        private ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI.Marker _activeMarker;
        private Point _startPosition;
        private bool _isMouseLeftDown = false;

        #endregion

        #region Member Properties

        public bool pCurrentOnline { get; set; }


        /// <summary>
        /// Registering HeaderTitle as a dependency property lets XAML bind it. Its default title
        /// applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty HeaderTitleProperty = DependencyProperty.Register(
            "HeaderTitle", typeof(string), typeof(MainPage), new PropertyMetadata("Microsoft Silverlight Media Framework"));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. Bindings bypass it, so logic added
        /// here would not run for them.
        /// </summary>
        public string HeaderTitle
        {
            get { return (string)GetValue(HeaderTitleProperty); }
            set { SetValue(HeaderTitleProperty, value); }
        }

        #endregion

        #region Member Events
        public event EventHandler PlayClicked;
        public event SoundEventHandler SoundChanged;
        public event EventHandler PauseClicked;
        public event EventHandler StopClicked;
        public event EventHandler BufferingStart;
        public event EventHandler BufferingEnd;
        public event EventHandler MediaCompleted;
        public event MarkerEventHandler MarkerReached;
        #endregion


        #region vod 메뉴 관련 변수
        public string pMediaCode { get; set; }      //미디어코드
        public string pVodType { get; set; }
        public string pPrerollYn { get; set; }
        public string pAuthType { get; set; }
        public string pRelateMediaCode { get; set; }
        #endregion

        #region All_Contents

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Methods
        /// <summary>
        /// Shows the update window only when an update is available. Otherwise the completed check
        /// has no effect.
        /// </summary>
        private void Current_CheckAndDownloadUpdateCompleted(object sender, CheckAndDownloadUpdateCompletedEventArgs e)
        {
            if (e.UpdateAvailable)
            {
                ModalDialogController.Launch(new UpdateWindow(), OnUpdate_Closed, DialogStyle.Modal);
            }
        }

        /// <summary>
        /// Closing the main window ends the application whatever the dialog returned.
        /// </summary>
        private void OnUpdate_Closed(object sender, ModalDialogEventArgs e)
        {
            App.Current.MainWindow.Close();
        }

        #endregion
    }
}
