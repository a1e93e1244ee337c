using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using GalnoTra;
using Xunit;

// data/clip.ismv: ffmpeg -f lavfi -i testsrc=size=32x24:rate=5 -f lavfi -i sine=sample_rate=8000
//   -t 2 -c:v libx264 -g 5 -c:a aac -ac 1 -f ismv; its tfra boxes give video times 0 and 10000000
//   (moofs at 1282 and 3914) and audio times 0 and 6400000 (moofs at 2851 and 4820).
// data/dash: the init and media segments of ffmpeg -f dash -seg_duration 1 -use_timeline 1 of the
//   same video, with clip.mpd shortened by hand.
public class GalnoTraTests
{
    static string Data(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
    }

    static byte[] Slice(string file, int start, int end)
    {
        return File.ReadAllBytes(file).Skip(start).Take(end - start).ToArray();
    }

    static byte[] ReadAll(Stream stream)
    {
        MemoryStream copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy.ToArray();
    }

    static string[] Times(XElement index)
    {
        return index.Elements("c").Select(c => (string)c.Attribute("t")).ToArray();
    }

    [Fact]
    public void PiffManifestListsTfraTimesAndFragmentIsMoofWithMdat()
    {
        PIFFSplitter splitter = new PIFFSplitter();
        splitter.SetSource(Data("clip.ismv"));

        XElement media = XElement.Parse(splitter.GetManifest());
        XElement[] indexes = media.Elements("StreamIndex").ToArray();
        Assert.Equal(new[] { "video", "audio" }, indexes.Select(i => (string)i.Attribute("Type")));
        Assert.Equal(new[] { "0", "10000000" }, Times(indexes[0]));
        Assert.Equal(new[] { "0", "6400000" }, Times(indexes[1]));
        Assert.Equal("10000000", (string)indexes[0].Element("c").Attribute("d"));
        Assert.Equal("QualityLevels({bitrate})/Fragments(audio={start time})", (string)indexes[1].Attribute("Url"));
        Assert.Equal("H264", (string)indexes[0].Element("QualityLevel").Attribute("FourCC"));
        Assert.Equal("AACL", (string)indexes[1].Element("QualityLevel").Attribute("FourCC"));

        Stream fragment = splitter.GetFragment("file:///x/clip.ismv/QualityLevels(0)/Fragments(video=10000000)");
        Assert.Equal(Slice(Data("clip.ismv"), 3914, 4820), ReadAll(fragment));
        Assert.Null(splitter.GetFragment("QualityLevels(0)/Fragments(video=5)"));
    }

    [Fact]
    public void DashManifestListsTimelineAndFragmentStartsAtMoof()
    {
        DashConverter converter = new DashConverter();
        converter.SetSource(Data("dash/clip.mpd"));
        AssertDashServed(converter);
    }

    [Fact]
    public void ProtectedDashCarriesItsProtectionHeader()
    {
        DashConverter converter = new DashConverter();
        converter.SetSource(Data("dash/protected.mpd"));

        XElement header = XElement.Parse(converter.GetManifest()).Element("Protection").Element("ProtectionHeader");
        Assert.Equal("{9a04f079-9840-4286-ab92-e65be0885f95}", (string)header.Attribute("SystemID"));
        Assert.Equal("UExBQ0VIT0xERVI=", header.Value);
    }

    [Fact]
    public void DashIsReadOverHttp()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
        listener.Start();
        Thread server = new Thread(() =>
        {
            try {
                while (true) {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = File.ReadAllBytes(Data("dash/" + context.Request.Url.Segments.Last()));
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) {
                // Stopping the listener ends GetContext.
            }
        });
        server.IsBackground = true;
        server.Start();
        try {
            DashConverter converter = new DashConverter();
            converter.SetSource(String.Format("http://127.0.0.1:{0}/dash/clip.mpd", port));
            AssertDashServed(converter);
        }
        finally {
            listener.Stop();
        }
    }

    static void AssertDashServed(DashConverter converter)
    {
        XElement index = XElement.Parse(converter.GetManifest()).Element("StreamIndex");
        // The second S has no t and follows on from the first.
        Assert.Equal(new[] { "0", "10240" }, Times(index));
        Assert.Equal("8000", (string)index.Element("QualityLevel").Attribute("Bitrate"));

        // The segment's styp and sidx come before its moof and are left out.
        byte[] segment = File.ReadAllBytes(Data("dash/chunk-0-10240.m4s"));
        Stream fragment = converter.GetFragment("QualityLevels(8000)/Fragments(video=10240)");
        byte[] served = ReadAll(fragment);
        Assert.Equal("moof", System.Text.Encoding.ASCII.GetString(served, 4, 4));
        Assert.Equal(segment.Skip(segment.Length - served.Length).ToArray(), served);
        Assert.Null(converter.GetFragment("QualityLevels(9000)/Fragments(video=10240)"));
    }

    [Fact]
    public void MalformedSourcesAndRequestsAreRefused()
    {
        PIFFSplitter splitter = new PIFFSplitter();
        splitter.SetSource(Data("clip.ismv"));
        Assert.Throws<ArgumentException>(() => splitter.GetFragment(null));
        Assert.Throws<ArgumentException>(() => new DashConverter().GetFragment(null));

        byte[] file = File.ReadAllBytes(Data("clip.ismv"));
        string broken = Path.GetTempFileName();
        try {
            // mfro's last four bytes give the mfra size; one beyond the file is refused.
            byte[] mfraTooLarge = (byte[])file.Clone();
            byte[] size = BitConverter.GetBytes(file.Length + 1);
            Array.Reverse(size);
            Array.Copy(size, 0, mfraTooLarge, file.Length - 4, 4);
            File.WriteAllBytes(broken, mfraTooLarge);
            IOException tooLarge = Assert.Throws<IOException>(() => new PIFFSplitter().SetSource(broken));
            Assert.Equal("Invalid mfra box size", tooLarge.Message);

            // A zero box size would never advance the scan.
            byte[] zeroSize = (byte[])file.Clone();
            Array.Clear(zeroSize, 24, 4);
            File.WriteAllBytes(broken, zeroSize);
            Assert.Throws<FormatException>(() => new PIFFSplitter().SetSource(broken));
        }
        finally {
            File.Delete(broken);
        }
    }
}
