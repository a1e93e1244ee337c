/*
 * Defines the four-character type codes that CreateBox compares against, each packed into a uint.
 * The codes are static fields computed when the class is first used, and CreateBox compares them
 * with ==. Beyond box types, it also defines handler and codec codes.
 */
namespace GalnoTra
{
    class FourCC
    {
        /// <summary>
        /// Packs the first character into the top byte, so the code matches four type bytes read
        /// most significant first; 'f','t','y','p' gives 0x66747970.
        /// </summary>
        private static uint Make(char a, char b, char c, char d)
        {
            // Each char is cast to byte first, so only its low 8 bits count.
            return (byte)d | (uint)((byte)c << 8) | (uint)((byte)b << 16) | (uint)((byte)a << 24);
        }
        /// <summary>
        /// These are mutable static fields rather than constants, so they cannot be used as switch
        /// case labels.
        /// </summary>
        public static uint uuid = Make('u', 'u', 'i', 'd');
        public static uint ftyp = Make('f', 't', 'y', 'p');
        public static uint moov = Make('m', 'o', 'o', 'v');
        public static uint mvhd = Make('m', 'v', 'h', 'd');
        public static uint pssh = Make('p', 's', 's', 'h');
        public static uint trak = Make('t', 'r', 'a', 'k');
        public static uint tkhd = Make('t', 'k', 'h', 'd');
        public static uint mdia = Make('m', 'd', 'i', 'a');
        public static uint mdhd = Make('m', 'd', 'h', 'd');
        public static uint hdlr = Make('h', 'd', 'l', 'r');
        public static uint minf = Make('m', 'i', 'n', 'f');
        public static uint stbl = Make('s', 't', 'b', 'l');
        public static uint stsd = Make('s', 't', 's', 'd');
        public static uint mp4a = Make('m', 'p', '4', 'a');
        public static uint enca = Make('e', 'n', 'c', 'a');
        public static uint esds = Make('e', 's', 'd', 's');
        public static uint sinf = Make('s', 'i', 'n', 'f');
        public static uint schi = Make('s', 'c', 'h', 'i');
        public static uint tenc = Make('t', 'e', 'n', 'c');
        public static uint mp4v = Make('m', 'p', '4', 'v');
        public static uint avc1 = Make('a', 'v', 'c', '1');
        public static uint avc2 = Make('a', 'v', 'c', '2');
        public static uint avc3 = Make('a', 'v', 'c', '3');
        public static uint encv = Make('e', 'n', 'c', 'v');
        public static uint avcC = Make('a', 'v', 'c', 'C');
        public static uint sidx = Make('s', 'i', 'd', 'x');
        public static uint moof = Make('m', 'o', 'o', 'f');
        public static uint mdat = Make('m', 'd', 'a', 't');
        public static uint mfra = Make('m', 'f', 'r', 'a');
        public static uint tfra = Make('t', 'f', 'r', 'a');
        public static uint mfro = Make('m', 'f', 'r', 'o');
        public static uint styp = Make('s', 't', 'y', 'p');
        //handler type
        public static uint vide = Make('v', 'i', 'd', 'e');
        public static uint soun = Make('s', 'o', 'u', 'n');
        public static uint hint = Make('h', 'i', 'n', 't');
        public static uint meta = Make('m', 'e', 't', 'a');
        //codec type
        public static uint h264 = Make('h', '2', '6', '4');
        public static uint aacl = Make('a', 'a', 'c', 'l');
    }
}
