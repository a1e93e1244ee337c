using System;
using System.IO.IsolatedStorage;
using System.Json;
using System.Windows;
using System.Windows.Media;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// Visual-tree searches, the installation's device id and a JSON key check for the player.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The element itself or its nearest visual ancestor of the given type; null for a null
        /// element or when no ancestor has that type.
        /// </summary>
        public static DependencyObject FindVisualAncestorByType(FrameworkElement element, Type type)
        {
            DependencyObject current = element;
            while (current != null && !type.IsInstanceOfType(current))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current;
        }

        /// <summary>
        /// The first visual descendant, depth first, whose Name is name; null when there is none.
        /// </summary>
        public static FrameworkElement FindVisualDescendantByName(DependencyObject element, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                FrameworkElement named = child as FrameworkElement;
                if (named != null && named.Name == name)
                {
                    return named;
                }
                FrameworkElement found = FindVisualDescendantByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first visual descendant, depth first, of the given type; null when there is none.
        /// </summary>
        public static DependencyObject FindVisualDescendantByType(DependencyObject element, Type type)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (type.IsInstanceOfType(child))
                {
                    return child;
                }
                DependencyObject found = FindVisualDescendantByType(child, type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// An id made once for this installation and kept in the site settings, so every later
        /// call, in this run or the next, returns the same value.
        /// </summary>
        public static string GetDeviceID()
        {
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            if (!site.Contains("deviceId"))
            {
                site.Add("deviceId", Guid.NewGuid().ToString("N"));
            }
            return site["deviceId"].ToString();
        }

        /// <summary>
        /// True when json is an object holding key with a value other than JSON null.
        /// </summary>
        public static bool JsonKeyNullCheck(JsonValue json, string key)
        {
            JsonObject item = json as JsonObject;
            return item != null && item.ContainsKey(key) && item[key] != null;
        }
    }
}
