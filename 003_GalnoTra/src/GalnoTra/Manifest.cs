/*
 * Turns a parsed Presentation into a Smooth Streaming client manifest held as an XDocument.
 * Generate writes the root element with the duration and timescale, then an optional protection
 * header, then one StreamIndex for each video or audio stream with its quality levels and chunk
 * list. QualityLevel fills in one level's codec attributes from the representation's MediaInfo.
 * Generate must run before manifest is read, and each call replaces the document.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using CommonMediaFormat;

namespace GalnoTra
{
    /// <summary>
    /// Builds the Smooth Streaming client manifest of a Presentation. Chunk urls take the form
    /// "QualityLevels({bitrate})/Fragments(video={start time})", which GetFragment of
    /// PIFFSplitter and DashConverter parse back.
    /// </summary>
    public class Manifest
    {
        public XDocument manifest = null;

        public void Generate(Presentation presentation)
        {
            XElement media = new XElement("SmoothStreamingMedia",
                new XAttribute("MajorVersion", 2),
                new XAttribute("MinorVersion", 0),
                new XAttribute("Duration", presentation.duration),
                new XAttribute("TimeScale", presentation.timescale));

            if (presentation.isEncrypted) {
                // SystemID is written in the braced "B" form, and the header bytes become Base64
                // element text.
                media.Add(new XElement("Protection",
                    new XElement("ProtectionHeader",
                        new XAttribute("SystemID", presentation.systemId.ToString("B")),
                        Convert.ToBase64String(presentation.rmheader))));
            }

            foreach (CommonMediaFormat.Stream stream in presentation.streams) {
                // Only video and audio are served by GetFragment, so other tracks are left out.
                string name = null;
                if (stream.type == FourCC.vide) {
                    name = "video";
                }
                else if (stream.type == FourCC.soun) {
                    name = "audio";
                }
                else {
                    continue;
                }

                // Every representation of a stream shares the same chunk times.
                Representation first = stream.representations.FirstOrDefault();
                // Doubled braces stay literal, so for audio the Url reads
                // "QualityLevels({bitrate})/Fragments(audio={start time})" for the client to fill
                // in. Chunks counts only the first representation's fragments, while QualityLevels
                // counts every representation; with no representation both are 0 and no c elements
                // follow.
                XElement index = new XElement("StreamIndex",
                    new XAttribute("Type", name),
                    new XAttribute("Name", name),
                    new XAttribute("TimeScale", stream.timescale),
                    new XAttribute("Chunks", first == null ? 0 : first.fragments.Count),
                    new XAttribute("QualityLevels", stream.representations.Count),
                    new XAttribute("Url", String.Format("QualityLevels({{bitrate}})/Fragments({0}={{start time}})", name)));
                // Only audio indexes carry a language, and only when the parser found one.
                if (name == "audio" && stream.language != null) {
                    index.Add(new XAttribute("Language", stream.language));
                }

                // Each level's Index is its position in the representations list, starting at 0.
                for (int i = 0; i < stream.representations.Count; i++) {
                    index.Add(QualityLevel(i, stream.representations[i]));
                }

                if (first != null) {
                    foreach (Fragment fragment in first.fragments) {
                        XElement c = new XElement("c", new XAttribute("t", fragment.start));
                        // The last tfra entry has no known duration; the client then takes the
                        // chunk to run to the end of the stream.
                        if (fragment.duration != 0) {
                            c.Add(new XAttribute("d", fragment.duration));
                        }
                        index.Add(c);
                    }
                }
                media.Add(index);
            }

            manifest = new XDocument(media);
        }

        /// <summary>
        /// Builds one QualityLevel from Index and Bitrate; without MediaInfo it returns just those
        /// two attributes.
        /// </summary>
        private static XElement QualityLevel(int index, Representation representation)
        {
            XElement level = new XElement("QualityLevel",
                new XAttribute("Index", index),
                new XAttribute("Bitrate", representation.bitrate));

            MediaInfo info = representation.mediaInfo;
            if (info == null) {
                return level;
            }
            // Only H.264 and AAC-LC get a FourCC attribute; any other fourcc leaves it out.
            if (info.fourcc == FourCC.h264) {
                level.Add(new XAttribute("FourCC", "H264"));
            }
            else if (info.fourcc == FourCC.aacl) {
                level.Add(new XAttribute("FourCC", "AACL"));
            }

            // The info is tested against both subclasses, so a plain MediaInfo adds neither set of
            // attributes.
            VideoInfo video = info as VideoInfo;
            if (video != null) {
                level.Add(new XAttribute("MaxWidth", video.width),
                          new XAttribute("MaxHeight", video.height));
            }
            AudioInfo audio = info as AudioInfo;
            if (audio != null) {
                level.Add(new XAttribute("SamplingRate", audio.sampleRate),
                          new XAttribute("Channels", audio.channelCount),
                          new XAttribute("BitsPerSample", audio.bitPerSample),
                          new XAttribute("PacketSize", audio.packetSize),
                          new XAttribute("AudioTag", audio.audioTag));
            }
            // Codec data is written as uppercase hex, two digits per byte, so bytes 0x01 0xAB
            // become "01AB".
            if (info.codecData != null) {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in info.codecData) {
                    hex.Append(b.ToString("X2"));
                }
                level.Add(new XAttribute("CodecPrivateData", hex.ToString()));
            }
            return level;
        }
    }
}
