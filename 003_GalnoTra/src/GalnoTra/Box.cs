/*
 * Parses the boxes of an MP4/ISO media file into a tree of typed objects. CreateBox turns a
 * four-character type code, a size and a start offset into the matching subclass, falling back to
 * UnknownBox. The hasChild and isFullBox flags tell a caller whether the box nests other boxes and
 * whether a version/flags word comes before its own fields. Each ParseProperties then reads that
 * box's fields from the stream, in order, using TalreDex helpers. Most parsers use offset + size
 * as the box's end position in the stream, so those two fields must be set before any parse runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace GalnoTra
{
    /// <summary>
    /// Base node of the box tree; also the result for any type that needs no field parsing.
    /// </summary>
    public class Box
    {
        /// <summary>
        /// Nested boxes of a container; the list starts empty and nothing in this file adds to it.
        /// </summary>
        public List<Box> children = new List<Box>();
        public uint type;
        /// <summary>
        /// Start of the box in the stream; parsers treat offset + size as the position just past
        /// the box's last byte.
        /// </summary>
        public ulong offset;
        public ulong size;

        /// <summary>
        /// True on container types, whose body is a run of further boxes rather than fields.
        /// </summary>
        public virtual bool hasChild
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// True on FullBox types, whose body starts with the 4-byte version/flags word that
        /// ParseBasicProperties reads.
        /// </summary>
        public virtual bool isFullBox
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Maps a type code to a box object by comparing against the FourCC fields; any unlisted
        /// code, and every code not in the chain, gives an UnknownBox, so the result is never null.
        /// </summary>
        public static Box CreateBox(uint type, ulong size, ulong offset)
        {
            Box box = null;
            if (type == FourCC.ftyp)
                box = new FtypBox();
            else if (type == FourCC.moov)
                box = new MoovBox();
            else if (type == FourCC.mvhd)
                box = new MvhdBox();
            else if (type == FourCC.pssh)
                box = new PsshBox();
            else if (type == FourCC.uuid)
                box = new UuidBox();
            else if (type == FourCC.trak)
                box = new TrakBox();
            else if (type == FourCC.tkhd)
                box = new TkhdBox();
            else if (type == FourCC.mdia)
                box = new MdiaBox();
            else if (type == FourCC.mdhd)
                box = new MdhdBox();
            else if (type == FourCC.hdlr)
                box = new HdlrBox();
            else if (type == FourCC.minf)
                box = new MinfBox();
            else if (type == FourCC.stbl)
                box = new StblBox();
            else if (type == FourCC.stsd)
                box = new StsdBox();
            else if (type == FourCC.mp4a)
                box = new Mp4aBox();
            else if (type == FourCC.enca)
                box = new EncaBox();
            else if (type == FourCC.esds)
                box = new EsdsBox();
            else if (type == FourCC.mp4v)
                box = new Mp4vBox();
            else if (type == FourCC.avc1)
                box = new Avc1Box();
            else if (type == FourCC.avc2)
                box = new Avc2Box();
            else if (type == FourCC.avc3)
                box = new Avc3Box();
            else if (type == FourCC.encv)
                box = new EncvBox();
            else if (type == FourCC.avcC)
                box = new AvcCBox();
            else if (type == FourCC.sinf)
                box = new SinfBox();
            else if (type == FourCC.schi)
                box = new SchiBox();
            else if (type == FourCC.tenc)
                box = new TencBox();
            else if (type == FourCC.sidx)
                box = new SidxBox();
            else if (type == FourCC.moof)
                box = new MoofBox();
            else if (type == FourCC.mdat)
                box = new MdatBox();
            else if (type == FourCC.mfra)
                box = new MfraBox();
            else if (type == FourCC.tfra)
                box = new TfraBox();
            else if (type == FourCC.mfro)
                box = new MfroBox();
            else
                box = new UnknownBox();
            // Set after the branch so every subclass, UnknownBox included, carries the bounds its
            // parser relies on.
            box.type = type;
            box.size = size;
            box.offset = offset;
            return box;
        }
        /// <summary>
        /// Reads nothing by default, so types without an override leave the stream where it was.
        /// </summary>
        public virtual void ParseProperties(Stream stream)
        {

        }
    }

    public class FullBox : Box
    {
        public uint version;
        public uint flag;
        public override bool isFullBox
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Must run before ParseProperties on a full box, since the version-dependent layouts read
        /// the version field, which stays 0 otherwise.
        /// </summary>
        public void ParseBasicProperties(Stream stream)
        {
            try
            {
                uint versionAndFlag = TalreDex.ReadUInt32(stream);
                // Version is the top byte and flag the low 24 bits; 0x01000003 gives version 1 and
                // flag 3.
                version = versionAndFlag >> 24;
                flag = versionAndFlag & 0x00FFFFFF;
            }
            catch
            {
                throw;
            }
        }

    }

    public class UnknownBox : Box
    {

    }

    public class FtypBox : Box
    {
        /// <summary>
        /// Brands after the major and minor values, one 4-byte code each.
        /// </summary>
        private List<uint> compatibles = new List<uint>();
        private uint major;
        private uint minor;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                major = TalreDex.ReadUInt32(stream);
                minor = TalreDex.ReadUInt32(stream);
                // Reads brands until the stream position reaches offset + size; a box with only
                // major and minor leaves the list empty.
                while (offset + size > (ulong)stream.Position)
                {
                    uint brand = TalreDex.ReadUInt32(stream);
                    compatibles.Add(brand);
                }
            }
            catch
            {
                throw;
            }
        }
    }

    public class MoovBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    public class MvhdBox : FullBox
    {
        public ulong creationTime;
        public ulong modificationTime;
        public uint timescale;
        public ulong duration;
        /// <summary>
        /// Version 1 stores times and duration in 8 bytes, version 0 in 4 bytes widened into the
        /// same ulong fields; any other version throws FormatException.
        /// </summary>
        public override void ParseProperties(Stream stream)
        {
            try
            {
                if (version == 1)  //64bits
                {
                    creationTime = TalreDex.ReadUInt64(stream);
                    modificationTime = TalreDex.ReadUInt64(stream);
                    timescale = TalreDex.ReadUInt32(stream);
                    duration = TalreDex.ReadUInt64(stream);
                }
                else if (version == 0) //32 bits
                {
                    creationTime = TalreDex.ReadUInt32(stream);
                    modificationTime = TalreDex.ReadUInt32(stream);
                    timescale = TalreDex.ReadUInt32(stream);
                    duration = TalreDex.ReadUInt32(stream);
                }
                else
                {
                    throw new FormatException("mvhd: invaild version.");
                }
                // These skips total 80 bytes, the fixed tail after duration, so the stream ends
                // past nextTrackId.
                TalreDex.ReadUInt32(stream); //rate
                TalreDex.ReadUInt32(stream); //volume
                TalreDex.Read(stream, 8);    //reserved
                TalreDex.Read(stream, 36);   //matrix
                TalreDex.Read(stream, 24);   //predefined
                TalreDex.ReadUInt32(stream); //nextTrackId

            }
            catch
            {
                throw;
            }
        }
    }

    public class PsshBox : FullBox
    {
        public byte[] systemId;
        public byte[] data;
        private uint dataSize;
        public override void ParseProperties(Stream stream)
        {

            try
            {
                // The 16-byte system identifier is kept as raw bytes.
                systemId = TalreDex.Read(stream, 16);
                // Version 1 lists its key IDs, 16 bytes each, before the data size.
                if (version > 0)
                {
                    uint kidCount = TalreDex.ReadUInt32(stream);
                    for (uint i = 0; i < kidCount; i++)
                    {
                        // Key IDs are read and dropped; only the count is used to skip past them.
                        TalreDex.Read(stream, 16);
                    }
                }
                dataSize = TalreDex.ReadUInt32(stream);
                // Bounds check on dataSize: with offset 100, size 60 and position 140, 20 bytes
                // remain, so a dataSize of 32 throws.
                ulong position = (ulong)stream.Position;
                // The first test comes first so that offset + size - position cannot wrap below
                // zero when the stream is already past the box end.
                if (offset + size < position || dataSize > offset + size - position)
                {
                    throw new FormatException("pssh: invaild data size.");
                }
                data = TalreDex.Read(stream, dataSize);
            }
            catch
            {
                throw;
            }
        }
    }

    public class UuidBox : Box
    {
        /// <summary>
        /// Inner parsed box, set only when the extended type matches one of the two known
        /// identifiers; otherwise it stays null.
        /// </summary>
        public Box box;
        public byte[] extendedType;

        public override void ParseProperties(Stream stream)
        {
            try
            {
                // Compared byte for byte with the 16 bytes read next; no other identifiers are
                // recognised.
                byte[] psshUuid = { 0xD0, 0x8A, 0x4F, 0x18, 0x10, 0xF3, 0x4A, 0x82, 0xB6, 0xC8, 0x32, 0xD8, 0xAB, 0xA1, 0x83, 0xD3 };
                byte[] tencUuid = { 0x89, 0x74, 0xDB, 0xCE, 0x7B, 0xE7, 0x4C, 0x51, 0x84, 0xF9, 0x71, 0x48, 0xF9, 0x88, 0x25, 0x54 };
                extendedType = TalreDex.Read(stream, 16);
                // Four bytes between the extended type and the inner fields are read and not kept.
                TalreDex.ReadUInt32(stream); //reserved

                if (extendedType.SequenceEqual(psshUuid))
                {
                    // The inner box takes this box's offset and size, so its end-of-box checks use
                    // the uuid box's bounds.
                    box = new PsshBox();
                    box.type = FourCC.pssh;
                    box.size = this.size;
                    box.offset = this.offset;
                    box.ParseProperties(stream);
                }
                else if (extendedType.SequenceEqual(tencUuid))
                {
                    box = new TencBox();
                    box.type = FourCC.tenc;
                    box.size = this.size;
                    box.offset = this.offset;
                    box.ParseProperties(stream);
                }

            }
            catch
            {
                throw;
            }
        }
    }

    public class TrakBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    public class TkhdBox : FullBox
    {
        public ulong creationTime;
        public ulong modificationTime;
        public uint trackId;
        public ulong duration;
        private uint width;
        private uint height;

        /// <summary>
        /// Like mvhd, version 1 uses 8-byte times and duration and version 0 uses 4-byte ones; a
        /// reserved 4-byte word sits between trackId and duration in both.
        /// </summary>
        public override void ParseProperties(Stream stream)
        {
            try
            {
                if (version == 1)  //64bits
                {
                    creationTime = TalreDex.ReadUInt64(stream);
                    modificationTime = TalreDex.ReadUInt64(stream);
                    trackId = TalreDex.ReadUInt32(stream);
                    TalreDex.ReadUInt32(stream); //reserved
                    duration = TalreDex.ReadUInt64(stream);
                }
                else if (version == 0) //32 bits
                {
                    creationTime = TalreDex.ReadUInt32(stream);
                    modificationTime = TalreDex.ReadUInt32(stream);
                    trackId = TalreDex.ReadUInt32(stream);
                    TalreDex.ReadUInt32(stream); //reserved
                    duration = TalreDex.ReadUInt32(stream);
                }
                else
                {
                    throw new FormatException("tkhd: invaild version.");
                }

                TalreDex.Read(stream, 8);   //reserved
                TalreDex.ReadUInt16(stream); //layer
                TalreDex.ReadUInt16(stream); //alternate_group
                TalreDex.ReadUInt16(stream); //volume
                TalreDex.ReadUInt16(stream); //reserved
                TalreDex.Read(stream, 36);  //matrix
                // Width and height are kept as the raw 32-bit values read, with no shift applied.
                width = TalreDex.ReadUInt32(stream);
                height = TalreDex.ReadUInt32(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class MdiaBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    public class MdhdBox : FullBox
    {
        public ulong creationTime;
        public ulong modificationTime;
        public uint timescale;
        public ulong duration;
        public String language;
        public override void ParseProperties(Stream stream)
        {
            try
            {

                // Same version split as mvhd: 8-byte fields for version 1, 4-byte fields for
                // version 0, FormatException otherwise.
                if (version == 1)  //64bits
                {
                    creationTime = TalreDex.ReadUInt64(stream);
                    modificationTime = TalreDex.ReadUInt64(stream);
                    timescale = TalreDex.ReadUInt32(stream);
                    duration = TalreDex.ReadUInt64(stream);
                }
                else if (version == 0) //32 bits
                {
                    creationTime = TalreDex.ReadUInt32(stream);
                    modificationTime = TalreDex.ReadUInt32(stream);
                    timescale = TalreDex.ReadUInt32(stream);
                    duration = TalreDex.ReadUInt32(stream);
                }
                else
                {
                    throw new FormatException("mdhd: invaild version.");
                }
                // Three letters packed in 5 bits each, each stored as its value minus 0x60; 0x15C7
                // splits into 5, 14 and 7, giving "eng".
                ulong lang = TalreDex.ReadUInt16(stream);
                char[] letters = new char[3];
                letters[0] = (char)(((lang >> 10) & 0x1f) + 0x60);
                letters[1] = (char)(((lang >> 5) & 0x1f) + 0x60);
                letters[2] = (char)((lang & 0x1f) + 0x60);
                language = new String(letters);
                TalreDex.ReadUInt16(stream); //predefined
            }
            catch
            {
                throw;
            }
        }
    }

    public class HdlrBox : FullBox
    {
        public uint handlerType;
        public String name;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                TalreDex.ReadUInt32(stream); //pre_defined
                handlerType = TalreDex.ReadUInt32(stream);
                TalreDex.Read(stream, 12); //reserved
                // The name runs from here to the box end; when no bytes remain, name stays null.
                if (offset + size > (ulong)stream.Position)
                {
                    // One byte less than the remainder is read, so a final byte is left unread;
                    // with 1 byte left the size becomes 0 and is raised to 1, so that byte is read
                    // as the name.
                    uint nameSize = (uint)((long)(offset + size) - stream.Position) - 1;
                    if (nameSize == 0)
                        nameSize = 1;
                    byte[] nameData = TalreDex.Read(stream, nameSize);
                    // Decoded as UTF-8 with any trailing bytes kept in the string.
                    name = System.Text.Encoding.UTF8.GetString(nameData, 0, nameData.Length);
                }

            }
            catch
            {
                throw;
            }
        }

    }

    public class MinfBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    public class StblBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Reads only the entry count; the sample entries that follow are handled as child boxes
    /// because hasChild is true.
    /// </summary>
    public class StsdBox : FullBox
    {
        private uint entryCount;
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                entryCount = TalreDex.ReadUInt32(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Common 8-byte start of every sample entry: six reserved bytes and a data reference index.
    /// </summary>
    public class SampleEntry : Box
    {
        private ushort dataReferenceIndex;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                TalreDex.Read(stream, 6); //reserved
                dataReferenceIndex = TalreDex.ReadUInt16(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class AudioSampleEntry : SampleEntry
    {
        public ushort channelCount;
        public ushort sampleSize;
        public uint sampleRate;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                // The base fields are read first because they come first in the stream.
                base.ParseProperties(stream);
                TalreDex.Read(stream, 8); //version, revision_level, vendor
                channelCount = TalreDex.ReadUInt16(stream);
                sampleSize = TalreDex.ReadUInt16(stream);
                // A 4-byte value between sample size and sample rate is skipped.
                TalreDex.ReadUInt32(stream);
                sampleRate = TalreDex.ReadUInt32(stream);
                // The rate is 16.16 fixed point, so only the integer part is kept: 0xAC440000
                // becomes 44100.
                sampleRate = sampleRate >> 16;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// After the base fields it reads 70 bytes in total, keeping only width, height and frame
    /// count.
    /// </summary>
    public class VisualSampleEntry : SampleEntry
    {
        public ushort width;
        public ushort height;
        public ushort frameCount;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
                TalreDex.ReadUInt32(stream); //ignore version + revision
                TalreDex.Read(stream, 12); //ignore vendor + Temporal/Spatial Quality
                width = TalreDex.ReadUInt16(stream);
                height = TalreDex.ReadUInt16(stream);
                TalreDex.ReadUInt32(stream); //ignore X Resolution
                TalreDex.ReadUInt32(stream); //ignore Y Resolution
                TalreDex.ReadUInt32(stream); //ignore Datasize(must be 0x00000000)
                frameCount = TalreDex.ReadUInt16(stream);
                TalreDex.Read(stream, 32); //ignore CompressorName
                TalreDex.ReadUInt16(stream);//ignore Depth
                TalreDex.ReadUInt16(stream);//ignore color table id
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Same fields as every audio sample entry; hasChild lets boxes after the fixed fields be read
    /// as children.
    /// </summary>
    public class Mp4aBox : AudioSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Same layout as mp4a; only the type code differs.
    /// </summary>
    public class EncaBox : AudioSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Keeps the whole remaining body as opaque bytes without decoding descriptors.
    /// </summary>
    public class EsdsBox : FullBox
    {
        private byte[] esdBuffer;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                // Length is the distance from the current position to offset + size, so the read
                // ends at the box end.
                esdBuffer = TalreDex.Read(stream, (uint)((long)(offset + size) - stream.Position));

            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Video sample entries below differ only in type code; all read the shared visual fields and
    /// then allow child boxes.
    /// </summary>
    public class Mp4vBox : VisualSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class Avc1Box : VisualSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class Avc2Box : VisualSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class Avc3Box : VisualSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    public class EncvBox : VisualSampleEntry
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
        public override void ParseProperties(Stream stream)
        {
            try
            {
                base.ParseProperties(stream);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Turns the decoder configuration record into one buffer of parameter sets, each preceded by a
    /// start code.
    /// </summary>
    public class AvcCBox : Box
    {
        private uint nalLen;
        private uint spsNum;
        private uint ppsNum;
        public byte[] codecData;
        public override void ParseProperties(Stream stream)
        {

            try
            {
                byte[] startcode3 = new byte[3] { 0, 0, 1 };
                byte[] startcode4 = new byte[4] { 0, 0, 0, 1 };
                MemoryStream spsStream = new MemoryStream();
                // Skips the four leading bytes before the length-size byte.
                TalreDex.ReadUInt32(stream);
                byte tmp = TalreDex.ReadUInt8(stream);
                // Low two bits hold the NAL length size minus one, so 0xFF gives 4.
                nalLen = (uint)(tmp & 0x3) + 1;
                tmp = TalreDex.ReadUInt8(stream);
                // Low five bits of the next byte give the number of sequence parameter sets.
                spsNum = (uint)tmp & 0x1f;
                for (uint i = 0; i < spsNum; i++)
                {
                    // The start code follows nalLen: three bytes for 3, four bytes for 4, and none
                    // for 1 or 2.
                    if (nalLen == 3)
                        spsStream.Write(startcode3, 0, startcode3.Length);
                    else if (nalLen == 4)
                        spsStream.Write(startcode4, 0, startcode4.Length);
                    // Each set is a 16-bit length followed by that many bytes, copied as is after
                    // its start code.
                    ushort spsSize = TalreDex.ReadUInt16(stream);
                    byte[] spsData = TalreDex.Read(stream, spsSize);
                    spsStream.Write(spsData, 0, spsSize);

                }
                // The picture set count is a full byte, unlike the 5-bit sequence set count.
                ppsNum = TalreDex.ReadUInt8(stream);
                for (uint i = 0; i < ppsNum; i++)
                {
                    if (nalLen == 3)
                        spsStream.Write(startcode3, 0, startcode3.Length);
                    else if (nalLen == 4)
                        spsStream.Write(startcode4, 0, startcode4.Length);
                    ushort ppsSize = TalreDex.ReadUInt16(stream);
                    byte[] ppsData = TalreDex.Read(stream, ppsSize);
                    spsStream.Write(ppsData, 0, ppsSize);
                }
                // Rewinds the memory stream so the copy into codecData starts at the first byte
                // written.
                spsStream.Seek(0, SeekOrigin.Begin);
                codecData = new byte[spsStream.Length];
                spsStream.Read(codecData, 0, (int)spsStream.Length);
            }
            catch
            {
                throw;
            }
        }
    }

    public class SinfBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    public class SchiBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Holds the default encryption settings: a 24-bit flag value, an IV size and a 16-byte key ID.
    /// </summary>
    public class TencBox : FullBox
    {
        private uint defaultIsEncrypted;
        private uint defaultIVSize;
        private byte[] defaultKID;

        public override void ParseProperties(Stream stream)
        {
            try
            {
                byte[] isEncrypted = TalreDex.Read(stream, 4);
                // The first three bytes combine most significant first; bytes 00 00 01 08 give
                // defaultIsEncrypted 1 and defaultIVSize 8.
                defaultIsEncrypted = ((uint)isEncrypted[0] << 16 | (uint)isEncrypted[1] << 8 | isEncrypted[2]);
                defaultIVSize = isEncrypted[3];
                defaultKID = TalreDex.Read(stream, 16);
            }
            catch
            {
                throw;
            }
        }
    }

    public class SidxBox : FullBox
    {
        public class Reference
        {
            public bool referenceType;
            public uint referenceSize;
            public uint subsegmentDuration;
            public bool containsRAP;
            public uint RAPDeltaTime;
        }
        public List<Reference> references = new List<Reference>();
        private uint referenceId;
        private uint timescale;
        public ulong earliestPresentationTime;
        public ulong firstOffset;
        private ushort referenceCount;

        public override void ParseProperties(Stream stream)
        {
            try
            {
                referenceId = TalreDex.ReadUInt32(stream);
                timescale = TalreDex.ReadUInt32(stream);

                // Version 0 uses 4-byte time and offset; any other version uses 8-byte ones.
                if (version == 0)
                {
                    earliestPresentationTime = TalreDex.ReadUInt32(stream);
                    firstOffset = TalreDex.ReadUInt32(stream);
                }
                else
                {
                    earliestPresentationTime = TalreDex.ReadUInt64(stream);
                    firstOffset = TalreDex.ReadUInt64(stream);
                }
                // A 16-bit reserved field is skipped before the reference count.
                TalreDex.ReadUInt16(stream);
                referenceCount = TalreDex.ReadUInt16(stream);
                // Each reference takes exactly 12 bytes: three 32-bit words.
                for (ushort i = 0; i < referenceCount; i++)
                {
                    SidxBox.Reference reference = new SidxBox.Reference();
                    uint refer = TalreDex.ReadUInt32(stream);
                    reference.referenceType = ((refer & 0x80000000) == 0x80000000 ? false : true);
                    // The size is the low 31 bits; 0x00001000 gives 4096.
                    reference.referenceSize = (refer & 0x7FFFFFFF);
                    reference.subsegmentDuration = TalreDex.ReadUInt32(stream);
                    refer = TalreDex.ReadUInt32(stream);
                    // The top bit of the third word sets containsRAP and the low 31 bits give
                    // RAPDeltaTime; 0x80000400 gives true and 1024.
                    reference.containsRAP = ((refer & 0x80000000) == 0x80000000 ? true : false);
                    reference.RAPDeltaTime = (refer & 0x7FFFFFFF);
                    references.Add(reference);
                }
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Reports no children and reads no fields, so its body is left unparsed here.
    /// </summary>
    public class MoofBox : Box
    {

    }

    /// <summary>
    /// Reads nothing, so the media payload is never loaded by this class.
    /// </summary>
    public class MdatBox : Box
    {

    }

    /// <summary>
    /// Container whose children are read as boxes, such as tfra and mfro.
    /// </summary>
    public class MfraBox : Box
    {
        public override bool hasChild
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Collects one time and one moof offset per entry; per-entry traf, trun and sample numbers are
    /// skipped.
    /// </summary>
    public class TfraBox : FullBox
    {
        public uint trackId;
        private uint lengthSizeOfTrafNum;
        private uint lengthSizeOfTrunNum;
        private uint lengthSizeOfSampleNum;
        public uint numberOfEntry;
        public List<ulong> times = new List<ulong>();
        public List<ulong> offsets = new List<ulong>();
        public override void ParseProperties(Stream stream)
        {
            try
            {
                trackId = TalreDex.ReadUInt32(stream);
                // Only the last of these four bytes is used; its low six bits hold three 2-bit
                // length fields.
                byte[] flags = TalreDex.Read(stream, 4);
                uint flag = (uint)flags[3];
                // Each 2-bit field is a byte count minus one; 0x3F gives 3, 3 and 3.
                lengthSizeOfTrafNum = (flag & 0x30) >> 4;
                lengthSizeOfTrunNum = (flag & 0xC) >> 2;
                lengthSizeOfSampleNum = (flag & 0x3);
                numberOfEntry = TalreDex.ReadUInt32(stream);
                for (uint i = 0; i < numberOfEntry; i++)
                {
                    ulong time, moof_offset;
                    // Version 1 stores time and offset in 8 bytes each, any other version in 4
                    // bytes.
                    if (version == 1)
                    {
                        time = TalreDex.ReadUInt64(stream);
                        moof_offset = TalreDex.ReadUInt64(stream);
                    }
                    else
                    {
                        time = TalreDex.ReadUInt32(stream);
                        moof_offset = TalreDex.ReadUInt32(stream);
                    }
                    // Skips the three numbers using their field sizes; with 0x3F that is 4 + 4 + 4
                    // = 12 bytes per entry.
                    TalreDex.Read(stream, (lengthSizeOfTrafNum + 1) + (lengthSizeOfTrunNum + 1) + (lengthSizeOfSampleNum + 1));
                    times.Add(time);
                    offsets.Add(moof_offset);
                }
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Holds the 32-bit size value read from its body.
    /// </summary>
    public class MfroBox : FullBox
    {
        public uint mfra_size;
        public override void ParseProperties(Stream stream)
        {
            try
            {
                mfra_size = TalreDex.ReadUInt32(stream);
            }
            catch
            {
                throw;
            }
        }
    }
}
