using System;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media
{
    /// <summary>
    /// A timeline marker read from outside the media: the player adds the enabled ones to its
    /// markers.
    /// </summary>
    public class MarkerData
    {
        public Boolean Enabled { get; set; }
        public String Text { get; set; }
        public TimeSpan Time { get; set; }
        public String Type { get; set; }
    }
}
