// Stand-in for Silverlight's System.IO.IsolatedStorage.IsolatedStorageSettings, which exists
// only in the Silverlight runtime. It is compiled into the net48 build of the framework library
// (001) alone; the player's Silverlight build uses the real class. Only the members that the
// project's code calls are here, and the values live in memory for the life of the process.
using System.Collections.Generic;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static readonly IsolatedStorageSettings site = new IsolatedStorageSettings();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings SiteSettings
        {
            get { return site; }
        }

        /// <summary>
        /// Reading a key that was never stored throws KeyNotFoundException; writing stores or
        /// replaces it.
        /// </summary>
        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Throws ArgumentException when the key is already stored.
        /// </summary>
        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }
    }
}
