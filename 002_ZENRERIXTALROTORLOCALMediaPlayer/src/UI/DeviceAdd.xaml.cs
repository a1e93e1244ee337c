using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Net;
using System.Net.Browser;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Registers this installation's device with the service (Config.DEVICE_REGIST_ADDR) for the
    /// logged-in user. deviceAdd is true once the service accepted it.
    /// </summary>
    public partial class DeviceAdd : UserControl
    {
        public bool deviceAdd = false;

        public DeviceAdd()
        {
            InitializeComponent();
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            btnRegist.IsEnabled = false;
            Config config = new Config();
            GatewayLegacy legacy = new GatewayLegacy();
            Dictionary<string, string> parameters = legacy.SetCommonParameter();
            parameters.Add("deviceId", Utils.GetDeviceID());
            string body = legacy.GetParameterResult(parameters);

            // Only the client stack sends a CookieContainer set by code.
            WebRequest.RegisterPrefix("http://", WebRequestCreator.ClientHttp);
            WebRequest.RegisterPrefix("https://", WebRequestCreator.ClientHttp);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(config.DEVICE_REGIST_ADDR));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.CookieContainer = new CookieContainer();
            Dictionary<string, string> cookies = legacy.GetCookieInfo();
            if (cookies != null)
            {
                foreach (KeyValuePair<string, string> cookie in cookies)
                {
                    // With no Domain of its own, the cookie takes the API host.
                    request.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new Cookie(cookie.Key, cookie.Value) { Path = "/", Expires = DateTime.UtcNow.AddDays(1) });
                }
            }

            request.BeginGetRequestStream(requestResult =>
            {
                try
                {
                    Stream postStream = request.EndGetRequestStream(requestResult);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    postStream.Write(bytes, 0, bytes.Length);
                    postStream.Close();
                    request.BeginGetResponse(OnRegistResponse, request);
                }
                catch (Exception)
                {
                    Dispatcher.BeginInvoke(() => Finish("네트워크 연결이 원활하지 않아 기기를 등록할 수 없습니다."));
                }
            }, request);
        }

        /// <summary>
        /// A numeric header.status of 200 means registered; otherwise body.message, when there is
        /// one, says why not.
        /// </summary>
        private void OnRegistResponse(IAsyncResult result)
        {
            string failure = "기기를 등록하지 못했습니다.";
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);
                StreamReader reader = new StreamReader(response.GetResponseStream());
                JsonValue answer;
                try
                {
                    answer = JsonValue.Parse(reader.ReadToEnd());
                }
                finally
                {
                    reader.Close();
                    response.Close();
                }
                if (answer["header"]["status"].ToString() == "200")
                {
                    failure = null;
                }
                else if (Utils.JsonKeyNullCheck(answer["body"], "message"))
                {
                    failure = (string)answer["body"]["message"];
                }
            }
            catch (Exception)
            {
                failure = "네트워크 연결이 원활하지 않아 기기를 등록할 수 없습니다.";
            }
            Dispatcher.BeginInvoke(() => Finish(failure));
        }

        private void Finish(string failure)
        {
            deviceAdd = failure == null;
            ModalDialogController.Close(this, new ModalDialogEventArgs(0));
            if (failure != null)
            {
                MBox.Show("기기 등록", failure, MBox.Buttons.OK, MBox.Icons.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ModalDialogController.Close(this, new ModalDialogEventArgs(ModalDialogEventArgs.Result.Cancel));
        }
    }
}
