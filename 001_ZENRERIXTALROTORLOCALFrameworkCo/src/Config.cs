/*
 * Holds the client's service settings, which are keys, fixed codes and endpoint URLs. All values
 * are set in the constructor, and its only input is the "device" entry in the Silverlight
 * site-level IsolatedStorageSettings, which chooses between two host sets: an empty value or "0"
 * selects one, and "1" selects the one marked for development. Seven API URLs are then built by
 * appending paths to TALROTOR_API_DOMAIN, so they follow whichever host set was chosen. Every
 * property has a public setter, but assigning TALROTOR_API_DOMAIN after construction does not
 * rebuild the URLs already derived from it.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    public class Config
    {
        /// <summary>
        /// Backing fields, one per property; none has an initializer, so the strings stay null and
        /// _mAccessDevice stays 0 until something assigns them.
        /// </summary>
        private int _mAccessDevice;
        private string _API_KEY;
        private string _SCREENCODE;
        private string _NETWORKCODE;
        private string _OSCODE;
        private string _TELECODE;
        private string _TALROTOR_TOKEN;
        private string _DRM_KEY;
        /// <summary>
        /// TALROTOR_DOMAIN
        /// </summary>
        private string _TALROTOR_DOMAIN;
        /// <summary>
        /// Base host for the seven derived API URLs; it is set only inside one of the two device
        /// branches.
        /// </summary>
        private string _TALROTOR_API_DOMAIN;
        private string _TALROTOR_DEVICE_REGIST_POP;
        private string _TALROTOR_DEV_DOMAIN;
        private string _PLAY_READY_URL;
        private string _SOURCE_NAME;
        /// <summary>
        /// This field and the next three, plus _LOGIN_ADDR, _DRM_ADDR and _DEVICE_REGIST_ADDR, are
        /// filled only by appending paths to _TALROTOR_API_DOMAIN.
        /// </summary>
        private string _INDIVIDUAL_PURCHASE_LIST;
        private string _PURCHASE_PACKAGE_LIST;
        private string _PURCHASE_PACKAGE_IN_CONTENT_LIST;
        private string _REALTIME_CONTENT_VIEWING_INFO;
        /// <summary>
        /// Set per device branch, like _MODEN_DEVICE_REGIST, _DEVICE_REGIST_POPUP,
        /// _MANUAL_SETUP_INFO, _TALROTOR_DEVICE_REGIST_POP and _TALROTOR_DEV_DOMAIN.
        /// </summary>
        private string _VIEWING_LOG;
        private string _MODEN_DEVICE_REGIST;
        private string _LOGIN_ADDR;
        private string _DRM_ADDR;
        private string _DEVICE_REGIST_ADDR;
        private string _DEVICE_REGIST_POPUP;
        private string _FACEBOOK_LOGIN_URL;
        private string _TWITTER_LOGIN_URL;
        private string _MANUAL_SETUP_INFO;
        private string _DOWNLOAD_PLAYER;
        private string _CRYPTOGRAPHY_KEY;
        private string _VERSION;

        /// <summary>
        /// 암호화 사용키
        /// </summary>
        public string CRYPTOGRAPHY_KEY
        {
            // Set once to a fixed string, whatever the device value is.
            get { return _CRYPTOGRAPHY_KEY; }
            set { _CRYPTOGRAPHY_KEY = value; }
        }

        /// <summary>
        ///  iptv 및 xap 플레이어 다운로드 URL
        /// </summary>
        public string DOWNLOAD_PLAYER
        {
            get { return _DOWNLOAD_PLAYER; }
            set { _DOWNLOAD_PLAYER = value; }
        }

        /// <summary>
        /// 자동 업데이트 관련 수동 세팅정보 설명 url
        /// </summary>
        public string MANUAL_SETUP_INFO
        {
            // Stays null when the stored device value is neither empty, "0" nor "1".
            get { return _MANUAL_SETUP_INFO; }
            set { _MANUAL_SETUP_INFO = value; }
        }

        /// <summary>
        /// 사용자 계정체계 트위터
        /// </summary>
        public string TWITTER_LOGIN_URL
        {
            get { return _TWITTER_LOGIN_URL; }
            set { _TWITTER_LOGIN_URL = value; }
        }

        /// <summary>
        /// 사용자 정보 체계 FACEBOOK
        /// </summary>
        public string FACEBOOK_LOGIN_URL
        {
            get { return _FACEBOOK_LOGIN_URL; }
            set { _FACEBOOK_LOGIN_URL = value; }
        }
        /// <summary>
        /// TV 로그인 시작 화면으로 방송국/IPTV 서비스 바로 이동할 수 있는 URL(타입3)
        /// </summary>
        public string DEVICE_REGIST_POPUP
        {
            // Comes from the chosen device branch, so it points at the same host set as
            // TALROTOR_DEVICE_REGIST_POP.
            get { return _DEVICE_REGIST_POPUP; }
            set { _DEVICE_REGIST_POPUP = value; }
        }
        /// <summary>
        /// 기기 등록(장치) API call url
        /// </summary>
        public string DEVICE_REGIST_ADDR
        {
            // Derived from TALROTOR_API_DOMAIN; a null domain leaves only the path part.
            get { return _DEVICE_REGIST_ADDR; }
            set { _DEVICE_REGIST_ADDR = value; }
        }
        /// <summary>
        /// DRM 인증 API call url
        /// </summary>
        public string DRM_ADDR
        {
            // Derived the same way as LOGIN_ADDR and DEVICE_REGIST_ADDR, so all three share one
            // host.
            get { return _DRM_ADDR; }
            set { _DRM_ADDR = value; }
        }
        /// <summary>
        /// 사용자 로그인 API call url
        /// </summary>
        public string LOGIN_ADDR
        {
            get { return _LOGIN_ADDR; }
            set { _LOGIN_ADDR = value; }
        }
        /// <summary>
        /// MODEN 인터페이스 api 사용시 장치등록 url
        /// </summary>
        public string MODEN_DEVICE_REGIST
        {
            get { return _MODEN_DEVICE_REGIST; }
            set { _MODEN_DEVICE_REGIST = value; }
        }
        /// <summary>
        /// 시청 기록 url
        /// </summary>
        public string VIEWING_LOG
        {
            // The two device branches give different hosts; nothing else changes this value.
            get { return _VIEWING_LOG; }
            set { _VIEWING_LOG = value; }
        }
        /// <summary>
        /// 실시간 시청기록 API call url
        /// </summary>
        public string REALTIME_CONTENT_VIEWING_INFO
        {
            // Built from TALROTOR_API_DOMAIN and not recomputed if that domain changes later.
            get { return _REALTIME_CONTENT_VIEWING_INFO; }
            set { _REALTIME_CONTENT_VIEWING_INFO = value; }
        }
        /// <summary>
        /// 나의 구매(단일/ 묶음) 목록 조회  API call url
        /// </summary>
        public string PURCHASE_PACKAGE_IN_CONTENT_LIST
        {
            get { return _PURCHASE_PACKAGE_IN_CONTENT_LIST; }
            set { _PURCHASE_PACKAGE_IN_CONTENT_LIST = value; }
        }
        /// <summary>
        /// 상품 리스트(구매 가능 또는 구독중인) 목록 조회 API call url
        /// </summary>
        public string PURCHASE_PACKAGE_LIST
        {
            get { return _PURCHASE_PACKAGE_LIST; }
            set { _PURCHASE_PACKAGE_LIST = value; }
        }

        /// <summary>
        /// 나의 구매(단일/ 묶음) 목록 조회 API call url
        /// </summary>
        public string INDIVIDUAL_PURCHASE_LIST
        {
            // Derived from the API domain at construction only.
            get { return _INDIVIDUAL_PURCHASE_LIST; }
            set { _INDIVIDUAL_PURCHASE_LIST = value; }
        }

        /// <summary>
        /// 이 앱의 출저가 어디 인가
        /// </summary>
        public string SOURCE_NAME
        {
            get { return _SOURCE_NAME; }
            set { _SOURCE_NAME = value; }
        }

        /// <summary>
        /// DRM PlayReady 라이센스 서버
        /// </summary>
        public string PLAY_READY_URL
        {
            get { return _PLAY_READY_URL; }
            set { _PLAY_READY_URL = value; }
        }
        /// <summary>
        ///  v4 talrotor 개발용 기본 도메인
        /// </summary>
        public string TALROTOR_DEV_DOMAIN
        {
            get { return _TALROTOR_DEV_DOMAIN; }
            set { _TALROTOR_DEV_DOMAIN = value; }
        }
        /// <summary>
        ///  api key 포함된 Url
        /// </summary>
        public string TALROTOR_DEVICE_REGIST_POP
        {
            get { return _TALROTOR_DEVICE_REGIST_POP; }
            set { _TALROTOR_DEVICE_REGIST_POP = value; }
        }

        /// <summary>
        /// API call 에 필요한 도메인
        /// </summary>
        public string TALROTOR_API_DOMAIN
        {
            // Assigning this after construction leaves the seven derived URLs pointing at the old
            // host.
            get { return _TALROTOR_API_DOMAIN; }
            set { _TALROTOR_API_DOMAIN = value; }
        }

        /// <summary>
        /// TALROTOR 다시보기
        /// </summary>
        public string TALROTOR_DOMAIN
        {
            get { return _TALROTOR_DOMAIN; }
            set { _TALROTOR_DOMAIN = value; }
        }
        /// <summary>
        /// 실시간 scheam 인증에 필요한 DRM_KEY
        /// </summary>
        public string DRM_KEY
        {
            get { return _DRM_KEY; }
            set { _DRM_KEY = value; }
        }
        /// <summary>
        /// TALROTOR_TOKEN
        /// </summary>
        public string TALROTOR_TOKEN
        {
            get { return _TALROTOR_TOKEN; }
            set { _TALROTOR_TOKEN = value; }
        }
        /// <summary>
        /// XAP SERVICE 
        /// </summary>
        public string TELECODE
        {
            get { return _TELECODE; }
            set { _TELECODE = value; }
        }
        /// <summary>
        /// OSCODE, NETWORKCODE, SCREENCODE and TELECODE hold fixed strings that this class stores
        /// without parsing them.
        /// </summary>
        public string OSCODE
        {
            get { return _OSCODE; }
            set { _OSCODE = value; }
        }
        public string NETWORKCODE
        {
            get { return _NETWORKCODE; }
            set { _NETWORKCODE = value; }
        }
        public string SCREENCODE
        {
            get { return _SCREENCODE; }
            set { _SCREENCODE = value; }
        }
        public string API_KEY
        {
            get { return _API_KEY; }
            set { _API_KEY = value; }
        }
        public string VERSION
        {
            get { return _VERSION; }
            set { _VERSION = value; }
        }
        /// <summary>
        /// The constructor never assigns this, so it is 0 unless a caller sets it.
        /// </summary>
        public int mAccessDevice
        {
            get { return _mAccessDevice; }
            set { _mAccessDevice = value; }
        }

        /// <summary>
        /// The fixed values are assigned first, then the device branches run, and the derived URLs
        /// are built last, because they read the domain that the branches set.
        /// </summary>
        public Config()
        {
            // Reads the site-wide store rather than the per-application one, so every app from the
            // same site sees the same "device" entry.
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            // These values are the same for every device setting.
            this.VERSION = "1.0.0.2";
            this.API_KEY = "YOUR_API_KEY";
            this.SCREENCODE = "CSSD0100";
            this.NETWORKCODE = "CSND0900";
            this.OSCODE = "CSOD0900";
            this.TELECODE = "CSCD0900";
            this.TALROTOR_TOKEN = "YOUR_ACCESS_TOKEN";
            this.DRM_KEY = "YOUR_DRM_KEY";
            this.TALROTOR_DOMAIN = "http://www.vod.example";
            this.PLAY_READY_URL = @"http://playready.drmkeyserver.com/playready/rightsmanager.asmx";
            this.SOURCE_NAME = "ZENRERIX.TALROTOR.LOCAL.MediaPlayer.xap";
            this.FACEBOOK_LOGIN_URL = @"http://user.vod.example/oauth/oauthLogin.talrotor?target=facebook&from=pc&rtUrl=localapp";
            this.TWITTER_LOGIN_URL = @"http://user.vod.example/oauth/oauthLogin.talrotor?target=twitter&from=pc&rtUrl=localapp";
            this.DOWNLOAD_PLAYER = @"http://www.vod.example/download/player.do";
            this.CRYPTOGRAPHY_KEY = "YOUR_CRYPTOGRAPHY_KEY";
            // The comparison uses the string form, so a stored integer 0 also matches "0"; a null
            // value makes ToString throw, and the constructor then fails.
            if (site["device"].ToString() == "" || site["device"].ToString() == "0")
            {
                this.TALROTOR_API_DOMAIN = "https://api.vod.example";
                this.TALROTOR_DEVICE_REGIST_POP = "https://user.vod.example";
                this.TALROTOR_DEV_DOMAIN = "http://www.vod.example";
                this.VIEWING_LOG = @"http://log.vod.example/v1/watch";       //빅스 로그
                this.MODEN_DEVICE_REGIST = "http://www.vod.example/user/device/regist.do";   //moden 인터페이스 등록조회 api url
                this.DEVICE_REGIST_POPUP = @"http://user.vod.example/user/device/regist.talrotor";
                this.MANUAL_SETUP_INFO = @"http://www.vod.example/public_v4/portal/xap/update/ManualSetupInfo.txt";
            }
            // This is a separate if, not an else; since the two conditions exclude each other, the
            // result is the same. A value such as "2" matches neither, so all seven branch fields
            // stay null.
            if (site["device"].ToString() == "1")
            {//개발용
                this.TALROTOR_API_DOMAIN = "http://apidev.vod.example";
                this.TALROTOR_DEVICE_REGIST_POP = "http://userdev.vod.example";
                this.TALROTOR_DEV_DOMAIN = "http://v4dev.vod.example";   
                this.VIEWING_LOG = @"http://logdev.vod.example/v1/watch";       //빅스 로그
                this.MODEN_DEVICE_REGIST = "http://v4dev.vod.example/user/device/regist.do";   //moden 인터페이스 등록조회 api url
                this.DEVICE_REGIST_POPUP = @"http://userdev.vod.example/user/device/regist.talrotor";
                this.MANUAL_SETUP_INFO = @"http://v4dev.vod.example/public_v4/portal/xap/update/ManualSetupInfo.txt";
            }

            // With a null API domain, String.Format inserts an empty string, so this gives just
            // "/v1/media/my/contents"; with "1" stored, each derived URL uses the development API
            // host.
            this.INDIVIDUAL_PURCHASE_LIST = String.Format("{0}/v1/media/my/contents", this.TALROTOR_API_DOMAIN);
            this.PURCHASE_PACKAGE_LIST = String.Format("{0}/v1/user/purchase/products/servicepackage", this.TALROTOR_API_DOMAIN);
            this.PURCHASE_PACKAGE_IN_CONTENT_LIST = String.Format("{0}/v1/media/my/package/vods", this.TALROTOR_API_DOMAIN);
            this.REALTIME_CONTENT_VIEWING_INFO = String.Format("{0}/v1/media/stream/info", this.TALROTOR_API_DOMAIN);
            this.LOGIN_ADDR = String.Format("{0}/v1/user/login", this.TALROTOR_API_DOMAIN);
            this.DRM_ADDR = String.Format("{0}/v1/media/stream/drm/info", this.TALROTOR_API_DOMAIN);
            // The derived URLs are never rebuilt after this point.
            this.DEVICE_REGIST_ADDR = String.Format("{0}/v1/user/device/regist", this.TALROTOR_API_DOMAIN);
        }


    }
}
