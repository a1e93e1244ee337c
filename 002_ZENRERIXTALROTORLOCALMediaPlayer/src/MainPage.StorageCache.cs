/*
 * Serves media requests from local files to the Smooth Streaming player by acting as its cache:
 * nothing is persisted, and each retrieve is answered from a PIFFSplitter or DashConverter rather
 * than the network. BeginRetrieve only records the request's canonical URL and completes at once.
 * EndRetrieve then turns that URL into a file name and, according to contentType, returns manifest
 * text or a fragment stream as a 200 response, or a 404. A manifest request has to come first,
 * because it creates the splitter or converter that later fragment requests read from.
 * CacheAsyncResult carries the URL between the two calls.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq.Expressions;
using System.Net;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Browser;

using System.Json;

using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu;
using Microsoft.Web.Media.SmoothStreaming;

using GalnoTra;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;

using ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI;


namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        public partial class INI_StorageCache : ISmoothStreamingCache
        {
            /// <summary>
            /// Kind of source being played. EndRetrieve handles only PIFF and DASH, so any other
            /// value, including the default Unkonwn, gives Not Found for every request.
            /// </summary>
            public enum ContentType
            {
                Unkonwn,
                SSM,
                PIFF,
                DASH,
                HLS
            }
            public ContentType contentType = ContentType.Unkonwn;
            /// <summary>
            /// Replaced by PlayerSetSource on each ismv or mp4 manifest request and read by all
            /// following PIFF fragment requests.
            /// </summary>
            public PIFFSplitter mpiffSplitter = null;
            /// <summary>
            /// Created anew on each mpd request; DASH fragment requests read from the latest
            /// instance.
            /// </summary>
            DashConverter dashConverter = null;
            private MainPage mMainPage = null;

            public INI_StorageCache(MainPage mainPage)
            {
                mMainPage = mainPage;
            }
            
            
            public void OpenMedia(Uri manifestUri)
            {
            }

            public void CloseMedia(Uri manifestUri)
            {
            }

            /// <summary>
            /// Completes at once with a null result and stores nothing from the response.
            /// </summary>
            public IAsyncResult BeginPersist(CacheRequest request, CacheResponse response, AsyncCallback callback, object state)
            {
                state = false;
                CacheAsyncResult result = new CacheAsyncResult();
                result.Complete(null, true);
                return result;
            }

            /// <summary>
            /// The wait returns immediately because BeginPersist already signaled the handle, and
            /// the result is always false.
            /// </summary>
            public bool EndPersist(IAsyncResult ar)
            {
                ar.AsyncWaitHandle.WaitOne();

                if (((CacheAsyncResult)ar).Result != null)
                {
                }
                return false;
            }

            /// <summary>
            /// Only saves the canonical URL; the response itself is built later in EndRetrieve, on
            /// the thread that calls it.
            /// </summary>
            public IAsyncResult BeginRetrieve(CacheRequest request, AsyncCallback callback, object state)
            {
                CacheResponse response = null;
                CacheAsyncResult result = new CacheAsyncResult();
                result.strUrl = request.CanonicalUri.ToString();
                result.Complete(response, true);
                return result;
            }

            public CacheResponse EndRetrieve(IAsyncResult ar)
            {
                ar.AsyncWaitHandle.WaitOne();
                CacheResponse response = null;
                // Local files are read only when the application runs with elevated permissions;
                // otherwise every request gets Not Found.
                if (Application.Current.HasElevatedPermissions)
                {
                    Uri url = new Uri(((CacheAsyncResult)ar).strUrl);
                    string urlfilename = null;
                    if (url.Scheme.Equals("http"))
                        urlfilename = url.AbsoluteUri;
                    else
                        urlfilename = url.AbsolutePath;
                    try
                    {
                        long startTimestamp = DateTime.Now.Ticks;
                        switch (contentType)
                        {
                            case ContentType.PIFF:
                                // A name ending in ismv or mp4, checked case-insensitively, is the
                                // manifest request. The file gets a new splitter, and its manifest
                                // text is returned UTF-8 encoded in a memory stream. Any other
                                // name is treated as a fragment request.
                                if (urlfilename.EndsWith("ismv", StringComparison.OrdinalIgnoreCase)
                                    || urlfilename.EndsWith("mp4", StringComparison.OrdinalIgnoreCase))
                                {
                                    PlayerSetSource(urlfilename);
                                    string manifest = mpiffSplitter.GetManifest();
                                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(manifest));
                                    response = new CacheResponse(0, null, null, ms, HttpStatusCode.OK, HttpStatusCode.OK.ToString(), DateTime.Now, true);
                                }
                                else
                                {
                                    // Depends on mpiffSplitter from an earlier manifest request.
                                    // If there was none, the null reference throws and the catch
                                    // below turns the request into Not Found.
                                    Stream fragment = mpiffSplitter.GetFragment(urlfilename);
                                    response = new CacheResponse(0, null, null, fragment, HttpStatusCode.OK, HttpStatusCode.OK.ToString(), DateTime.Now, true);
                                }
                                break;
                            case ContentType.DASH:
                                // An mpd name opens a fresh converter and returns its manifest.
                                // Any other name is read as a fragment from the converter built by
                                // the last mpd request.
                                if (urlfilename.EndsWith("mpd", StringComparison.OrdinalIgnoreCase))
                                {
                                    dashConverter = new DashConverter();
                                    dashConverter.SetSource(urlfilename);

                                    string manifest = dashConverter.GetManifest();
                                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(manifest));
                                    response = new CacheResponse(0, null, null, ms, HttpStatusCode.OK, HttpStatusCode.OK.ToString(), DateTime.Now, true);
                                }
                                else
                                {
                                    Stream fragment = dashConverter.GetFragment(urlfilename);
                                    response = new CacheResponse(0, null, null, fragment, HttpStatusCode.OK, HttpStatusCode.OK.ToString(), DateTime.Now, true);
                                }
                                break;

                        }

                        long endTimestamp = DateTime.Now.Ticks;
                        TimeSpan Timestamp = new TimeSpan(endTimestamp - startTimestamp);
                        string log = string.Format("{0} : {1} ms", urlfilename, Timestamp.TotalMilliseconds);
                    }
                    catch (Exception)
                    {
                        // Any failure, from opening the file to reading a fragment, is reported
                        // through errorDelegate and then answered as Not Found.
                        errorDelegate("Error");
                        response = null;
                    }


                    // A null response here means either the content type had no case in the switch
                    // or an exception was caught.
                    if (response != null)
                        return response;
                    else
                        return response = new CacheResponse(0, null, null, null, HttpStatusCode.NotFound, "Not Found", DateTime.Now, true);
                }
                else
                    return response = new CacheResponse(0, null, null, null, HttpStatusCode.NotFound, "Not Found", DateTime.Now, true);
            }

            /// <summary>
            /// Drops this cache's reference to the splitter. PIFF fragment requests then end in Not
            /// Found until the next manifest request creates a new one.
            /// </summary>
            public void DestroyPlayFileStream()
            {
                if (mpiffSplitter != null)
                {
                    mpiffSplitter = null;
                }
            }

            /// <summary>
            /// The name is URL-decoded first, so %20 becomes a space again. SetSource runs before
            /// the page's DestroyPlayFileStream and before mpiffSplitter is replaced. As a result,
            /// a SetSource that throws leaves the previous splitter in place.
            /// </summary>
            private void PlayerSetSource(string filename)
            {
                PIFFSplitter mp4 = new PIFFSplitter();
                mp4.SetSource(HttpUtility.UrlDecode(filename));
                mMainPage.DestroyPlayFileStream();
                mpiffSplitter = mp4;
            }
        }
        /// <summary>
        /// Minimal IAsyncResult for the synchronous cache calls. Complete stores the result and
        /// signals a manual-reset event, which stays signaled, so every later WaitOne returns at
        /// once.
        /// </summary>
        public class CacheAsyncResult : IAsyncResult
        {
            /// <summary>
            /// Set by BeginRetrieve and read back in EndRetrieve to choose the file or fragment to
            /// serve.
            /// </summary>
            public string strUrl { get; set; }
            private ManualResetEvent _completeEvent = new ManualResetEvent(false);
            private AsyncCallback _callback;

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return _completeEvent; } }
            public bool CompletedSynchronously { get; private set; }
            public bool IsCompleted { get; private set; }
            public object Result { get; private set; }
            internal TimeSpan Timestamp { get; private set; }

            public void Complete(object result, bool completedSynchronously)
            {
                Result = result;
                CompletedSynchronously = completedSynchronously;
                IsCompleted = true;
                _completeEvent.Set();
            }
        }
    }
}
