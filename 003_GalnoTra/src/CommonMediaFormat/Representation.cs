using System;
using System.Collections.Generic;

namespace CommonMediaFormat
{
    /// <summary>
    /// One encoding of a stream: its bitrate, its codec description and its chunks.
    /// </summary>
    public class Representation
    {
        public Representation()
        {
        }

        public UInt32 bitrate = 0;
        public MediaInfo mediaInfo = null;
        public List<Fragment> fragments = new List<Fragment>();
    }
}
