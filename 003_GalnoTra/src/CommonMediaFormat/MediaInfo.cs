/*
 * Describes the media of one representation. The base class carries the kind, fourcc, mime type
 * and codec setup bytes, and the audio, video and text subclasses add their own fields. BoxParser
 * fills these from sample entries.
 */
using System;

namespace CommonMediaFormat
{   
    public class MediaInfo
    {        
        public MediaType type;
        public UInt32 fourcc;
        public string mimetype;
        /// <summary>
        /// For audio, two bytes built from the sample-rate and channel indexes; for video, the
        /// bytes of the avcC box.
        /// </summary>
        public byte[] codecData;

        public MediaInfo()
        {            
        }
    }

    public class AudioInfo : MediaInfo
    {
        public UInt32 sampleRate;
        public UInt32 channelCount;
        public UInt32 bitPerSample = 16;
        public UInt32 packetSize = 4;
        public UInt32 audioTag = 0xff;
        
        public AudioInfo()
        {            
        }
    }

    public class VideoInfo : MediaInfo
    {
        public UInt32 width;
        public UInt32 height;

        public VideoInfo()
        {            
        }
    }

    public class TextInfo : MediaInfo
    {        
        public TextInfo()
        {            
        }
    }
}
