/*
 * Reads ISO base media boxes from a stream into a tree and maps that tree onto a Presentation.
 * Parse walks sibling boxes between two offsets, recursing into boxes that have children and
 * hanging each box under a shared root, which Find searches and Apply reads. Apply uses only the
 * top-level moov and mfra boxes: movie header and protection data go to the presentation, each
 * trak becomes a stream with one representation per stsd, and each tfra adds fragments to streams
 * already built. Parse must run before Find or Apply, and tfra entries reach only the streams of a
 * moov that comes earlier at the top level.
 */
using System;
using System.Linq;

using System.IO;
using System.Text;

using CommonMediaFormat;

namespace GalnoTra
{
    public class BoxParser
    {
        public BoxParser()
        {
        }

        /// <summary>
        /// Reads the big-endian 32-bit size and the type at offset, leaving the stream just past
        /// them. Size 1 means a 64-bit size follows the type, and size 0 is refused with
        /// FormatException. For example, bytes 00 00 00 18 give size 24, which counts the whole box
        /// including this header. Errors are printed and rethrown.
        /// </summary>
        public static void ParseHeader(System.IO.Stream stream, ulong offset, ref ulong size, ref uint type)
        {            
            try {
                offset = (ulong)stream.Seek((long)offset, SeekOrigin.Begin);
                UInt64 size32 = TalreDex.ReadUInt32(stream);
                UInt32 type32 = TalreDex.ReadUInt32(stream);

                if (size32 == 1) {
                    size32 = TalreDex.ReadUInt64(stream);
                }
                if (size32 == 0) {
                    throw new FormatException("Malformed file format.");
                }
                size = size32;
                type = type32;

            } 
            catch(Exception e) {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Boxes from repeated calls are appended to the same root. A box whose type equals skip
        /// stops parsing at its level, and with the default of 0 a box typed 0 stops it.
        /// </summary>
        public void Parse(System.IO.Stream stream, ulong start, ulong end, uint skip = 0)
        {
            ParseInternal(stream, start, end, root, skip);
        }

        /// <summary>
        /// Searches the whole parsed tree depth-first and returns null when no box has the type.
        /// </summary>
        public Box Find(UInt32 type)
        {
            return FindInternal(type, root);
        }

        public void Apply(Presentation presentation)
        {
            ApplyInternal(presentation);
        }
        
        /// <summary>
        /// Walks consecutive boxes at one level until offset reaches end. Children are read from
        /// wherever the stream sits after the box's own properties, up to the box's end. The next
        /// sibling starts at offset + size, whatever the properties consumed. For example, a
        /// 100-byte box at 40 whose properties end at 56 has its children parsed from 56 to 140,
        /// and its next sibling is read at 140.
        /// </summary>
        private void ParseInternal(System.IO.Stream stream, ulong start, ulong end, Box parent, UInt32 skip)
        {
            try {
                ulong offset = start;
                while (offset < end) {
                    UInt64 size = 0;
                    UInt32 type = 0;
                    ParseHeader(stream, offset, ref size, ref type);

                    // This ends only the current level: the skip box and its later siblings are
                    // not added, while the enclosing level goes on with its next box.
                    if (type == skip) {
                        break;
                    }

                    Box box = Box.CreateBox(type, size, offset);
                    showBox(box);
                    // Full boxes run ParseBasicProperties before ParseProperties, both reading on
                    // from the stream's current position.
                    if (box.isFullBox) {
                        ((FullBox)box).ParseBasicProperties(stream);
                    }
                    box.ParseProperties(stream);
                                                  
                    if (box.hasChild) {
                        ParseInternal(stream, (ulong)stream.Position, offset + size, box, skip);  
                    }

                    // Siblings are appended in file order, and ApplyInternal follows that order
                    // when tfra looks up streams.
                    parent.children.Add(box);                    
                    offset = offset + size;
                }
            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// Top-level boxes other than moov and mfra are printed and passed over.
        /// </summary>
        private void ApplyInternal(Presentation presentation)
        {   
            try {
                foreach (Box box in root.children) {                    
                    showBox(box);
                    if (box.type == FourCC.moov) {
                        ApplyPresentation(box, presentation);
                    }
                    else if (box.type == FourCC.mfra) {
                        ApplyPresentation(box, presentation);
                    }                    
                }
            } 
            catch {
                throw;
            }
        }

        /// <summary>
        /// Handles the direct children of moov or mfra. A later mvhd or pssh overwrites the values
        /// set by an earlier one, and any pssh marks the whole presentation as encrypted.
        /// </summary>
        private void ApplyPresentation(Box box, Presentation presentation) 
        {
            foreach (Box child in box.children) {
                showBox(child);
                if (child.type == FourCC.mvhd) {
                    MvhdBox mvhdBox = (MvhdBox)child;
                    presentation.duration = mvhdBox.duration;
                    presentation.timescale = mvhdBox.timescale;
                }
                else if (child.type == FourCC.uuid || child.type == FourCC.pssh) {
                    PsshBox psshBox = null;
                    // A uuid box counts only when its extended type equals the 16 bytes below. Any
                    // other uuid leaves psshBox null and is ignored.
                    if (child.type == FourCC.uuid) {
                        UuidBox uuidBox = (UuidBox)child;
                        byte[] psshUuid = new byte[]{0xD0, 0x8A, 0x4F, 0x18, 0x10, 0xF3, 0x4A, 0x82, 0xB6, 0xC8, 0x32, 0xD8, 0xAB, 0xA1, 0x83, 0xD3};
                        if (uuidBox.extendedType.SequenceEqual(psshUuid)) {                            
                            psshBox = (PsshBox)uuidBox.box;
                        }
                        
                    }
                    else {
                        psshBox = (PsshBox)child;
                    }

                    if (psshBox != null) {
                        presentation.isEncrypted = true;
                        // systemId is held in big-endian order, while Guid(byte[]) reads its first
                        // three fields little-endian, so a copy has them swapped (4, 2, 2 bytes)
                        // and the box keeps its own bytes for a later Apply.
                        byte[] systemId = (byte[])psshBox.systemId.Clone();
                        Array.Reverse(systemId, 0, 4);
                        Array.Reverse(systemId, 4, 2);
                        Array.Reverse(systemId, 6, 2);
                        presentation.systemId = new System.Guid(systemId);

                        presentation.rmheader = psshBox.data;
                    }
                }
                else if (child.type == FourCC.trak) {
                    // Each trak yields one stream, filled from its tkhd and mdia subtree.
                    CommonMediaFormat.Stream stream = new CommonMediaFormat.Stream();
                    ApplyStream(child, stream);
                    presentation.streams.Add(stream);
                }
                else if (child.type == FourCC.tfra) {
                    // Fragments from one tfra go to every representation of the stream whose id
                    // equals trackId. If no stream matches, they are dropped.
                    TfraBox tfraBox = (TfraBox)child;
                    foreach (CommonMediaFormat.Stream stream in presentation.streams) {
                        if (stream.id == tfraBox.trackId) {
                            foreach (Representation representation in stream.representations) {
                                ApplyFragment(child, representation);
                            }
                        }                        
                    }                    
                }
            }
        }

        /// <summary>
        /// Recurses through mdia, minf and stbl so that their nested boxes fill the same stream.
        /// Both tkhd and mdhd set duration, and whichever is met later wins, while timescale comes
        /// only from mdhd. Each stsd adds one representation.
        /// </summary>
        private void ApplyStream(Box box, CommonMediaFormat.Stream stream)
        {
            foreach (Box child in box.children) {
                showBox(child);
                if (child.type == FourCC.tkhd) {
                    TkhdBox tkhdBox = (TkhdBox)child;
                    stream.duration = tkhdBox.duration;
                    stream.id = tkhdBox.trackId;
                }
                else if (child.type == FourCC.mdia) {
                    ApplyStream(child, stream);
                }
                else if (child.type == FourCC.mdhd) {
                    MdhdBox mdhdBox = (MdhdBox)child;
                    stream.duration = mdhdBox.duration;
                    stream.timescale = mdhdBox.timescale;
                    stream.language = mdhdBox.language;
                }
                else if (child.type == FourCC.hdlr) {
                    HdlrBox hdlrBox = (HdlrBox)child;
                    // GetFragment compares handlerType with vide and soun to pick the stream for a
                    // Video or Audio request.
                    stream.type = hdlrBox.handlerType;
                    stream.name = hdlrBox.name;
                }
                else if (child.type == FourCC.minf) {
                    ApplyStream(child, stream);
                }
                else if (child.type == FourCC.stbl) {
                    ApplyStream(child, stream);
                }
                else if (child.type == FourCC.stsd) {
                    Representation representation = new Representation();                    
                    ApplyRepresentation(child, representation);
                    stream.representations.Add(representation);                    
                }
            }
        }

        /// <summary>
        /// The order matches the AAC sampling-frequency index, and each channel count stands at its
        /// channel configuration: counts 0 to 6 at their own index, 8 channels at 7. codecData
        /// below relies on both.
        /// </summary>
        public static UInt32[] kSamplingRate = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };
        public static UInt32[] kChannelCount = { 0, 1, 2, 3, 4, 5, 6, 8 };

        /// <summary>
        /// The sample entry sets mediaInfo before recursing. The esds and avcC branches cast
        /// mediaInfo, so they work only when nested under a matching sample entry; an esds under
        /// a video sample entry is passed over.
        /// </summary>
        private void ApplyRepresentation(Box box, Representation representation) 
        {
            foreach (Box child in box.children) {
                showBox(child);
                // Audio entries, plain or encrypted, record sample rate and channel count and
                // always get fourcc aacl. The entry's own children are then read into the same
                // representation.
                if (child.type == FourCC.mp4a || child.type == FourCC.enca) {                    
                    AudioSampleEntry audioSampleEntry = (AudioSampleEntry)child;

                    AudioInfo audioInfo = new AudioInfo();
                    audioInfo.type = MediaType.Media_Audio;
                    audioInfo.fourcc = FourCC.aacl;
                    audioInfo.channelCount = audioSampleEntry.channelCount;
                    audioInfo.sampleRate = audioSampleEntry.sampleRate;
                    representation.mediaInfo = audioInfo;

                    ApplyRepresentation(child, representation);
                }
                else if (child.type == FourCC.mp4v || child.type == FourCC.avc1 || child.type == FourCC.avc2 || child.type == FourCC.avc3 || child.type == FourCC.encv) {   
                    // Every listed visual entry, mp4v included, gets fourcc h264 along with its
                    // width and height.
                    VisualSampleEntry visualSampleEntry = (VisualSampleEntry)child;

                    VideoInfo videoInfo = new VideoInfo();
                    videoInfo.type = MediaType.Media_Video;
                    videoInfo.fourcc = FourCC.h264;
                    videoInfo.width = visualSampleEntry.width;
                    videoInfo.height = visualSampleEntry.height;
                    representation.mediaInfo = videoInfo;

                    ApplyRepresentation(child, representation);
                }
                else if (child.type == FourCC.esds && representation.mediaInfo is AudioInfo) {
                    EsdsBox esdsBox = (EsdsBox)child;

                    // sample rate index
                    // 0: 96000, 1: 88200, 2: 64000, 3: 48000, 4:44100, 5: 32000, 6: 24000, 7: 22050, 8: 16000, 9: 12000, 10: 11025, 11: 8000, 12: 7350
                    // channel config
                    // 0: Defined in AOT Specifc Config, 1: 1 channel: front-center, 2: 2 channels: front-left, front-right, 3: 3 channels: front-center, front-left, front-right.,
                    // 4: 4 channels: front-center, front-left, front-right, back-center, 5: 5 channels: front-center, front-left, front-right, back-left, back-right
                    // 6: 6 channels: front-center, front-left, front-right, back-left, back-right, LFE-channel, 7: 8 channels: front-center, front-left, front-right, back-left, back-right, LFE-channel
                    // 8-15: Reserved

                    AudioInfo audioInfo = (AudioInfo)representation.mediaInfo;

                    // Packs two bytes: 0x1000 puts 2 in bits 15-11, the rate index goes in bits
                    // 10-7 and the channel index in bits 6-3. For 44100 Hz stereo this gives
                    // 0x1000 | 4 << 7 | 2 << 3 = 0x1210. A rate or count missing from its table
                    // gives index -1, whose shift sets every bit from 7 (or 3) upward.
                    ushort codecData = 0x1000;
	                codecData |= (ushort)( Array.IndexOf(kSamplingRate, audioInfo.sampleRate) << 7);
	                codecData |= (ushort)( Array.IndexOf(kChannelCount, audioInfo.channelCount) << 3);
	                audioInfo.codecData = BitConverter.GetBytes(codecData); 
                    // GetBytes yields the low byte first on little-endian hosts, so reversing
                    // stores 0x1210 as 12 10.
                    Array.Reverse(audioInfo.codecData);
                }
                else if (child.type == FourCC.avcC) {                    
                    AvcCBox avcCBox = (AvcCBox)child;
                    VideoInfo videoInfo = (VideoInfo)representation.mediaInfo;
                    videoInfo.codecData = avcCBox.codecData;
                    // An avcC without codec data ends the whole Apply with FormatException.
                    if (avcCBox.codecData == null) {
                        throw new FormatException("Video codec is not found.");
                    }
                }
                else if (child.type == FourCC.sinf) {
                    ApplyRepresentation(child, representation);
                }
                else if (child.type == FourCC.schi) {
                    ApplyRepresentation(child, representation);
                }
                else if (child.type == FourCC.uuid || child.type == FourCC.tenc) {                    
                    // Only checks that a tenc is present, either a tenc box or a uuid whose
                    // extended type matches the bytes below. Any other uuid here throws, unlike
                    // uuid boxes under moov, which are ignored. Nothing from the tenc is copied to
                    // the representation.
                    TencBox tencBox = null;
                    if (child.type == FourCC.uuid) {
                        UuidBox uuidBox = (UuidBox)child;
                        byte[] tencUuid = new byte[]{0x89, 0x74, 0xDB, 0xCE, 0x7B, 0xE7, 0x4C, 0x51, 0x84, 0xF9, 0x71, 0x48, 0xF9, 0x88, 0x25, 0x54};
                        if (uuidBox.extendedType.SequenceEqual(tencUuid)) {
                            tencBox = (TencBox)uuidBox.box;
                        }
                    }
                    else {
                        tencBox = (TencBox)child;
                    }

                    if (tencBox == null) {
                        throw new FormatException("Invalid uuid box.");
                    }
                }
            }
        }

        /// <summary>
        /// Start is each entry's time, duration is the gap to the next entry's time, and offset is
        /// the entry's offset. Times 0, 20000000 and 40000000 give durations 20000000, 20000000 and
        /// 0, since the last keeps the default. Uri and range are not set here.
        /// </summary>
        private void ApplyFragment(Box box, Representation representation)
        {
            TfraBox tfraBox = (TfraBox)box;            
            // numberOfEntry may not exceed either list, so every index used below stays in range.
            if ((UInt64)tfraBox.numberOfEntry > (UInt64)tfraBox.times.Count() || (UInt64)tfraBox.numberOfEntry > (UInt64)tfraBox.offsets.Count()) {
                throw new FormatException("Malformed file format.");
            }
            for (uint i = 0; i < tfraBox.numberOfEntry; ++i) {
                Fragment fragment = new Fragment();
                fragment.start = tfraBox.times[(int)i];
                if (i + 1 < tfraBox.numberOfEntry) {
                    fragment.duration = tfraBox.times[(int)i + 1] - tfraBox.times[(int)i];
                }
                else {
                    Console.WriteLine("last");
                }
                fragment.offset = tfraBox.offsets[(int)i];
                representation.fragments.Add(fragment);
            }
        }

        /// <summary>
        /// The type is a big-endian fourcc in an integer, so its bytes are reversed to print it as
        /// text. showChildren prints only one level of children, because the inner call passes no showChildren.
        /// </summary>
        private void showBox(Box box, bool showChildren = false)
        {
            byte[] type = BitConverter.GetBytes(box.type);
            Array.Reverse(type);            
            String strtype = Encoding.UTF8.GetString(type, 0, type.Length);
            Console.WriteLine("{0} ({1})", strtype, box.size);
            if (showChildren) {
                foreach(Box child in box.children) {
                    showBox(child);
                }
            }
        }

        /// <summary>
        /// Pre-order search: a child is tested, then its subtree, before its next sibling, and the
        /// first hit returns. If moov holds trak, which holds tkhd, and a second tkhd comes after
        /// moov, the nested one is returned.
        /// </summary>
        public Box FindInternal(UInt32 type, Box box)
        {
            try {
                foreach (Box child in box.children) {
                    if (child.type == type) {
                        return child;
                    }
                    else {
                        Box found = FindInternal(type, child);
                        if (found != null) {
                            return found;
                        }
                    }
                }
            }
            catch {
                throw;
            }
            return null;
        }

        /// <summary>
        /// An empty box that serves as parent of every top-level box; only its children are used.
        /// </summary>
        Box root = new Box();
    }
}
