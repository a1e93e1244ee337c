using System;
using System.Windows;
using System.Windows.Controls;
using ZENRERIX.TALROTOR.LOCAL.MediaPlayer;

namespace ZoneListBox
{
    /// <summary>
    /// Items panel of the purchased-titles list. It tells the page when the list is scrolled to its
    /// end, where the page shows the button that loads the next page ("ShowAddButton"), and when
    /// it is scrolled away again ("HideAddButton"). Offsets are in items, as in any
    /// VirtualizingStackPanel.
    /// </summary>
    public class ZoneStackPanel : VirtualizingStackPanel
    {
        /// <summary>
        /// Height of the row that holds the add button.
        /// </summary>
        public double mAddButtonHeight = 30;

        /// <summary>
        /// Set once the end was reached; the page clears it to let the end be reported again.
        /// </summary>
        public bool mbEndOfScroll = false;

        private MainPage mMainPage = null;

        public ZoneStackPanel()
        {
            LayoutUpdated += OnLayoutUpdated;
        }

        public void Init(MainPage mainPage)
        {
            mMainPage = mainPage;
        }

        /// <summary>
        /// The add button's height in items of the first shown item's height; 0 with no items.
        /// </summary>
        public double ComputeTopItemMargin()
        {
            if (Children.Count == 0 || Children[0].RenderSize.Height <= 0)
            {
                return 0;
            }
            return mAddButtonHeight / Children[0].RenderSize.Height;
        }

        /// <summary>
        /// Back to the top, with the end not yet reached; used when another package is chosen.
        /// </summary>
        public void Reset()
        {
            mbEndOfScroll = false;
            SetVerticalOffset(0);
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (mMainPage == null || ExtentHeight <= ViewportHeight)
            {
                return;
            }
            if (VerticalOffset + ViewportHeight >= ExtentHeight && !mbEndOfScroll)
            {
                mbEndOfScroll = true;
                mMainPage.OnZoneStackPanel("EndOfScroll");
                mMainPage.OnZoneStackPanel("ShowAddButton");
            }
            // Showing the button narrows the viewport by less than an item and the button's
            // height, so only a scroll further up than that hides it again.
            else if (mbEndOfScroll && VerticalOffset + ViewportHeight + ComputeTopItemMargin() + 1 < ExtentHeight)
            {
                mbEndOfScroll = false;
                mMainPage.OnZoneStackPanel("HideAddButton");
            }
        }
    }
}
