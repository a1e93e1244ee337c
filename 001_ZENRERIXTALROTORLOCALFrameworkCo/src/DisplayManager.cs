using System;
using System.Windows;
using System.Windows.Interop;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// The out-of-browser window's state: full screen, maximized, minimized or normal, and
    /// top-most. LoadDisplays must run first; after it, each change of full screen or window state
    /// is reported to the status callback as "FullScreen", "Maximized", "Minimized" or "Normal".
    /// </summary>
    public static class DisplayManager
    {
        public delegate string DelegateOnChangeDisplayStatus(string sStatus);

        private static Window mainWindow;
        private static Content hostContent;
        private static DelegateOnChangeDisplayStatus onChangeDisplayStatus;
        private static WindowState lastWindowState;

        public static void LoadDisplays(Window window, Content content, DelegateOnChangeDisplayStatus onChange)
        {
            mainWindow = window;
            hostContent = content;
            onChangeDisplayStatus = onChange;
            lastWindowState = window.WindowState;

            content.FullScreenChanged += (s, e) =>
            {
                ChangeDisplayStatus(content.IsFullScreen ? "FullScreen" : mainWindow.WindowState.ToString());
            };
            // A window has no state event of its own; maximizing, minimizing and restoring all
            // resize the content.
            content.Resized += (s, e) =>
            {
                if (mainWindow.WindowState != lastWindowState)
                {
                    lastWindowState = mainWindow.WindowState;
                    ChangeDisplayStatus(lastWindowState.ToString());
                }
            };
        }

        public static bool IsFullScreen
        {
            get { return hostContent.IsFullScreen; }
            set { hostContent.IsFullScreen = value; }
        }

        public static WindowState WindowState
        {
            get { return mainWindow.WindowState; }
        }

        public static void OnTopMost()
        {
            mainWindow.TopMost = true;
        }

        public static void OnUnTopMost()
        {
            mainWindow.TopMost = false;
        }

        public static void OnMinimize()
        {
            mainWindow.WindowState = WindowState.Minimized;
        }

        public static void OnMaximize()
        {
            mainWindow.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Leaves full screen as well as a maximized or minimized state.
        /// </summary>
        public static void OnNormalmize()
        {
            if (hostContent.IsFullScreen)
            {
                hostContent.IsFullScreen = false;
            }
            mainWindow.WindowState = WindowState.Normal;
        }

        private static void ChangeDisplayStatus(string status)
        {
            if (onChangeDisplayStatus != null)
            {
                onChangeDisplayStatus(status);
            }
        }
    }
}
