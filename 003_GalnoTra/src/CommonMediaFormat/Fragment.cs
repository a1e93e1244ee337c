/*
 * Holds one fragment's start time, duration and byte offset, which BoxParser fills from tfra
 * entries, and the uri and "first-last" byte range that GetFragment reads.
 */
using System;

namespace CommonMediaFormat
{
    public class Fragment
    {
        public Fragment()
        {
        }
       
        public UInt64 duration = 0;
        public UInt64 start = 0;
        public UInt64 offset = 0;
        public string uri = null;
        public string range = null;

    }
}
