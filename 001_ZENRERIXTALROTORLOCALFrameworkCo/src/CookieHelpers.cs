using System.IO.IsolatedStorage;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    public static class CookieHelpers
    {
        /// <summary>
        /// Drops the stored login cookies that GatewayLegacy.GetCookieInfo reads.
        /// </summary>
        public static void ClearCookie()
        {
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            if (site.Contains("CookieExCookies"))
            {
                site.Remove("CookieExCookies");
            }
        }
    }
}
