/*
 * Builds a presentation and manifest from a fragmented MP4 file and serves single fragments from
 * it. SetSource must run first: it reads the file's moof boxes, then finds the mfra box through
 * the mfro box in the last 16 bytes, and applies what the parser gathered to a presentation that
 * the manifest is generated from. GetFragment parses a request path into a media type and start
 * time, looks up the matching fragment in that presentation, and reopens the file at the kept path
 * to copy the fragment's bytes into memory.
 */
using System;
using System.IO;
namespace GalnoTra {
    public class PIFFSplitter {
        /// <summary>
        /// Kept so that GetFragment can reopen the same file for each request after SetSource has
        /// closed its stream.
        /// </summary>
        private string uri;

        /// <summary>
        /// Stays null until SetSource succeeds, so GetManifest called before then dereferences
        /// null.
        /// </summary>
        private Manifest manifest = null;

        private CommonMediaFormat.Presentation presentation;

        ~PIFFSplitter() {
        }
        public void SetSource(String path) {
            uri = path;
            Stream stream = TalreDex.CreateStream(path);
            try {

                presentation = new CommonMediaFormat.Presentation();
                manifest = new Manifest();
                BoxParser parser = new BoxParser();

                parser.Parse(stream, 0, (ulong)stream.Length, FourCC.moof); // Parse the movie fragment for sample information

                parser.Parse(stream, (ulong)(stream.Length - 16L), (ulong)stream.Length, 0); // Parse the size of the mfra box
                MfroBox mfro = (MfroBox)parser.Find(FourCC.mfro);
                // Because the start offset is computed in ulong, an mfra size larger than the file
                // would wrap around instead of going negative, so it is rejected here.
                if (mfro == null || mfro.mfra_size > (ulong)stream.Length) {
                    throw new IOException("Invalid mfra box size");
                }
                parser.Parse(stream, (ulong)stream.Length - mfro.mfra_size, (ulong)stream.Length, 0); // Parse the mfra box to obtain track fragment information
                // Apply runs only after all three parses, so the presentation is built from the
                // moof, mfro and mfra boxes together; Generate then reads that presentation.
                parser.Apply(presentation);
                manifest.Generate(presentation);
            }
            catch {
                throw;
            }
            finally {
                // The stream is closed on both success and failure; the catch only rethrows.
                stream.Close();
            }
        }

        public String GetManifest() {
            return manifest.manifest.ToString();
        }

        public Stream GetFragment(String fragmentUri) {
            if (fragmentUri == null) {
                throw new ArgumentException("Fragment uri is null");
            }

            String media = null;
            UInt64 time = 0;
            try {
                // For "QualityLevels(300000)/Fragments(video=20000000)", the second element splits
                // into ["Fragments", "video", "20000000", ""], giving media "video" and time
                // 20000000.
                string[] elements = fragmentUri.Split('/');
                foreach (string element in elements) {
                    String[] param = element.Split('(', ')', '=');
                    if (param[0].Equals("QualityLevels", StringComparison.OrdinalIgnoreCase)) {
                        UInt64 bandwidth = Convert.ToUInt64(param[1]);
                    }
                    else if (param[0].Equals("Fragments", StringComparison.OrdinalIgnoreCase)) {
                        media = param[1];
                        time = Convert.ToUInt64(param[2]);
                    }
                }
            }
            catch {
                throw;
            }
            if (media == null) {
                return null;
            }

            foreach (CommonMediaFormat.Stream stream in presentation.streams) {
                if ((media.Equals("Video", StringComparison.OrdinalIgnoreCase) && stream.type == FourCC.vide) ||
                   (media.Equals("Audio", StringComparison.OrdinalIgnoreCase) && stream.type == FourCC.soun)) {
                    foreach (CommonMediaFormat.Representation representation in stream.representations) {
                        foreach (CommonMediaFormat.Fragment fragment in representation.fragments) {
                            // Only an exact match on the fragment's start time is accepted.
                            if (fragment.start == time) {
                                Stream fileStream = TalreDex.CreateStream(uri);
                                try {
                                    if (fragment.offset > (ulong)fileStream.Length) {
                                        throw new IOException("Invalid fragment offset");
                                    }
                                    ulong available = (ulong)fileStream.Length - fragment.offset;
                                    fileStream.Seek((long)fragment.offset, SeekOrigin.Begin);
                                    // This first 32-bit value is the byte size of the box at the
                                    // fragment's offset.
                                    UInt32 size = TalreDex.ReadUInt32(fileStream);
                                    // A size below 8 cannot hold a box header, and size + 4 must
                                    // fit so that the next box's 4-byte size field can be read.
                                    if (size < 8 || (ulong)size + 4UL > available) {
                                        throw new IOException("Invalid fragment size");
                                    }
                                    // Having already read 4 bytes, skipping size - 4 lands on the
                                    // next box; with offset 1000 and size 24, this reads at 1024.
                                    fileStream.Seek(size - 4L, SeekOrigin.Current);
                                    UInt32 moofSize = TalreDex.ReadUInt32(fileStream);
                                    ulong total = (ulong)size + (ulong)moofSize;
                                    // Read takes the uint sum size + moofSize, so totals above
                                    // UInt32.MaxValue would wrap and are refused.
                                    if (total > available || total > UInt32.MaxValue) {
                                        throw new IOException("Invalid fragment size");
                                    }
                                    fileStream.Seek((long)fragment.offset, SeekOrigin.Begin);
                                    byte[] buf = TalreDex.Read(fileStream, size + moofSize);
                                    // The bytes are copied into memory, so the file can be closed
                                    // in finally before the caller reads them.
                                    return new MemoryStream(buf);
                                }
                                catch {
                                    throw;
                                }
                                finally {
                                    fileStream.Close();
                                }
                            }
                        }
                    }
                }
            }
            // Null when the uri names no fragment or no stream of that type has a fragment
            // starting at that time.
            return null;
        }
    }
}
