/*
 * Stream helpers for the parsers. They open a URL or local file as a seekable stream, wait
 * synchronously on an asynchronous web request, and read big-endian integers or a fixed number of
 * bytes. Each reader makes one Read call and throws IOException, after printing the message, when
 * that call returns fewer bytes than needed. Callers therefore see a short stream as an error
 * rather than as zeros.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GalnoTra
{
    public class TalreDex
    {
        /// <summary>
        /// Blocks the calling thread until the callback of the begin call signals, then finishes
        /// with the matching End call, where any request error is thrown. A GET yields the response
        /// body; any other method yields the stream for writing a request body, not a response.
        /// </summary>
        public static Stream GetResponseStream(WebRequest webRequest)
        {
            
            try {
                IAsyncResult asyncResult;
                AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                    if (webRequest.Method == "GET") {
                        asyncResult = webRequest.BeginGetResponse((IAsyncResult r) => {
                            autoResetEvent.Set();
                        }, null);
                    }
                else {
                    asyncResult = webRequest.BeginGetRequestStream((IAsyncResult r) => {
                        autoResetEvent.Set();
                    }, null);
                }
                autoResetEvent.WaitOne();
                
                if (webRequest.Method == "GET") {
                    WebResponse webResponse = webRequest.EndGetResponse(asyncResult);                    
                    return webResponse.GetResponseStream();
                }
                else {
                    return webRequest.EndGetRequestStream(asyncResult);
                }
            }
            catch {
                throw;
            }
        }

        public static Stream CreateStream(string uri)
        {
            try {
                Stream stream = null;
                // Any uri starting with "http", https included, goes to the network. Anything else
                // is opened as a read-only file path, which throws if the file does not exist.
                if (uri.StartsWith("http")) {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    // The parsers seek and read Length, so the response is held in memory, as
                    // Silverlight's buffered responses are; a network stream does neither.
                    stream = TalreDex.ReadToMemory(TalreDex.GetResponseStream(request));
                }
                else {
                    stream = new FileStream(uri, FileMode.Open, FileAccess.Read);
                }                

                return stream;
            }
            catch {
                throw;
            }
        }
        
        /// <summary>
        /// The rest of source in a new MemoryStream, rewound to its start; source is closed.
        /// </summary>
        public static MemoryStream ReadToMemory(Stream source)
        {
            MemoryStream memory = new MemoryStream();
            // Copies in 8 KB chunks until Read returns 0.
            var buffer = new byte[8192];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0) {
                memory.Write(buffer, 0, count);
            }
            source.Close();
            memory.Seek(0, SeekOrigin.Begin);
            return memory;
        }

        public static byte ReadUInt8(Stream stream)
        {
            try {
                int readBytes = 0;
                byte[] buffer = new byte[1];
                readBytes = stream.Read(buffer, 0, 1);
                if (readBytes == 0 || readBytes < 1) {
                    throw new IOException("Unable to read from stream");
                }
                return buffer[0];
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public static UInt16 ReadUInt16(Stream stream)
        {
            try {
                int readBytes = 0;
                byte[] buffer = new byte[2];
                readBytes = stream.Read(buffer, 0, 2);
                if (readBytes == 0 || readBytes < 2) {
                    throw new IOException("Unable to read from stream");
                }
                // Stream bytes are big-endian, and reversing gives the little-endian order
                // BitConverter reads on common hosts; the 32- and 64-bit readers do the same.
                Array.Reverse(buffer);
                return BitConverter.ToUInt16(buffer, 0);
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public static UInt32 ReadUInt32(Stream stream)
        {
            try {
                int readBytes = 0;
                byte[] buffer = new byte[4];
                readBytes = stream.Read(buffer, 0, 4);
                if (readBytes == 0 || readBytes < 4) {
                    throw new IOException("Unable to read from stream");
                }
                Array.Reverse(buffer);
                return BitConverter.ToUInt32(buffer, 0);
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public static UInt64 ReadUInt64(Stream stream)
        {
            try {
                int readBytes = 0;
                byte[] buffer = new byte[8];
                readBytes = stream.Read(buffer, 0, 8);
                if (readBytes == 0 || readBytes < 8) {
                    throw new IOException("Unable to read from stream");
                }
                Array.Reverse(buffer);
                return BitConverter.ToUInt64(buffer, 0);
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                throw;
            }
        }
        /// <summary>
        /// On a seekable stream, a count larger than the bytes left is refused before the buffer is
        /// allocated, so a bad length read from a box cannot ask for a huge array there. A count of
        /// 0 also throws, because Read then returns 0.
        /// </summary>
        public static byte[] Read(Stream stream, UInt32 count)
        {
            try {
                int readBytes = 0;
                if (stream.CanSeek && count > stream.Length - stream.Position) {
                    throw new IOException("Unable to read from stream");
                }
                byte[] buffer = new byte[count];
                readBytes = stream.Read(buffer, 0, (int)count);
                if (readBytes == 0 || readBytes < count) {
                    throw new IOException("Unable to read from stream");
                }
                return buffer;
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                throw;
            }
        }
    }
}
