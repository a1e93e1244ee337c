/*
 * Fetches the user's purchasable packages from the purchase API and loads them into the VOD item
 * combo box. GetPackageList clears the shared PackageCollection, adds a fixed first entry, and
 * sends a cookie-authenticated GET request. GetResponsePackageList then runs on the UI dispatcher,
 * parses the JSON reply, appends one item per result and binds the collection to the combo box.
 * When the user is not logged in, no request is sent and a message is shown instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Json;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        public void GetPackageList()
        {
            // A new GatewayLegacy is created on each call and supplies both the query parameters
            // and the cookies used below.
            legacy = new GatewayLegacy();

            // The combo box stays unbound from here until the response callback refills the list
            // and rebinds it.
            this.cboVODitemList.ItemsSource = null;
            if (PackageCollection == null)
            {
                return;
            }

            // Removing from the end keeps the indexes of the remaining items from shifting during
            // the loop.
            for (int i = this.PackageCollection.Count - 1; i >= 0; i--)
            {
                this.PackageCollection.RemoveAt(i);
            }
            // This fixed entry, with an empty date and attribute, always sits at index 0, ahead of
            // any server packages.
            this.PackageCollection.Add(new PackageListItem() { CEXPDATE = "", PACKAGEATTR = "", PRODNAME = "개별구매" });

            var common = legacy.SetCommonParameter();
            var arry = legacy.GetParameterResult(common);

            Uri uri = new Uri(string.Format("{0}?{1}", config.PURCHASE_PACKAGE_LIST, arry));
            // Both schemes use the client HTTP stack so that the CookieContainer set below is sent
            // with the request.
            WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
            WebRequest.RegisterPrefix("https://", System.Net.Browser.WebRequestCreator.ClientHttp);

            HttpWebRequest webReq = (HttpWebRequest)System.Net.WebRequest.Create(uri);
            webReq.CookieContainer = new CookieContainer();

            CookieCollection collection = new CookieCollection();
            Dictionary<string, string> cookies = legacy.GetCookieInfo();

            // The request is sent only when logged in and the cookie dictionary is non-null. Each
            // cookie is scoped to the API domain's root path and expires one day from now.
            if (LoginChecked)
            {
                if (cookies != null)
                {
                    foreach (KeyValuePair<string, string> data in cookies)
                    {
                        Cookie cookie = new Cookie(data.Key, data.Value);
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.UtcNow.AddDays(1);
                        webReq.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), cookie);
                    }
                    webReq.BeginGetResponse(new AsyncCallback(GetResponsePackageList), webReq);
                }
            }
            else
            {
                // When not logged in, the live list is hidden and the comment control shows the
                // login notice.
                this.LiveLstBox.Visibility = System.Windows.Visibility.Collapsed;
                this.ucPlayComment.Visibility = Visibility.Visible;
                ucPlayComment.Text = "로그인이 필요합니다.";
            }
        }

        private void GetResponsePackageList(IAsyncResult ar)
        {
            // The callback arrives off the UI thread. EndGetResponse runs inside the dispatched
            // lambda, so network errors reach the catch below and UI updates happen on the UI
            // thread.
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    try
                    {
                        HttpWebRequest webReq = (HttpWebRequest)ar.AsyncState;
                        HttpWebResponse webResp = (HttpWebResponse)webReq.EndGetResponse(ar);

                        StreamReader sr = new StreamReader(webResp.GetResponseStream());
                        string str;
                        try
                        {
                            str = sr.ReadToEnd();
                        }
                        finally
                        {
                            // Closing in finally releases the reader and the response even if
                            // reading fails.
                            sr.Close();
                            webResp.Close();
                        }

                        dynamic jsonObj = JsonValue.Parse(str);
                        string statelisr = string.Empty;

                        // Status is found by scanning the header's keys. If there is no "status"
                        // key, it stays empty and no packages are added.
                        foreach (KeyValuePair<string, JsonValue> data in jsonObj["header"])
                        {
                            if (data.Key == "status")
                            {
                                statelisr = data.Value.ToString();
                            }
                        }

                        // For a numeric JSON 200, JsonValue.ToString yields "200".
                        if (statelisr == "200")
                        {
                            foreach (var data in jsonObj["body"]["result"])
                            {
                                // ToString on a JSON string keeps its quotes, so "\"Gold\""
                                // becomes Gold after Replace.
                                string strExpDate = data["CEXPDATE"].ToString().Replace("\"", "");
                                string strAttr = data["PACKAGEATTR"].ToString().Replace("\"", "");
                                string strProdName = data["PRODNAME"].ToString().Replace("\"", "");


                                this.PackageCollection.Add(new PackageListItem() { CEXPDATE = strExpDate, PACKAGEATTR = strAttr, PRODNAME = strProdName });
                            }
                            if (this.PackageCollection.Count > 0)
                            {
                                this.cboVODitemList.Visibility = Visibility.Visible;
                                this.lblExpireDt.Visibility = Visibility.Visible;
                                this.cboVODitemList.ItemsSource = this.PackageCollection;
                                // The selection is set to the index held in IntPrevius.
                                this.cboVODitemList.SelectedIndex = IntPrevius;
                            }
                        }


                    }
                    catch (Exception e)
                    {
                        // A network, parse or missing-key error is shown as a message. Items added
                        // before the failure stay in the collection.
                        MessageBox.Show(e.Message.ToString());
                    }
                });
        }
    }
}
