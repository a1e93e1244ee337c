using System.Runtime.InteropServices;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    public static class CookieHelpers
    {
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        /// <summary>
        /// Expires the browser's _talrotor_token cookies that MainPage.OnDeviceOpenPopup sets for the
        /// dev and API domains. The stored login (CookieExCookies) is left to MainPage.OnLogOut.
        /// </summary>
        public static void ClearCookie()
        {
            Config config = new Config();
            string expired = "; expires=Thu, 01-Jan-1970 00:00:00 GMT";
            InternetSetCookie(config.TALROTOR_DEV_DOMAIN, "_talrotor_token", expired);
            InternetSetCookie(config.TALROTOR_API_DOMAIN, "_talrotor_token", expired);
        }
    }
}
