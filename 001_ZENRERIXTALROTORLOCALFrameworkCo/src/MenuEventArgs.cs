using System;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core
{
    /// <summary>
    /// Carries the Tag of the menu item that was chosen.
    /// </summary>
    public class MenuEventArgs : EventArgs
    {
        public MenuEventArgs(object tag)
        {
            Tag = tag;
        }

        public object Tag { get; private set; }
    }
}
