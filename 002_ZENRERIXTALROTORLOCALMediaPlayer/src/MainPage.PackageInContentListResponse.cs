/*
 * Handles the asynchronous response to a paged content list request: it reads the HTTP body and
 * parses it as JSON. When the header status is 200, it turns each result into a ContentsList item
 * added to mPurchaseCollection, which backs LiveLstBox. The callback runs off the UI thread, so
 * every change to a control or to the collection is queued through Deployment.Current.Dispatcher.
 * The body's has_more flag either sets mbContinueUCMore for further paging or resets pageNo to 1.
 * Any other status shows the server message in ucPlayComment, and any exception shows a connection
 * warning instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Web.Media.SmoothStreaming;
using System.Runtime.CompilerServices;
using System.IO;
using System.Json;
using System.IO.IsolatedStorage;


namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
            /// <summary>
            ///Live 댓글 조회1
            /// </summary>
            /// <param name="ar"></param>
		    private void GetResponsePackageInContentList(IAsyncResult ar)
		    {                                  
			    // The network call, the parse, every dynamic key lookup and each Substring are all
			    // inside this try. A missing key, a malformed body or an empty vod_code therefore
			    // ends in the warning in the catch below.
			    try
			    {
				    //WebRequest 내 데이터
				    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    //WebResponse 생성
				    HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
				    StreamReader reader = new StreamReader(response.GetResponseStream());
				    string responseString;
				    // The reader and response are closed in finally so the connection is released
				    // even when reading fails; that exception still reaches the outer catch.
				    try
				    {
				        responseString = reader.ReadToEnd();
				    }
				    finally
				    {
				        reader.Close();
				        response.Close();
				    }

				    //JSON형식으로 데이터추출
				    dynamic list = JsonValue.Parse(responseString);

				    // JsonValue.ToString serializes the value, so a number 200 gives "200" while a
				    // string gives it wrapped in quotes. status is not stripped of quotes, so only
				    // a numeric 200 passes the check below.
				    string status = string.Empty;

				    foreach (KeyValuePair<string, JsonValue> com in list["header"])
				    {
					    if (com.Key == "status")
					    {
						    status = com.Value.ToString();
					    }
				    }

				    if (status == "200")
				    {
					    // Quotes are stripped from every value read below for the same reason; for
					    // example, "\"Y\"" becomes "Y".
					    string has_more = list["body"]["has_more"].ToString().Replace("\"", "");

					    //다음리스트 검색
					    Deployment.Current.Dispatcher.BeginInvoke(delegate()
					    {
                            LiveListBoxZoneStackPanel();

                           	OnZoneStackPanel("ResetAddButton");
					    });

					    // These locals are declared inside the loop, so each queued delegate below
					    // captures its own item's values rather than the last item's.
					    foreach (dynamic value in list["body"]["result"])
					    {
						    string sVodCode = value["vod_code"].ToString().Replace("\"", "");
						    string sAdultYn = value["adult_yn"].ToString().Replace("\"", "");
						    string programNm = string.Empty;
						    string remainday = string.Empty;
						    string sFrequency = string.Empty;
						    string sNameKo = string.Empty;
						    string sImage = string.Empty;
						    string sDrmYn =string.Empty;

						    // The first character of vod_code picks the branch. "E" reads the
						    // episode and program nodes; anything else reads the movie node and
						    // leaves programNm and sFrequency empty.
						    if (sVodCode.Substring(0, 1).Equals("E"))
						    {                               
							    sFrequency = value["episode"]["frequency"].ToString().Replace("\"", "");
							    sNameKo = value["episode"]["name"]["ko"].ToString().Replace("\"", "").Replace("\\", "").Replace("\"", "<TextBlock/>").Replace("\\", "");

							    //NULL 일경우 DRM_YN "N"
							    if (value["episode"]["drm_yn"] == null)
							    {
								    sDrmYn = "N";
							    }
							    else
							    {
								    sDrmYn = value["episode"]["drm_yn"].ToString().Replace("\"", "");
							    }
							    programNm = value["program"]["name"]["ko"].ToString().Replace("\"", "").Replace("\\", "");

							    //화질이미지   
							    foreach (dynamic images in value["episode"]["image"])
							    {
								    string vodCodeImage = images["code"].ToString().Replace("\"", "");

								    if (vodCodeImage.Equals("CAIE0700"))
								    {                          
									    sImage = images["url"].ToString().Replace("\"", "").Replace("\\", "");

									    sImage = string.Format("http://image.media.example/resize.php?u=http://image.media.example{0}&w=120", sImage);
								    }
								    else if (vodCodeImage.Equals("CAIE0200"))
								    {                                   
									    sImage = images["url"].ToString().Replace("\"", "").Replace("\\", "");

									    sImage = string.Format("http://image.media.example/resize.php?u=http://image.media.example{0}&w=120", sImage);
								    }
							    }
						    }
						    else
						    {                               
							    //NULL 일경우 DRM_YN "N"
							    if (value["movie"]["drm_yn"] == null)
							    {
								    sDrmYn = "N";
							    }
							    else
							    {
								    sDrmYn = value["movie"]["drm_yn"].ToString().Replace("\"", "");
							    }
							    sNameKo = value["movie"]["name"]["ko"].ToString().Replace("\"", "").Replace("\"", "<TextBlock/>").Replace("\\", "");

							    //화질이미지   
							    foreach (dynamic imagess in value["movie"]["image"])
							    {
								    string vodCodeImages = imagess["code"].ToString().Replace("\"", "");

								    if (vodCodeImages.Equals("CAIM0500"))
								    {                                       
									    sImage = imagess["url"].ToString().Replace("\"", "").Replace("\\", "");

									    sImage = string.Format("http://image.media.example/resize.php?u=http://image.media.example{0}&w=120", sImage);

								    }
								    else if (vodCodeImages.Equals("CAIM0800"))
								    {                                      
									    sImage = imagess["url"].ToString().Replace("\"", "").Replace("\\", "");

									    sImage = string.Format("http://image.media.example/resize.php?u=http://image.media.example{0}&w=120", sImage);
								    }
							    }
						    }

						    // frequency combines the values, so "3" and "Pilot" give "3화 - Pilot",
						    // and it is empty for movies. remainday is never assigned here, so
						    // REMAINDAY is always empty. drm_yn is true only for an exact "Y",
						    // while IsAdultYn is true for any value other than "N", including
						    // empty.
						    Deployment.Current.Dispatcher.BeginInvoke(delegate()
						    {
							    //PurchaseCollection에 항목 추가
							    mPurchaseCollection.Add(new ContentsList()
							    {
								    contentType = sVodCode.Substring(0, 1).ToString(),
								    //CONTENTID 콘텐츠 아이디
								    vod_code = sVodCode,
								    //ADULT_YN 성인유무
								    adult_yn = sAdultYn,
								    //NAME 프로그램명
								    name = programNm,
								    //FREQUENCY 회차정보
								    frequency = (string.IsNullOrEmpty(sFrequency) == true) ? "" : string.Format("{0}화 - {1}", sFrequency, sNameKo),
								    //NAME_KO 에피소드명
								    name_ko = sNameKo,
								    //REMAINDAY 남은기간
								    REMAINDAY = (string.IsNullOrEmpty(remainday) == true) ? "" : string.Format("스트리밍/다운로드 {0}일 남음", remainday),
								    //FILELOCATIONIMG 이미지
								    image = sImage,
								    //DRM_YN DRM콘텐츠유무
								    drm_yn = (sDrmYn.Equals("Y") == true) ? true : false,
								    //서브 타이틀
								    subject = (sVodCode.Substring(0, 1).ToString().Equals("E") == true) ? programNm : sNameKo,
								    //어덜트 유무
								    IsAdultYn = (sAdultYn.Equals("N") == true) ? false : true,
								    More = false,
								    unMore = true,
								    Height = 80,
							    });

							    //목록이 존재하면 목록 표시
							    LiveLstBox.Visibility = Visibility.Visible;
						    });
					    }
					    // This is queued after every item's addition, so it runs once the
					    // collection has been filled.
					    Deployment.Current.Dispatcher.BeginInvoke(delegate()
					    {
						    // The empty-list message is hidden because results arrived.
						    ucPlayComment.Visibility = Visibility.Collapsed;

						    //데이터 바인딩
						    if (LiveLstBox.ItemsSource == null) LiveLstBox.ItemsSource = mPurchaseCollection;

						    LiveListBoxZoneStackPanel();

						    // has_more "Y" allows another page to be fetched; any other value
						    // stops paging and sets pageNo back to 1 for the next search.
						    if (has_more.Equals("Y"))
						    {
							    mbContinueUCMore = true;
						    }
						    else
						    {
							    mbContinueUCMore = false;
							    pageNo = 1;
						    }

						    // Visibility is decided by the final item count, so a 200 response
						    // with no results hides the list.
						    if (mPurchaseCollection != null && mPurchaseCollection.Count > 0)
						    {
							    LiveLstBox.Visibility = Visibility.Visible;

						    }
						    else
						    {
							    LiveLstBox.Visibility = Visibility.Collapsed;
                            
						    }
                      
						    // If LiveListBoxZoneStackPanel returns null, it is called once more
						    // from a 1 ms timer, which stops itself on its first tick.
						    if (LiveListBoxZoneStackPanel() == null)
						    {

							    DispatcherTimer Timer = new DispatcherTimer();
							    Timer.Interval = TimeSpan.FromMilliseconds(1);
							    Timer.Tick += new EventHandler(delegate(object s, EventArgs e)
							    {
								    LiveListBoxZoneStackPanel();
								    Timer.Stop();
							    });
							    Timer.Start();
						    }

						    // After 100 ms the add button is switched to its completed state,
						    // pairing with the reset queued earlier. The timer stops after one
						    // tick.
						    DispatcherTimer Timers = new DispatcherTimer();
						    Timers.Interval = TimeSpan.FromMilliseconds(100);

						    Timers.Tick += new EventHandler(delegate(object s, EventArgs e)
						    {
							    OnZoneStackPanel("ComplectedAddButton");
							    Timers.Stop();
						    });
						    Timers.Start();


					    });

				    }
				    else
				    {
                        //TALROTOR 댓글 목록이 없으면 보이게하기
					    Deployment.Current.Dispatcher.BeginInvoke(delegate()
					    {
						    // For a non-200 status, the server's body.message is shown in
						    // ucPlayComment, which is a TextBlock, and the list is hidden.
						    ucPlayComment.Visibility = Visibility.Visible;

						    TextBlock txt			=	this.ucPlayComment;
						    txt.Text				=	list["body"]["message"].ToString().Replace("\"", "");

						    LiveLstBox.Visibility = Visibility.Collapsed;
					    });
				    }
			    }
			    catch (Exception)
			    {
				    // The warning is shown through the dispatcher because the catch runs on the
				    // response callback's thread, not the UI thread.
				    Deployment.Current.Dispatcher.BeginInvoke(delegate()
				    {
					    MessageBox.Show("인터넷 연결이 불안정합니다.");
				    });

			    }
		    }
    }
}
