/*
 * Turns a source read by Mpd into manifest text and serves fragment bytes by request path.
 * SetSource reads the source from a URL or file, lets Mpd fill a new Presentation, and has
 * Manifest generate text that GetManifest returns. GetFragment takes the stream kind, bitrate and
 * start time from a path, finds the matching Fragment in the Presentation, and returns its bytes
 * from the first moof onward. SetSource must run before the other two calls, which use the fields
 * it sets, and each SetSource call replaces those fields.
 */
using System;

using System.IO;
using CommonMediaFormat;

namespace GalnoTra
{
    public class DashConverter
    {        
        ~DashConverter()
        {
        }

        /// <summary>
        /// The source stream is closed even if Parse throws, and Apply and Generate run only after
        /// a successful parse.
        /// </summary>
        public void SetSource(String uri)
        {
            Console.WriteLine("===== SetSource");
            System.IO.Stream stream = TalreDex.CreateStream(uri);

            presentation = new Presentation();
            manifest = new Manifest();
            Mpd mpd = new Mpd();
            mpd.BaseUrl(uri);
            try {
                mpd.Parse(stream);
            }
            finally {
                stream.Close();
            }
            mpd.Apply(presentation);

            manifest.Generate(presentation);
            manifest.manifest.ToString();
        }

        public string GetManifest()
        {
            return manifest.manifest.ToString();
        }

        /// <summary>
        /// Path segments look like "QualityLevels(128000)" and "Fragments(Audio=20000000)".
        /// Splitting on '(', ')' and '=' gives quality 128000, type "Audio" and start 20000000. A
        /// path with no Fragments segment is refused as a bad request.
        /// </summary>
        public System.IO.Stream GetFragment(string fragmentUri)
        {            
            if (fragmentUri == null) {
                throw new ArgumentException("Fragment uri is null");
            }
            // quality stays 0 when the path has no QualityLevels segment, so only a representation
            // with bitrate 0 can then match.
            UInt64 quality =0;
            String type = null;
            UInt64 fragmentStart = 0;
            try {
                Char[] separator = { '/' };
                String[] contents = fragmentUri.Split(separator);
                foreach(String content in contents) {
                    Char[] elements = { '(', ')', '=' };
                    // A segment without '(' splits into one element and matches neither name, and
                    // later segments overwrite earlier ones. "Fragments(Audio)" splits into
                    // "Fragments", "Audio" and an empty part, on which Convert.ToUInt64 throws
                    // FormatException.
                    string[] subContents = content.Split(elements);
                    if (subContents[0].Equals("QualityLevels", StringComparison.OrdinalIgnoreCase)) {
                        quality = Convert.ToUInt64(subContents[1]);
                    }
                    else if (subContents[0].Equals("Fragments", StringComparison.OrdinalIgnoreCase)) {
                        type = subContents[1];
                        fragmentStart = Convert.ToUInt64(subContents[2]);
                    }
                }
            }
            catch {
                throw;
            }
            if (type == null) {
                throw new ArgumentException("Fragment uri has no Fragments segment");
            }

            // The first stream, representation and fragment that match the type, bitrate and exact
            // start are used. Video and Audio map to handler types vide and soun; any other type,
            // or no match, returns null.
            foreach (CommonMediaFormat.Stream s in presentation.streams) {
                if ((type.Equals("Video", StringComparison.OrdinalIgnoreCase) && s.type == FourCC.vide)
                    || (type.Equals("Audio", StringComparison.OrdinalIgnoreCase) && s.type == FourCC.soun)) {
                    foreach (Representation r in s.representations) {
                        if (r.bitrate == quality) {
                            foreach (Fragment f in r.fragments) {
                                if (f.start == fragmentStart) {
                                    // ifs is closed in finally, and the returned MemoryStream is a
                                    // separate copy.
                                    System.IO.Stream ifs = TalreDex.CreateStream(f.uri);
                                    try {
                                        UInt64 offset = 0;
                                        UInt64 size = (UInt64)ifs.Length;
                                        // A fragment with a byte range "first-last" is only
                                        // that part of its file.
                                        if (f.range != null) {
                                            string[] range = f.range.Split('-');
                                            // The last byte is inclusive, so size becomes an end
                                            // offset one past it: "1000-1999" gives offset 1000
                                            // and size 2000.
                                            offset = Convert.ToUInt64(range[0]);
                                            size = Convert.ToUInt64(range[1]) + 1;
                                        }
                                        // Leading top-level boxes are skipped up to the first
                                        // moof, and everything from there to the end of the
                                        // range or file is returned. With no moof, offset ends
                                        // at or past the end and the result is empty.
                                        while (offset < size) {                                            
                                            UInt64 rsize = 0;
                                            UInt32 rtype = 0;
                                            // Each header is read at offset and the box is stepped
                                            // over by its full size. The created box is used only
                                            // to print its type.
                                            BoxParser.ParseHeader(ifs, offset, ref rsize, ref rtype);

                                            Box box = Box.CreateBox(rtype, rsize, offset);
                                            byte[] b = BitConverter.GetBytes(box.type);
                                            Array.Reverse(b);
                                            String strtype = System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
                                            Console.WriteLine(strtype);
                                            if (rtype == FourCC.moof) {                                                
                                                break;
                                            }
                                            offset = offset + rsize;
                                        }                                        
                                        ifs.Seek((long)offset, SeekOrigin.Begin);
                                        MemoryStream rest = TalreDex.ReadToMemory(ifs);
                                        // size is an end offset, so size - offset bytes remain.
                                        // For range 1000-1999 with a 24-byte box before the moof,
                                        // offset becomes 1024 and the copy is cut to 976 bytes.
                                        rest.SetLength(Math.Min(rest.Length, offset < size ? (long)(size - offset) : 0));
                                        return rest;
                                    }
                                    catch {
                                        throw;
                                    }
                                    finally {
                                        ifs.Close();
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
            return null;
        }

        private string uri;        
        /// <summary>
        /// Both are set by SetSource, and GetManifest and GetFragment read them.
        /// </summary>
        private Manifest manifest;
        private Presentation presentation;        
    }
}
