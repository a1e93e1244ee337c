/*
 * Requests one page of a product package's contents, newest first, from the purchase package
 * content-list endpoint, sending the login cookies with the request. The response arrives
 * asynchronously in GetResponsePackageInContentList. The request is sent only when LoginChecked is
 * true and cookie info is found; otherwise the method returns without making a request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Json;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        public void GetPackageInContentList(string productPackageCode, int pageNo)
        {
            //패키지의 컨텐츠 보는거에여
            legacy = new GatewayLegacy();

            Dictionary<string, string> dicOptions = null;
            int myPageNo = pageNo;
            int myPageSize = mnPageSizePackageInContentList;

            // The common parameters come first; Dictionary.Add throws if they already hold any of
            // the keys added below.
            dicOptions = legacy.SetCommonParameter();

            dicOptions.Add("pageNo", myPageNo.ToString());
            dicOptions.Add("pageSize", myPageSize.ToString());
            dicOptions.Add("order", "new");
            dicOptions.Add("productPackageCode", productPackageCode);

            string strQuery = legacy.GetParameterResult(dicOptions);
            Uri requestUri = new Uri(string.Format("{0}?{1}", config.PURCHASE_PACKAGE_IN_CONTENT_LIST, strQuery));
            
            // Registering the client HTTP stack for both schemes must happen before Create, so the
            // request uses a stack that honours CookieContainer.
            var webRequestCreate = System.Net.Browser.WebRequestCreator.ClientHttp;
            System.Net.WebRequest.RegisterPrefix("http://", webRequestCreate);
            System.Net.WebRequest.RegisterPrefix("https://", webRequestCreate);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(requestUri);
            request.CookieContainer = new CookieContainer();

            if (this.LoginChecked == true)
            {
                Dictionary<string, string> loginInfo = legacy.GetCookieInfo();
                if (loginInfo != null)
                {
                    foreach (KeyValuePair<string, string> pair in loginInfo)
                    {
                        // Each cookie is scoped to the API domain root and expires one day after
                        // now (UTC).
                        request.CookieContainer.Add(new Uri(config.TALROTOR_API_DOMAIN), new System.Net.Cookie(pair.Key, pair.Value) { Path = "/", Expires = DateTime.UtcNow.AddDays(1) });
                    }

                    // The request is passed as state so the callback can end the call on it.
                    request.BeginGetResponse(GetResponsePackageInContentList, request);

                }
            }
        }
    }
}
