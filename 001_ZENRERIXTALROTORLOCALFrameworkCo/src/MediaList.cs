using System;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// A media file in the player's download list: a CustomerMedia with its place in the folder
    /// listing, the title shown and whether it plays through DRM.
    /// </summary>
    public class MediaList : CustomerMedia
    {
        public MediaList()
            : base(null, null, null)
        {
        }

        public Int32 FileIndex { get; set; }
        public String TitleName { get; set; }
        public Boolean IsDrmable { get; set; }
        public Boolean IsNonable { get; set; }
    }
}
