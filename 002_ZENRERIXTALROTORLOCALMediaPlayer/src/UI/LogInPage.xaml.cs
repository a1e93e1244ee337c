/*
 * A login dialog that signs a user in with an ID and password, or through Facebook or Twitter in
 * an embedded browser. Every path ends in a form POST to config.LOGIN_ADDR whose response
 * OnAsyncLoginCallback handles. The social flows open a ChildWindow with a WebBrowser, reset
 * WinINet cookie state, and read errCode, token, externalUrl and errorMessage from the query of
 * the page that contains errMessage. On status 200 the callback stores a cookie string, tokens
 * and, for ID logins, encrypted credentials in IsolatedStorageSettings.SiteSettings, then closes
 * the dialog. LogInPage_Loaded must run first, because it creates config and wires the inputs.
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
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using System.Security.Cryptography;
using System.IO;

using System.IO.IsolatedStorage;
using System.Windows.Browser;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices.Automation;
using System.Json;
using System.Windows.Interactivity;


namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    public partial class LogInPage : UserControl
    {
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        /// <summary>
        /// This overload passes a null buffer of length zero, which is how the end-browser-session
        /// option is sent before each social login.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);

        // The option value is passed by reference, as the DWORD buffer the option expects.
        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref int lpBuffer, int lpdwBufferLength);

        /// <summary>
        /// Each social flow calls this twice for its provider's host, first with 5 and then with 1,
        /// before it navigates.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetPerSiteCookieDecision(string pchHostName, UInt32 dwdicision);

        public string AccessToken { get; set; }
        /// <summary>
        /// Created in LogInPage_Loaded and null before it. It supplies the login and provider
        /// addresses, the cookie codes and the key used to encrypt stored credentials.
        /// </summary>
        public Config config = null;
        /// <summary>
        /// Only x_copy_2_Click sets this to true, so it tells a close-button dismissal apart from
        /// the other Close calls, which leave it false. Loaded resets it.
        /// </summary>
        public bool closeButton = false;
        /// <summary>
        /// A new instance is made for every login attempt. It builds the common parameters and
        /// joins them into the query-string form that is posted.
        /// </summary>
        public GatewayLegacy legacy = null;
        /// <summary>
        /// Holds the common parameters plus the login fields of the current attempt.
        /// OnAsyncLoginCallback sets it to null after every response.
        /// </summary>
        public Dictionary<string, string> Parameters = null;
        /// <summary>
        /// False for the CjOne tab and true for the Talrotor tab. OnLogin and the callback map it
        /// to loginType "20" when true and "10" when false.
        /// </summary>
        public bool bUserType = false;
        public string UUId = string.Empty;
        /// <summary>
        /// Copied from check_bok when a login is submitted. After success it decides whether token,
        /// UserId, UserPassword and UserType stay in site settings.
        /// </summary>
        public bool IsChecked = false;
        /// <summary>
        /// Becomes "Y" once a Facebook redirect reaches a token step. Any non-empty value makes the
        /// token-only SetIsolatedStorageContainer store the token under "FaceBookOAuth". Only
        /// Loaded clears it.
        /// </summary>
        public string FaceBookOAuth = string.Empty;
        public string TwitterOAuth = string.Empty;
        private DispatcherTimer _Timer = new DispatcherTimer();
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        /// <summary>
        /// Set only by the social flows. When it is non-empty, OnAsyncLoginCallback takes the
        /// social branch instead of storing ID credentials.
        /// </summary>
        public string _talrotorToken = string.Empty;

        /// <summary>
        /// Input handlers are attached in Loaded rather than here, because they use config, which
        /// exists only after Loaded.
        /// </summary>
        public LogInPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(LogInPage_Loaded);
        }

        /// <summary>
        /// Resets the social flags and closeButton and creates config. It points the find-ID link
        /// at the CjOne form but leaves bUserType and the tab images as they are.
        /// </summary>
        private void LogInPage_Loaded(object sender, RoutedEventArgs e1)
        {
            closeButton = false;
            config = new Config();

            TwitterLoginButton.Click += TwitterLoginButton_Click;
            FaceBookLoginButton.Click += FaceBookLoginButton_Click;


            // Same address that OnCjOneCollapsed sets, so the link matches the CjOne tab shown by
            // default.
            btnID.NavigateUri = new Uri(@"https://www.membership.example/portal/findIdForm.do");

            FaceBookOAuth = string.Empty;
            TwitterOAuth = string.Empty;


            // lblID works as a placeholder over the ID box. It hides on focus and comes back on
            // blur only when the box is empty.
            this.txtUserId.GotFocus += (o, e)=>
                {
                    lblID.Visibility = Visibility.Collapsed;
                };

            this.txtUserId.LostFocus += (o, e) =>
                {
                    if(string.IsNullOrEmpty(txtUserId.Text.ToString()))
                        lblID.Visibility = Visibility.Visible;
                };

            this.txtPassword.GotFocus += (o, e) =>
            {
                lblPwd.Visibility = Visibility.Collapsed;
            };

            // Same placeholder rule for the password box, checked against Password because a
            // PasswordBox has no Text.
            this.txtPassword.LostFocus += (o, e) =>
            {
                if (string.IsNullOrEmpty(txtPassword.Password.ToString()))
                    lblPwd.Visibility = Visibility.Visible;
            };

            #region 웹으로 키보드 엔터키 입력시 로그인 로직 
            // Enter in either box submits both current values through OnLogin, just as the login
            // button does.
            this.txtUserId.KeyDown += new KeyEventHandler((o, e) =>
                    {
                        if (e.Key == Key.Enter)
                        {
                            string UserId = txtUserId.Text.ToString();
                            string UserPwd = txtPassword.Password.ToString();
                            OnLogin(UserId, UserPwd);
                        }
                    });

            this.txtPassword.KeyDown += new KeyEventHandler((o, e) =>
                    {
                        if (e.Key == Key.Enter)
                        {
                            string UserId = txtUserId.Text.ToString();
                            string UserPwd = txtPassword.Password.ToString();
                            OnLogin(UserId, UserPwd);
                        }
                    });
            #endregion

            // Marking the right-click as handled keeps Silverlight's own context menu from opening
            // over the dialog.
            this.MouseRightButtonDown += (s, e) =>
                {
                    e.Handled = true;
                };
        }

        /// <summary>
        /// 네트워크 상태 체크
        /// </summary>        
        private void NetworkChanged(object sender, EventArgs e)
        {
            CheckNetworkState();
        }

        private void CheckNetworkState()
        {
            // Stores the current availability in pCurrentOnline. The login handlers query
            // NetworkInterface directly instead of reading this property.
            pCurrentOnline = NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 첫 번째 탭 눌렀을 때
        ///  1. 탭 이미지 활성화
        ///  2. 아이디 찾기 링크 변경
        /// </summary>
        private void OnCjOneCollapsed()
        {

            // Shows the CjOne tab as active and the Talrotor tab as inactive. The other tab method
            // swaps the same two images back.
            tbCjOneID.Source = new BitmapImage(new Uri("/ZENRERIX.TALROTOR.LOCAL.MediaPlayer;component/Source/pop_login_tab_cj_on.png", UriKind.Relative));
            tbTalrotorID.Source = new BitmapImage(new Uri("/ZENRERIX.TALROTOR.LOCAL.MediaPlayer;component/Source/pop_login_tab_talrotor_off.png", UriKind.Relative));
           
            btnID.NavigateUri = new Uri(@"https://www.membership.example/portal/findIdForm.do");
            // False makes the next ID login send loginType "10".
            bUserType = false;

        }

        /// <summary>
        /// Only an absolute http or https address from the login pages is opened in the shell.
        /// </summary>
        private static bool IsWebAddress(string url)
        {
            Uri address;
            return Uri.TryCreate(url, UriKind.Absolute, out address) && (address.Scheme == "http" || address.Scheme == "https");
        }

        /// <summary>
        /// 페이스북 로그인 버튼 클릭시
        /// 1. 네트웍 상태 체크
        /// </summary>
        ///
        private void FaceBookLoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Checked before any cookie or window work, so with no network no browser window
            // opens.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MBox.Show("", "네트웍 연결이 원할하지 않아, 로그인할 수 없습니다.", MBox.Buttons.OK,
                               MBox.Icons.Error, null);
                return;
            }

            FaceBookoAuthConnect();
        }

        private void FaceBookoAuthConnect()
        {
            // The child window and browser are local to this call. The LoadCompleted handler
            // captures win, which lets it close the window after a token login.
            ChildWindow win = new ChildWindow();
            WebBrowser browser = new WebBrowser();

            // 기존 세션 쿠키 삭제.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0); //세션쿠키 삭제            
            int suppressOption = 2;
            InternetSetOption(IntPtr.Zero, 81, ref suppressOption, sizeof(int));// 내부에 입력되어 있는 쿠키 값을 무시하도록 설정.           
            InternetSetPerSiteCookieDecision("facebook.com", 5); // 브라우저와 상관없는 제어. (쿠키 허용 도메인 제한)            
            InternetSetPerSiteCookieDecision("facebook.com", 1); //  브라우저에서 제어. (쿠키에 대한 권한 획득)    

            browser.Navigate(new System.Uri(config.FACEBOOK_LOGIN_URL, UriKind.Absolute));

           browser.LoadCompleted += (sender, e) =>
                {
                   // LoadCompleted fires for every page the provider shows. Only the redirect
                   // whose address contains "errMessage" is parsed, and every other page is
                   // ignored.
                   string uri = e.Uri.OriginalString;
                    // 에러 관련 예외 처리
                    if (uri.Contains("errMessage"))
                    {
                        uri = uri.Replace("?", "");
                        string[] nvc = uri.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);

                        // errCode is expected as the first query pair, inside nvc[0]. The
                        // substring from its last occurrence, e.g. "errCode=00", split on '='
                        // gives "00".
                        int iBeginIdx = nvc[0].LastIndexOf("errCode=");
                        int iEndIdx = nvc[0].Length;
                        string sErrCode = nvc[0].Substring(iBeginIdx, iEndIdx - iBeginIdx).Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];

                        // The invariant culture with IgnoreCase lets names such as "Token" or
                        // "EXTERNALURL" match the prefixes used below.
                        CompareInfo info = CultureInfo.InvariantCulture.CompareInfo;
                        // The switch runs again for each pair with the same sErrCode. For "00",
                        // only the pair that starts with "token" starts a login.
                        for (int i = 0; i < nvc.Length; i++)
                        {
                            switch(sErrCode)
                            {
                                case "00":
                                    if (info.IsPrefix(nvc[i], "token", CompareOptions.IgnoreCase))
                                        {
                                            // The value is the segment after the first '='. For
                                            // "token=abc" that is "abc", which goes into
                                            // _talrotorToken so the callback later takes the
                                            // social branch.
                                            _talrotorToken = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString(); //페이스북 로그인을 할경우 token값이 넘어온다.
                                            // Set before OnTokenLogin, so that when the response
                                            // succeeds the token is saved under "FaceBookOAuth".
                                            FaceBookOAuth = "Y";

                                            OnTokenLogin(_talrotorToken);
                                            win.Close();
                                        }
                                        break;

                                case "04":
                                        // Codes "04" and "010" do not read a token from the URL.
                                        // They reuse the token a previous successful Facebook
                                        // login saved in site settings, and nothing happens if
                                        // none is stored.
                                        IsolatedStorageSettings siteSettings = IsolatedStorageSettings.SiteSettings;
                                        FaceBookOAuth = "Y";

                                        if (siteSettings.Contains("FaceBookOAuth"))
                                        {
                                            _talrotorToken = siteSettings["FaceBookOAuth"].ToString();
                                            OnTokenLogin(_talrotorToken);
                                            win.Close();
                                        }
                                        break;
                                         
                                case "010":
                                        IsolatedStorageSettings oauthSettings = IsolatedStorageSettings.SiteSettings;
                                        FaceBookOAuth = "Y";

                                        if (oauthSettings.Contains("FaceBookOAuth"))
                                        {
                                            _talrotorToken = oauthSettings["FaceBookOAuth"].ToString();
                                            OnTokenLogin(_talrotorToken);
                                            win.Close();
                                        }

                                        break;
                            }

                            // An externalUrl pair ends the handling whatever the code is. Its
                            // value is URL-decoded, "01" and "02" each ask the user before opening
                            // it, and any other code closes the dialog without asking.
                            if (info.IsPrefix(nvc[i], "externalUrl", CompareOptions.IgnoreCase)) //회원가입 여부에 따라 웹사이트를 통해 가입 또는 확인
                            {
                                string value1 = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                string extURL = HttpUtility.UrlDecode(value1);
                                if (sErrCode.Equals("01"))
                                {
                                    MessageBoxResult result = System.Windows.MessageBox.Show("서비스 연동 가입이 필요합니다.\n웹브라우저에서 연동 작업을 진행하시겠습니까?", "알림", MessageBoxButton.OKCancel);
                                    // The address is opened only when the user presses OK and it
                                    // is an absolute http or https address. Shell.Application is
                                    // created through COM automation, which needs an
                                    // elevated-trust out-of-browser app.
                                    if (result == MessageBoxResult.OK && IsWebAddress(extURL))
                                    {
                                        dynamic shellApp = AutomationFactory.CreateObject("Shell.Application");
                                        shellApp.ShellExecute(extURL);
                                    }
                                }
                                else if (sErrCode.Equals("02"))
                                {
                                    MessageBoxResult result = System.Windows.MessageBox.Show("이미 서비스 가입이 되어있습니다..\n웹브라우저에서 확인하시겠습니까?", "알림", MessageBoxButton.OKCancel);
                                    if (result == MessageBoxResult.OK && IsWebAddress(extURL))
                                    {
                                        dynamic shellApp = AutomationFactory.CreateObject("Shell.Application");
                                        shellApp.ShellExecute(extURL);
                                    }
                                }

                                // Every close from this page passes -1. The return stops the scan,
                                // so the errorMessage pass below is skipped.
                                ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                                return;
                            }
                        }

                        // Reached only when the first pass did not return. It shows the
                        // URL-decoded value of the first pair that starts with "errorMessage".
                        for (int i = 0; i < nvc.Length; i++)
                        {
                            if (info.IsPrefix(nvc[i], "errorMessage", CompareOptions.IgnoreCase))
                            {
                                string value2 = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                System.Windows.MessageBox.Show(HttpUtility.UrlDecode(value2));
                                return;
                            }
                        }
                    }
                };

                browser.ScriptNotify += new EventHandler<NotifyEventArgs>((sender, e) =>
                {
                    // Strings the hosted page sends through window.external.notify are shown to
                    // the user as they arrive.
                    System.Windows.MessageBox.Show(e.Value);
                });



            // 팝업창의 최소크기 확보를 위해
            if (System.Windows.Application.Current.Host.Content.ActualHeight < 450)
            {
                System.Windows.Application.Current.MainWindow.Height = 450;
            }

            if (System.Windows.Application.Current.Host.Content.ActualWidth < 880)
            {
                System.Windows.Application.Current.MainWindow.Width = 880;
            }

            // The window is shown only after both browser handlers are attached.
            win.Content = browser;
            win.Width = 800;
            win.Height = 420;
            win.Show();
        }

        /// <summary>
        /// Posts the common parameters plus the provider token to LOGIN_ADDR and hands the response
        /// to the same callback as the ID login. Callers set _talrotorToken first, so a success is
        /// stored under the provider key.
        /// </summary>
        private void OnTokenLogin(string talrotorToken)
        {
            legacy = new GatewayLegacy();
            Parameters = legacy.SetCommonParameter();
            Parameters.Add("token", talrotorToken);

            string sParameter = legacy.GetParameterResult(Parameters);
            


            Uri uri = new Uri(string.Format("{0}?{1}", config.LOGIN_ADDR, sParameter));
            
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(config.LOGIN_ADDR);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";

            // The request goes in as AsyncState, so tempRequest and request are the same object.
            // The body is written only once the stream is ready, and the response is read
            // afterwards.
            request.BeginGetRequestStream((asynchronousResult) =>
            {
                try
                {
                    HttpWebRequest tempRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                    Stream postStream = request.EndGetRequestStream(asynchronousResult);

                    // The body is the same name=value&... text GetParameterResult builds, encoded
                    // as UTF-8.
                    byte[] tempbyte = Encoding.UTF8.GetBytes(sParameter);
                    postStream.Write(tempbyte, 0, sParameter.Length);
                    postStream.Close();
                    tempRequest.BeginGetResponse(new AsyncCallback(OnAsyncLoginCallback), tempRequest);
                }
                catch (Exception err)
                {
                    System.Windows.MessageBox.Show(err.Message.ToString());
                }
            }, request);
        }

        private void TwitterLoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MBox.Show("", "네트웍 연결이 원할하지 않아, 로그인할 수 없습니다.", MBox.Buttons.OK,
                               MBox.Icons.Error, null);
                return;
            }

            TwitteroAuthConnect();
        }

        /// <summary>
        /// Follows the same steps as the Facebook flow, but its codes read the token stored under
        /// "TwitterOAuth" and its externalUrl handling differs as noted below.
        /// </summary>
        private void TwitteroAuthConnect()
        {
            WebBrowser browser = new WebBrowser();
            ChildWindow win = new ChildWindow();

            // 기존 세션 쿠키 삭제.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0); //세션쿠키 삭제            
            int suppressOption = 2;
            InternetSetOption(IntPtr.Zero, 81, ref suppressOption, sizeof(int));// 내부에 입력되어 있는 쿠키 값을 무시하도록 설정.           
            InternetSetPerSiteCookieDecision("twitter.com", 5); // 브라우저와 상관없는 제어. (쿠키 허용 도메인 제한)            
            InternetSetPerSiteCookieDecision("twitter.com", 1); //  브라우저에서 제어. (쿠키에 대한 권한 획득)                        

            browser.Navigate(new System.Uri(config.TWITTER_LOGIN_URL, UriKind.Absolute));

            browser.LoadCompleted += (sender, e) =>
                {
                    string uri = e.Uri.OriginalString;
                    // 에러 관련 예외 처리
                    if (uri.Contains("errMessage"))
                    {
                        uri = uri.Replace("?", "");
                        string[] nvc = uri.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);

                        // As with Facebook, errCode must be in the first query pair. For example
                        // "...cberrCode=04" gives "04".
                        int iBeginIdx = nvc[0].LastIndexOf("errCode=");
                        int iEndIdx = nvc[0].Length;
                        string sErrCode = nvc[0].Substring(iBeginIdx, iEndIdx - iBeginIdx).Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];

                        CompareInfo info = CultureInfo.InvariantCulture.CompareInfo;
                        for (int i = 0; i < nvc.Length; i++)
                        {

                            switch (sErrCode)
                            {
                                case "00":
                                    if (info.IsPrefix(nvc[i], "token", CompareOptions.IgnoreCase))
                                    {
                                        _talrotorToken = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                        TwitterOAuth = "Y";

                                        OnTokenLogin(_talrotorToken);
                                        win.Close();
                                    }
                                    break;

                                // For "02" the token stored under "TwitterOAuth" is reused when it
                                // exists. The externalUrl check after the switch still runs for
                                // this code.
                                case "02":
                                        IsolatedStorageSettings siteSettings = IsolatedStorageSettings.SiteSettings;
                                        TwitterOAuth = "Y";

                                        if (siteSettings.Contains("TwitterOAuth"))
                                        {
                                            _talrotorToken = siteSettings["TwitterOAuth"].ToString();
                                            OnTokenLogin(_talrotorToken);
                                            win.Close();
                                        } 
                                        break;

                                // For "04" the token pair is read, but the stored "TwitterOAuth"
                                // token replaces it before the login. The login runs only when a
                                // token is stored, while the window closes and the handler returns
                                // either way.
                                case "04":
                                        if (info.IsPrefix(nvc[i], "token", CompareOptions.IgnoreCase))
                                        {
                                            IsolatedStorageSettings oauthSettings = IsolatedStorageSettings.SiteSettings;
                                            _talrotorToken = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                            TwitterOAuth = "Y";

                                            if (oauthSettings.Contains("TwitterOAuth"))
                                            {
                                                _talrotorToken = oauthSettings["TwitterOAuth"].ToString();
                                                OnTokenLogin(_talrotorToken);
                                            }

                                            win.Close();
                                            return;
                                        }

                                        // An externalUrl pair under "04" asks once with a general
                                        // prompt and opens the address only when it passes
                                        // IsWebAddress and the user agrees, then closes the dialog
                                        // and returns.
                                        if (info.IsPrefix(nvc[i], "externalUrl", CompareOptions.IgnoreCase))
                                        {
                                            string value = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                            string extURL = HttpUtility.UrlDecode(value);
                                            
                                            // As for 01 and 02, a web address is opened only when the user agrees.
                                            if (IsWebAddress(extURL) && System.Windows.MessageBox.Show("웹브라우저에서 페이지를 여시겠습니까?", "알림", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                                            {
                                                dynamic shellApp = AutomationFactory.CreateObject("Shell.Application");
                                                shellApp.ShellExecute(extURL);
                                            }

                                            ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                                        return;

                                        }
                                    break;
                            }

                                 // Runs for every code after the switch. Unlike the Facebook
                                 // handler, no return follows the close, so the scan goes on over
                                 // the remaining pairs and the errorMessage pass still runs.
                                 if (info.IsPrefix(nvc[i], "externalUrl", CompareOptions.IgnoreCase))
                                {
                                    string value = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                    string extURL = HttpUtility.UrlDecode(value);

                                    // Code "01" offers the user the page where the service link-up
                                    // is completed, and "02" offers the page of the account that
                                    // is already linked.
                                    if (sErrCode.Equals("01")) //가입이 필요한경우
                                    {
                                        MessageBoxResult result = System.Windows.MessageBox.Show("서비스 연동 가입이 필요합니다.\n웹브라우저에서 연동 작업을 진행하시겠습니까?","알림", MessageBoxButton.OKCancel);
                                        if (result == MessageBoxResult.OK && IsWebAddress(extURL))
                                        {
                                            dynamic shellApp = AutomationFactory.CreateObject("Shell.Application");
                                            shellApp.ShellExecute(extURL);
                                        }
                                    }
                                    else if (sErrCode.Equals("02")) //이미 가입되어있는 경우
                                    {

                                        MessageBoxResult result = System.Windows.MessageBox.Show("이미 서비스 가입이 되어있습니다..\n웹브라우저에서 확인하시겠습니까?","알림", MessageBoxButton.OKCancel);
                                        if (result == MessageBoxResult.OK && IsWebAddress(extURL))
                                        {
                                            dynamic shellApp = AutomationFactory.CreateObject("Shell.Application");
                                            shellApp.ShellExecute(extURL);
                                        }
                                    }

                                    ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                                   
                                }
                         
                        }


                        for (int i = 0; i < nvc.Length; i++)
                        {
                            if (info.IsPrefix(nvc[i], "errorMessage", CompareOptions.IgnoreCase))
                            {
                                string value = nvc[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1].ToString();
                                System.Windows.MessageBox.Show(HttpUtility.UrlDecode(value));
                                return;
                            }
                        }
                    }

                };

            // Same relay of page notifications as in the Facebook flow.
            browser.ScriptNotify += new EventHandler<NotifyEventArgs>((sender, e) =>
           {
               System.Windows.MessageBox.Show(e.Value);
           });



            // 팝업창의 최소크기 확보를 위해
            if (System.Windows.Application.Current.Host.Content.ActualHeight < 450)
            {
                System.Windows.Application.Current.MainWindow.Height = 450;
            }

           if( System.Windows.Application.Current.Host.Content.ActualWidth < 880)
            {
                System.Windows.Application.Current.MainWindow.Width = 880;
            }

            win.Content = browser;
            win.Width = 800;
            win.Height = 420;
            
            win.Show();
        }

      
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current box values. OnLogin checks them and builds the request.
            string UserId = txtUserId.Text.ToString();
            string UserPwd = txtPassword.Password.ToString();

            OnLogin(UserId, UserPwd);
        }

        /// <summary>
        /// Runs on the UI thread from the button or the Enter key. It validates, captures the
        /// remember-me choice, builds the parameters and starts the asynchronous POST, and all
        /// later work happens in OnAsyncLoginCallback.
        /// </summary>
        private void OnLogin(string sUserId, string sUserPwd)
        {
            try
            {
                // The ID is checked before the password, and focus moves to the first empty box.
                if (string.IsNullOrEmpty(sUserId))
                {
                    MBox.Show("", "아이디를 입력하여 주세요", MBox.Buttons.OK, MBox.Icons.Error, null);
                    txtUserId.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(sUserPwd))
                {
                    MBox.Show("", "비밀번호를 입력하여 주세요", MBox.Buttons.OK, MBox.Icons.Error, null);
                    txtPassword.Focus();
                    return;
                }

                // Captured now, because the callback reads IsChecked after the request finishes
                // instead of reading the checkbox.
                if (this.check_bok.IsChecked == true) IsChecked = true;
                else IsChecked = false;

                string sUserType = string.Empty;
                legacy = new GatewayLegacy();

                // The Talrotor tab (bUserType true) sends "20" and the CjOne tab sends "10".
                sUserType = (bUserType.Equals(true)) ? "20" : "10";

                Parameters = legacy.SetCommonParameter();
                // The ID and password are URL-encoded before GetParameterResult joins them, so
                // characters such as '&' or '=' cannot split the form body.
                Parameters.Add("userId", HttpUtility.UrlEncode(sUserId));
                Parameters.Add("password", HttpUtility.UrlEncode(sUserPwd));
                Parameters.Add("loginType", sUserType);
                Parameters.Add("userType", "");


                string sParameter = legacy.GetParameterResult(Parameters);
                Uri uri = new Uri(string.Format("{0}?{1}", config.LOGIN_ADDR, sParameter));

                // The network is checked only after the parameters are built, so input errors are
                // reported even when offline.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    MBox.Show("", "네트웍 연결이 원할하지 않아 로그인할 수 없습니다.", MBox.Buttons.OK,
                          MBox.Icons.Error, null);
                    return;
                }
                else
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(config.LOGIN_ADDR);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";

                    request.BeginGetRequestStream((asynchronousResult) =>
                    {
                        try
                        {
                            HttpWebRequest tempRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                            Stream postStream = request.EndGetRequestStream(asynchronousResult);

                            byte[] tempbyte = Encoding.UTF8.GetBytes(sParameter);
                            postStream.Write(tempbyte, 0, sParameter.Length);
                            postStream.Close();

                            // The response is handled on a background thread. OnAsyncLoginCallback
                            // must reach the UI through Dispatcher.
                            tempRequest.BeginGetResponse(new AsyncCallback(OnAsyncLoginCallback), tempRequest);

                        }
                        catch (Exception err)
                        {
                            // This callback runs off the UI thread.
                            Dispatcher.BeginInvoke(() => System.Windows.MessageBox.Show(err.Message.ToString()));
                        }
                    }, request);
                }
            }
            catch (Exception ex)
            {
                
                // Catches exceptions thrown before the request starts, for example while building
                // parameters.
                Dispatcher.BeginInvoke(() =>
                {
                    MBox.Show("", "로그인에러:" + ex.Message, MBox.Buttons.OK,
                         MBox.Icons.Error, null);
                });
            }
        }

        /// <summary>
        /// Runs on a background thread. It reads the JSON reply and branches on header.status: 200
        /// stores tokens and closes the dialog, and any other status shows body.action.message.
        /// </summary>
        private void OnAsyncLoginCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                // Read the response into a Stream object.
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseString;
                // The finally block closes the reader and the response even when reading fails.
                try
                {
                    responseString = sr.ReadToEnd();
                }
                finally
                {
                    sr.Close();
                    response.Close();
                }
                
                // The reply is expected to have the shape {"header":{"status":...},"body":{...}}.
                // A missing "header" throws, and the outer catch reports it.
                dynamic dyVal = JsonValue.Parse(responseString);
                string returnCode = string.Empty;

                foreach (KeyValuePair<string,JsonValue> temp in dyVal["header"] )
                {
                    if (temp.Key == "status")
                    {
                        // JsonValue.ToString returns JSON text, so a numeric 200 becomes "200",
                        // while a string status would keep its quotes and not match below.
                        returnCode = temp.Value.ToString();

                        
                    }
      
                }

                if (returnCode == "200")
                {
                    IsolatedStorageSettings siteSettings = IsolatedStorageSettings.SiteSettings;

                    // 이전 토큰이 있으면 제거하고 새로 추가한다.
                    if (siteSettings.Contains("CookieExCookies"))
                    {
                        siteSettings.Remove("CookieExCookies");
                    }

                    // Each field is read from body. A missing field throws and ends up in the
                    // catch block, so nothing further is stored.
                    string talrotorToken = JsonValue.Parse(dyVal["body"]["_talrotor_token"].ToString()).ToString();
                    string token = JsonValue.Parse(dyVal["body"]["token"].ToString()).ToString();
                    string userno = JsonValue.Parse(dyVal["body"]["userno"].ToString()).ToString();

                    // The stored value holds several cookies joined by '|'. The first one, "cs",
                    // packs four config codes with URL-encoded '=' and ';', for example
                    // cs=screenCode%3DA%3BnetworkCode%3DB%3BosCode%3DC%3BteleCode%3DD.
                    StringBuilder sbCookie = new StringBuilder();

                    sbCookie.Append("cs=");
                    sbCookie.AppendFormat("screenCode%3D{0}%3B", config.SCREENCODE);
                    sbCookie.AppendFormat("networkCode%3D{0}%3B", config.NETWORKCODE);
                    sbCookie.AppendFormat("osCode%3D{0}%3B", config.OSCODE);
                    sbCookie.AppendFormat("teleCode%3D{0}", config.TELECODE);
                    sbCookie.Append("|");
                    // The value still carries the quotes JsonValue.ToString adds, so they are
                    // removed before URL-encoding. Any lowercase %3d is then uppercased, so "abc="
                    // ends as "abc%3D".
                    sbCookie.AppendFormat("_talrotor_token={0}", HttpUtility.UrlEncode(talrotorToken.Replace("\"", "")).Replace("%3d", "%3D"));
                    sbCookie.Append("|");
                    sbCookie.Append("login_onetime_www_welberix=Y");
                    sbCookie.Append("|");
                    sbCookie.Append("TSID=2f8df1fb75e251505d39f155c781d08a");
                    siteSettings.Add("CookieExCookies", sbCookie.ToString());


                    // A non-empty _talrotorToken means a social flow started this login. Its token
                    // is saved under the provider key or keys on the UI thread, and then the
                    // dialog closes.
                    if (!string.IsNullOrEmpty(_talrotorToken))
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            SetIsolatedStorageContainer(_talrotorToken, siteSettings);
                            ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                        });
                    }
                    else
                    {
                        // Both ID branches store token, userno and the encrypted credentials. When
                        // remember-me is off, the second branch deletes token, UserId,
                        // UserPassword and UserType again but keeps userno and the cookie string.
                        if (IsChecked)
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                // bUserType and the text boxes are read on the UI thread when this
                                // runs, not when the request was sent.
                                string sUserType = (bUserType.Equals(true)) ? "20" : "10";
                                SetIsolatedStorageContainer(token, this.txtUserId.Text.ToString(), this.txtPassword.Password.ToString(), sUserType, siteSettings, userno);
                                ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                            });
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                string sUserType = (bUserType.Equals(true)) ? "20" : "10";
                                SetIsolatedStorageContainer(token, this.txtUserId.Text.ToString(), this.txtPassword.Password.ToString(), sUserType, siteSettings, userno);

                                if (siteSettings.Contains("token"))
                                {
                                    siteSettings.Remove("token");
                                    siteSettings.Remove("UserId");
                                    siteSettings.Remove("UserPassword");
                                    siteSettings.Remove("UserType");
                                }

                                ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));
                            });
                        }
                    }

                }
                else
                {

                    // The failure path expects body.action.message. It removes quotes and
                    // backslashes and starts a new line after each period, so "Wrong ID.Retry."
                    // becomes "Wrong ID.\nRetry.\n".
                    foreach (KeyValuePair<string,JsonValue> temp in dyVal["body"]["action"])
                    {
                        if (temp.Key == "message")
                        {
                            string returnMessage = JsonValue.Parse(temp.Value.ToString()).ToString().Replace("\"", "").Replace("\\", "").Replace(".", ".\n");

                            Dispatcher.BeginInvoke(() =>
                            {

                                MBox.Show("", returnMessage, MBox.Buttons.OK,
                                    MBox.Icons.Error, null);
                            });
                        }  
                    }

                }
               
            }
            catch (Exception ex)
            {
                // Errors from the response, the JSON parsing or missing fields are shown on the UI
                // thread.
                Dispatcher.BeginInvoke(() =>
                {
                    MBox.Show("", "로그인에러:" + ex.Message, MBox.Buttons.OK,
                         MBox.Icons.Error, null);
                });
            }
            // Runs after both success and failure, so each attempt starts from fresh parameters.
            Parameters = null;
        }

        /// <summary>
        /// Saves a social token under "FaceBookOAuth", "TwitterOAuth" or both, depending on which
        /// flags are non-empty. Both are written when the two flows ran in one page lifetime, since
        /// only Loaded clears the flags.
        /// </summary>
        private void SetIsolatedStorageContainer(string _talrotorToken, IsolatedStorageSettings siteSettings)
        {
            if (!string.IsNullOrEmpty(FaceBookOAuth))
            {
                // Add throws on an existing key, so an existing entry is removed before the new
                // token is added.
                if (siteSettings.Contains("FaceBookOAuth"))
                {
                    siteSettings.Remove("FaceBookOAuth");
                    siteSettings.Add("FaceBookOAuth", _talrotorToken);
                }
                else
                {
                    siteSettings.Add("FaceBookOAuth", _talrotorToken);
                }
            }

            if (!string.IsNullOrEmpty(TwitterOAuth))
            {
                if (siteSettings.Contains("TwitterOAuth"))
                {
                    siteSettings.Remove("TwitterOAuth");
                    siteSettings.Add("TwitterOAuth", _talrotorToken);
                }
                else
                {
                    siteSettings.Add("TwitterOAuth", _talrotorToken);
                }
            }
        }

        /// <summary>
        /// Replaces each entry through remove-then-add. The ID and password are stored only as
        /// ASECryptography output under config.CRYPTOGRAPHY_KEY, while token, userno and the "10"
        /// or "20" user type are stored as given.
        /// </summary>
        private void SetIsolatedStorageContainer(string token, string sUserId, string sUserPwd, string sUserType, IsolatedStorageSettings siteSettings, string userno)
        {
            // 발급받은 토큰을 격리 저장소에 저장한다.
            if (!siteSettings.Contains("token"))
                siteSettings.Add("token", token);
            else
            {
                siteSettings.Remove("token");
                siteSettings.Add("token", token);
            }

            if (!siteSettings.Contains("userno"))
                siteSettings.Add("userno", userno);
            else
            {
                siteSettings.Remove("userno");
                siteSettings.Add("userno", userno);
            }

            if (!siteSettings.Contains("UserId"))
                siteSettings.Add("UserId", ASECryptography.Encrypt(sUserId, config.CRYPTOGRAPHY_KEY));
            else
            {
                siteSettings.Remove("UserId");
                siteSettings.Add("UserId", ASECryptography.Encrypt(sUserId, config.CRYPTOGRAPHY_KEY));
            }

            if (!siteSettings.Contains("UserPassword"))
                siteSettings.Add("UserPassword", ASECryptography.Encrypt(sUserPwd, config.CRYPTOGRAPHY_KEY));
            else
            {
                siteSettings.Remove("UserPassword");
                siteSettings.Add("UserPassword", ASECryptography.Encrypt(sUserPwd, config.CRYPTOGRAPHY_KEY));
            }

            if (!siteSettings.Contains("UserType"))
                siteSettings.Add("UserType", sUserType);
            else
            {
                siteSettings.Remove("UserType");
                siteSettings.Add("UserType", sUserType);
            }
        }

        /// <summary>
        /// The only path that sets closeButton before closing, so it marks a dismissal by the close
        /// button.
        /// </summary>
        private void x_copy_2_Click(object sender, RoutedEventArgs e)
        {
            closeButton = true;
            ModalDialogController.Close<LogInPage>(this, new ModalDialogEventArgs(-1));

        }

        private void tbCjOneID_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the CjOne tab image always selects that tab. It does not toggle.
            OnCjOneCollapsed();
        }

        /// <summary>
        /// Toggles tabs by reading which CjOne image is showing. The name is cut from the last '/',
        /// so ".../Source/pop_login_tab_cj_on.png" gives "/pop_login_tab_cj_on.png" and switches to
        /// the Talrotor tab.
        /// </summary>
        private void TabChange()
        {
            
            BitmapImage tempData = this.tbCjOneID.Source as BitmapImage;
            string tempSource = tempData.UriSource.ToString();
            string ImageName = tempSource.Substring(tempSource.LastIndexOf('/'), tempSource.Length - tempSource.LastIndexOf('/'));

            if (ImageName.Equals(@"/pop_login_tab_cj_on.png"))
            {
                OnTalrotorCollapsed();                    
            }
            else
            {
                OnCjOneCollapsed();                 
            }
             
        }

        /// <summary>
        /// Shows the Talrotor tab as active, points the find-ID link at that service's page, and
        /// makes the next ID login send loginType "20".
        /// </summary>
        private void OnTalrotorCollapsed()
        {
            // 이미지
   
            tbCjOneID.Source = new BitmapImage(new Uri("/ZENRERIX.TALROTOR.LOCAL.MediaPlayer;component/Source/pop_login_tab_cj_off.png", UriKind.Relative));
            tbTalrotorID.Source = new BitmapImage(new Uri("/ZENRERIX.TALROTOR.LOCAL.MediaPlayer;component/Source/pop_login_tab_talrotor_on.png", UriKind.Relative));

            btnID.NavigateUri = new Uri(@"http://user.streaming.example/pc/user/findId");
            bUserType = true;

        }

        private void tbTalrotorID_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnTalrotorCollapsed();
        }

        /// <summary>
        /// Written by CheckNetworkState with the current network availability.
        /// </summary>
        private bool pCurrentOnline { get; set; }
    }
}
