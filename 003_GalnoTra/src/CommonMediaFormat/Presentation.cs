using System;
using System.Collections.Generic;

namespace CommonMediaFormat
{
    /// <summary>
    /// A whole source as the parsers read it: duration is in units of timescale, and rmheader is
    /// the protection header data of systemId when isEncrypted is set.
    /// </summary>
    public class Presentation
    {
        public Presentation()
        {
        }

        public UInt64 duration = 0;
        public UInt64 timescale = 0;
        public bool isEncrypted = false;
        public Guid systemId = Guid.Empty;
        public byte[] rmheader = null;
        public List<Stream> streams = new List<Stream>();
    }
}
