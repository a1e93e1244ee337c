using System;
using System.Collections.Generic;

namespace CommonMediaFormat
{
    /// <summary>
    /// One track. type is the hdlr handler fourcc (vide or soun), and duration is in units of
    /// timescale.
    /// </summary>
    public class Stream
    {
        public Stream()
        {
        }

        public UInt32 id = 0;
        public UInt32 type = 0;
        public UInt64 duration = 0;
        public UInt64 timescale = 0;
        public string language = null;
        public string name = null;
        public List<Representation> representations = new List<Representation>();
    }
}
