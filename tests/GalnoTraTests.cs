using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using GalnoTra;
using Xunit;

// data/clip.ismv: ffmpeg -f lavfi -i testsrc=size=32x24:rate=5 -f lavfi -i sine=sample_rate=8000
//   -t 2 -c:v libx264 -g 5 -c:a aac -ac 1 -f ismv; its tfra boxes give video times 0 and 10000000
//   (moofs at 1282 and 3914) and audio times 0 and 6400000 (moofs at 2851 and 4820).
// data/dash: the init and media segments of ffmpeg -f dash -seg_duration 1 -use_timeline 1 of the
//   same video, with clip.mpd shortened by hand; single.mp4 is init-0.m4s, a sidx of both segments
//   and each segment's moof and mdat, at 899 and 2452.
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

    // A manifest of the given periods, written beside the segments in dir and set as the source.
    static DashConverter DashIn(string dir, string name, params string[] periods)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, "<MPD xmlns=\"urn:mpeg:dash:schema:mpd:2011\" type=\"static\" mediaPresentationDuration=\"PT2.0S\">"
            + String.Concat(periods) + "</MPD>");
        DashConverter converter = new DashConverter();
        converter.SetSource(path);
        return converter;
    }

    static string Period(string segments)
    {
        return "<Period><AdaptationSet contentType=\"video\"><Representation id=\"0\" bandwidth=\"8000\">"
            + segments + "</Representation></AdaptationSet></Period>";
    }

    [Fact]
    public void DashSegmentFormsAndPeriodsAreRead()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        try {
            foreach (string name in new[] { "init-0.m4s", "chunk-0-0.m4s", "chunk-0-10240.m4s", "single.mp4" }) {
                File.Copy(Data("dash/" + name), Path.Combine(dir, name));
            }
            // The same two segments under their $Number$ names.
            File.Copy(Data("dash/chunk-0-0.m4s"), Path.Combine(dir, "chunk-0-1.m4s"));
            File.Copy(Data("dash/chunk-0-10240.m4s"), Path.Combine(dir, "chunk-0-2.m4s"));

            // r="-1" repeats to the end, $Number$ counts from 1, and the self-closing
            // Initialization's sourceURL is relative to the manifest.
            string numbered = Period("<SegmentTemplate timescale=\"10240\" media=\"chunk-$RepresentationID$-$Number$.m4s\">"
                + "<Initialization sourceURL=\"init-0.m4s\"/>"
                + "<SegmentTimeline><S t=\"0\" d=\"10240\" r=\"-1\"/></SegmentTimeline></SegmentTemplate>");
            AssertDashServed(DashIn(dir, "numbered.mpd", numbered));

            AssertDashServed(DashIn(dir, "listed.mpd", Period("<SegmentList timescale=\"10240\" duration=\"10240\">"
                + "<Initialization sourceURL=\"init-0.m4s\"/>"
                + "<SegmentURL media=\"chunk-0-0.m4s\"/><SegmentURL media=\"chunk-0-10240.m4s\"/></SegmentList>")));

            // A self-closing template still gives the representation its initialization.
            XElement level = XElement.Parse(DashIn(dir, "template.mpd", Period("<SegmentTemplate timescale=\"10240\" duration=\"10240\""
                + " initialization=\"init-$RepresentationID$.m4s\" media=\"chunk-$RepresentationID$-$Number$.m4s\"/>")).GetManifest())
                .Element("StreamIndex").Element("QualityLevel");
            Assert.Equal("8000", (string)level.Attribute("Bitrate"));
            Assert.NotNull(level.Attribute("CodecPrivateData"));

            // One file, read as a SegmentList's byte ranges or through a SegmentBase's sidx, serves
            // each segment up to its own end.
            foreach (string segments in new[] {
                "<SegmentList timescale=\"10240\" duration=\"10240\"><Initialization range=\"0-834\"/>"
                    + "<SegmentURL mediaRange=\"899-2451\"/><SegmentURL mediaRange=\"2452-3341\"/></SegmentList>",
                "<SegmentBase indexRange=\"835-898\"><Initialization range=\"0-834\"/></SegmentBase>" }) {
                DashConverter converter = DashIn(dir, "single.mpd", Period("<BaseURL>single.mp4</BaseURL>" + segments));
                AssertDashServed(converter);
                Assert.Equal(Slice(Data("dash/single.mp4"), 899, 2452), ReadAll(converter.GetFragment("QualityLevels(8000)/Fragments(video=0)")));
            }

            // Each period's adaptation set is one stream.
            Assert.Equal(2, XElement.Parse(DashIn(dir, "periods.mpd", numbered, numbered).GetManifest()).Elements("StreamIndex").Count());
        }
        finally {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void DurationsReadEveryDesignatorInAnyCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try {
            Assert.Equal(2500000UL, Mpd.GetISO8601DurationUs("PT2.5S"));
            // One month counts 30 days; the M after T is minutes.
            Assert.Equal((32 * 86400UL + 3 * 60 + 2) * 1000000, Mpd.GetISO8601DurationUs("P0Y1M2DT0H3M2S"));
        }
        finally {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    // clip.ismv with every fourcc "from" written as "to".
    static string Patched(params string[] fromTo)
    {
        string text = new string(File.ReadAllBytes(Data("clip.ismv")).Select(b => (char)b).ToArray());
        for (int i = 0; i < fromTo.Length; i += 2) {
            text = text.Replace(fromTo[i], fromTo[i + 1]);
        }
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, text.Select(c => (byte)c).ToArray());
        return path;
    }

    [Fact]
    public void OtherSampleEntriesAndProtectionHeaderVersions()
    {
        PIFFSplitter plain = new PIFFSplitter();
        plain.SetSource(Data("clip.ismv"));
        string codec = (string)XElement.Parse(plain.GetManifest()).Element("StreamIndex").Element("QualityLevel").Attribute("CodecPrivateData");

        // avc3 carries its avcC as avc1 does; an MPEG-4 Part 2 entry carries an esds instead.
        string avc3 = Patched("avc1", "avc3");
        string mp4v = Patched("avc1", "mp4v", "avcC", "esds");
        try {
            PIFFSplitter splitter = new PIFFSplitter();
            splitter.SetSource(avc3);
            Assert.Equal(codec, (string)XElement.Parse(splitter.GetManifest()).Element("StreamIndex").Element("QualityLevel").Attribute("CodecPrivateData"));
            splitter.SetSource(mp4v);
            Assert.Equal("32", (string)XElement.Parse(splitter.GetManifest()).Element("StreamIndex").Element("QualityLevel").Attribute("MaxWidth"));
        }
        finally {
            File.Delete(avc3);
            File.Delete(mp4v);
        }

        // A moov whose version 1 pssh lists one key ID before its four bytes of data.
        byte[] moov = Encoding.ASCII.GetBytes("\0\0\0\x40moov\0\0\0\x38pssh\x01\0\0\0").Concat(new byte[16])
            .Concat(new byte[] { 0, 0, 0, 1 }).Concat(Enumerable.Repeat((byte)9, 16))
            .Concat(new byte[] { 0, 0, 0, 4, 1, 2, 3, 4 }).ToArray();
        BoxParser parser = new BoxParser();
        parser.Parse(new MemoryStream(moov), 0, (ulong)moov.Length);
        CommonMediaFormat.Presentation presentation = new CommonMediaFormat.Presentation();
        parser.Apply(presentation);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, presentation.rmheader);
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
