using System;
using System.IO;
using GalnoTra;

/// <summary>
/// Does what the player's cache does with a local or http source: prints the Smooth Streaming
/// manifest of a .ismv/.mp4 (PIFF) or .mpd (DASH) source and, given a fragment request such as
/// "QualityLevels(0)/Fragments(video=0)", the size of that fragment.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1) {
            Console.Error.WriteLine("usage: mono GalnoTraExample.exe <file.ismv|file.mp4|file.mpd|http url> [QualityLevels(n)/Fragments(video=t)]");
            return 2;
        }
        // The library traces every box it reads to the console; only the results go to stdout.
        TextWriter stdout = Console.Out;
        Console.SetOut(TextWriter.Null);
        string manifest;
        Stream fragment = null;
        if (args[0].EndsWith("mpd", StringComparison.OrdinalIgnoreCase)) {
            DashConverter converter = new DashConverter();
            converter.SetSource(args[0]);
            manifest = converter.GetManifest();
            if (args.Length > 1) {
                fragment = converter.GetFragment(args[1]);
            }
        }
        else {
            PIFFSplitter splitter = new PIFFSplitter();
            splitter.SetSource(args[0]);
            manifest = splitter.GetManifest();
            if (args.Length > 1) {
                fragment = splitter.GetFragment(args[1]);
            }
        }
        stdout.WriteLine(manifest);
        if (args.Length > 1) {
            if (fragment == null) {
                stdout.WriteLine("fragment {0}: not found", args[1]);
                return 1;
            }
            // Read as the player reads the cache response: from the stream's current position.
            MemoryStream copy = new MemoryStream();
            fragment.CopyTo(copy);
            stdout.WriteLine("fragment {0}: {1} bytes", args[1], copy.Length);
        }
        return 0;
    }
}
