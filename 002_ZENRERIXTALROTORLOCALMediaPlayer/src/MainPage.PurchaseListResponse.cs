/*
 * Handles the server's reply to a request for a page of purchased VOD items and shows the result
 * in the player's purchase list. The method runs as the HttpWebRequest callback, reads the whole
 * JSON body and checks the header status. It then turns each result entry into a ContentsList row.
 * Every UI change is queued with Deployment.Current.Dispatcher.BeginInvoke: rows are added to
 * mPurchaseCollection first, then one last block attaches the collection to LiveLstBox. That block
 * also adds or removes the trailing "more" row and signals the zone panel with "ResetAddButton"
 * before loading and "ComplectedAddButton" after.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.Windows.Browser;
using System.ComponentModel;

using System.Json;

using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;

using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;
using System.Collections.Generic;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// purchaseNo is the page number just loaded and pageSize is the number of rows per page.
        /// Together they decide whether more rows remain on the server.
        /// </summary>
        private void ResponsePurchaseList(IAsyncResult asyncResult, int purchaseNo, int pageSize)
        {
            try
            {
                // AsyncState carries the request that started the call, so EndGetResponse must be
                // called on that same object.
                HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string data;
                // The finally block closes the reader and the response even when reading fails.
                // The exception still reaches the outer catch.
                try
                {
                    data = reader.ReadToEnd();
                }
                finally
                {
                    reader.Close();
                    response.Close();
                }

                // JsonObject.Parse returns a value typed as dynamic, so the string indexers below
                // are resolved at run time. A missing key fails there and ends in the catch.
                dynamic list = JsonObject.Parse(data);

                string sResCode = string.Empty;
                // If the header has more than one "status" key, the last one wins. The value keeps
                // its JSON text form, so its quotes are not stripped.
                foreach (KeyValuePair<string, JsonValue> pair in list["header"])
                {
                    if (pair.Key == "status")
                    {
                        sResCode = pair.Value.ToString();
                    }
                }
                // Only a status whose JSON text is exactly 200 loads the list. Any other value
                // takes the message branch.
                if (sResCode == "200")
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        LiveListBoxZoneStackPanel();
                        OnZoneStackPanel("ResetAddButton");
                    });
                    // Quotes are stripped before converting, so "45" in the JSON gives 45 and an
                    // empty string gives 0. Text that is not a number throws and ends in the
                    // catch.
                    int total_count = string.IsNullOrEmpty(list["body"]["total_count"].ToString().Replace("\"", "")) ? 0 : Convert.ToInt32(list["body"]["total_count"].ToString().Replace("\"", ""));

                    foreach (dynamic i in list["body"]["result"])
                    {
                        // Entries without usable content are skipped. They add no row and do not
                        // change total_count.
                        if (Utils.JsonKeyNullCheck(i, "content"))
                        {
                            string sVodCode = i["content"]["vod_code"].ToString().Replace("\"", "");
                            string sAdultYn = i["content"]["adult_yn"].ToString().Replace("\"", "");
                            string programNm = string.Empty;
                            string remainday = i["bill_info"]["REMAINDAY"].ToString().Replace("\"", "");
                            string sFrequency = string.Empty;
                            string sNameKo = string.Empty;
                            string sImage = string.Empty;
                            string sDrmYn = string.Empty;

                            // A vod code starting with "E" is read as an episode with program
                            // data. Any other first letter is read from the movie node, which
                            // leaves programNm empty.
                            if (sVodCode.Substring(0, 1).Equals("E"))
                            {
                                sFrequency = i["content"]["episode"]["frequency"].ToString().Replace("\"", "");
                                sNameKo = i["content"]["episode"]["name"]["ko"].ToString().Replace("\"", "").Replace("\"", "<TextBlock/>").Replace(@"\", "");
                                // A missing drm_yn defaults to "N".
                                sDrmYn = i["content"]["episode"]["drm_yn"] == null ? "N" : i["content"]["episode"]["drm_yn"].ToString().Replace("\"", "");
                                programNm = i["content"]["program"]["name"]["ko"].ToString().Replace("\"", "").Replace("\"", "<TextBlock/>").Replace(@"\", "");

                                // If several images share the matching code, the last match wins.
                                foreach (dynamic j in i["content"]["program"]["image"])
                                {
                                    string jcode = j["code"].ToString().Replace("\"", "");

                                    if (jcode.Equals("CAIP0200"))
                                    {
                                        sImage = j["url"].ToString().Replace("\"", "").Replace(@"\", "");
                                        sImage = string.Format("http://image.mediahost.example/resize.php?u=http://image.mediahost.example{0}&w=120", sImage);
                                    }
                                }

                                // This loop runs after the program-image loop, so a matching
                                // episode image replaces the program image.
                                foreach (dynamic j in i["content"]["episode"]["image"])
                                {
                                    string sImageCode = j["code"].ToString().Replace("\"", "");
                                    if (sImageCode.Equals("CAIE0400"))
                                    {
                                        sImage = j["url"].ToString().Replace("\"", "").Replace(@"\", "");
                                        sImage = string.Format("http://image.mediahost.example/resize.php?u=http://image.mediahost.example{0}&w=120", sImage);
                                    }
                                }
                            }
                            else
                            {
                                sDrmYn = i["content"]["movie"]["drm_yn"] == null ? "N" : i["content"]["movie"]["drm_yn"].ToString().Replace("\"", "");
                                sNameKo = i["content"]["movie"]["name"]["ko"].ToString().Replace("\"", "").Replace("\"", "<TextBlock/>").Replace(@"\", "");

                                foreach (dynamic j in i["content"]["movie"]["image"])
                                {
                                    string sImageCode = j["code"].ToString().Replace("\"", "");
                                    if (sImageCode.Equals("CAIM2100"))
                                    {
                                        sImage = j["url"].ToString().Replace("\"", "").Replace(@"\", "");
                                        sImage = string.Format("http://image.mediahost.example/resize.php?u=http://image.mediahost.example{0}&w=120", sImage);
                                    }
                                }
                            }

                            // The strings are locals of this iteration, so each queued delegate
                            // keeps its own values.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                // drm_yn becomes true only for "Y", while IsAdultYn is true for
                                // any value except "N". An episode's subject is the program name,
                                // and a movie's subject is its own name.
                                mPurchaseCollection.Add(new ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.ContentsList()
                                {
                                    contentType = sVodCode.Substring(0, 1).ToString(),
                                    vod_code = sVodCode,
                                    adult_yn = sAdultYn,
                                    name = programNm,
                                    frequency = string.IsNullOrEmpty(sFrequency) ? "" : string.Format("{0}화 - {1}", sFrequency, sNameKo),
                                    name_ko = sNameKo,
                                    REMAINDAY = string.IsNullOrEmpty(remainday) ? "" : string.Format("스트리밍/다운로드 {0}일 남음", remainday),
                                    image = sImage,
                                    drm_yn = sDrmYn.Equals("Y") ? true : false,
                                    subject = sVodCode.Substring(0, 1).ToString() == "E" ? programNm : sNameKo,
                                    IsAdultYn = sAdultYn.Equals("N") ? false : true,
                                    More = false,
                                    unMore = true
                                    ,
                                    Height = 80
                                });
                            });
                        }
                    }

                    // This block is queued after the per-item additions, so it runs once they are
                    // in the collection.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ucPlayComment.Visibility = Visibility.Collapsed;

                        if (mPurchaseCollection != null)
                        {
                            // This clears the "more" row left from the previous page before a new
                            // one may be added at the end.
                            for (int i = 0; i < mPurchaseCollection.Count; i++)
                            {
                                if (mPurchaseCollection[i].More == true)
                                {
                                    mPurchaseCollection.RemoveAt(i);
                                }
                            }
                        }
                        // Example: page 2 of size 20 gives 40. A total of 45 adds a "more" row,
                        // while exactly 40, all shown, does not.
                        if (total_count > purchaseNo * pageSize)
                        {
                            // mbContinueUCMore records whether another page can be requested. The
                            // empty "more" row with Height 0 marks the end of the loaded rows.
                            mbContinueUCMore = true;
                            mPurchaseCollection.Add(new ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility.ContentsList()
                            {
                                More = true,
                                unMore = false,
                                Height = 0
                            });
                        }
                        else
                        {
                            mbContinueUCMore = false;
                            purchaseNo = 1;
                        }

                        // The collection is set as ItemsSource and the layout is updated before
                        // the zone panel is refreshed.
                        LiveLstBox.ItemsSource = mPurchaseCollection;
                        LiveLstBox.UpdateLayout();
                        LiveListBoxZoneStackPanel();
                        // An empty collection hides the list and shows a fixed message in
                        // ucPlayComment instead.
                        if (mPurchaseCollection != null && mPurchaseCollection.Count > 0)
                        {
                            LiveLstBox.Visibility = Visibility.Visible;
                            ucPlayComment.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            LiveLstBox.Visibility = Visibility.Collapsed;
                            ucPlayComment.Visibility = Visibility.Visible;
                            ucPlayComment.Text = "구매한 VOD가 없습니다.";

                        }

                        // A one-shot 100 ms timer sends "ComplectedAddButton" once and then stops
                        // itself.
                        DispatcherTimer Timer = new DispatcherTimer();
                        Timer.Interval = TimeSpan.FromMilliseconds(100);
                        Timer.Tick += delegate(object s, EventArgs e)
                        {
                            OnZoneStackPanel("ComplectedAddButton");
                            Timer.Stop();
                        };
                        Timer.Start();


                    });
                }
                else
                {
                    // For a non-200 status, the message from the response body is shown in place
                    // of the list.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {

                        ucPlayComment.Visibility = Visibility.Visible;
                        ucPlayComment.Text = list["body"]["message"].ToString().Replace("\"", "");
                        LiveLstBox.Visibility = Visibility.Collapsed;

                    });
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the request, parsing or field reads shows an error box with the
                // exception message. Rows already queued stay in the collection.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MBox.Show("", "구매한 VOD 에러:" + ex.Message.ToString(), MBox.Buttons.OK, MBox.Icons.Error, null);
                });
            }
        }
    }
}
