using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Text;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// Request parameters and login cookies shared by every call to the service API.
    /// </summary>
    public class GatewayLegacy
    {
        /// <summary>
        /// Site setting that holds the login cookies as "name=value|name=value|...".
        /// </summary>
        private const string COOKIE_KEY = "CookieExCookies";

        private Config config = new Config();

        /// <summary>
        /// A new dictionary for each request, holding the client codes that every request carries.
        /// Callers add their own keys to it, so none of theirs may be here.
        /// </summary>
        public Dictionary<string, string> SetCommonParameter()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("apiKey", config.API_KEY);
            parameters.Add("screenCode", config.SCREENCODE);
            parameters.Add("networkCode", config.NETWORKCODE);
            parameters.Add("osCode", config.OSCODE);
            parameters.Add("teleCode", config.TELECODE);
            return parameters;
        }

        /// <summary>
        /// Joins the parameters as "key=value&amp;key=value" in the dictionary's order. Values are
        /// written as given; callers encode those that need it.
        /// </summary>
        public string GetParameterResult(Dictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                if (builder.Length > 0)
                {
                    builder.Append("&");
                }
                builder.AppendFormat("{0}={1}", pair.Key, pair.Value);
            }
            return builder.ToString();
        }

        /// <summary>
        /// One entry per stored login cookie, split at the first '=' of each "name=value". Null
        /// when no login cookies are stored, which callers read as logged out.
        /// </summary>
        public Dictionary<string, string> GetCookieInfo()
        {
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            string stored = site.Contains(COOKIE_KEY) ? site[COOKIE_KEY] as string : null;
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }

            Dictionary<string, string> cookies = new Dictionary<string, string>();
            foreach (string cookie in stored.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = cookie.IndexOf('=');
                if (separator > 0)
                {
                    cookies[cookie.Substring(0, separator)] = cookie.Substring(separator + 1);
                }
            }
            return cookies;
        }
    }
}
