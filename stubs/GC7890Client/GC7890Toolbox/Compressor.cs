// Stand-in for GC7890Toolbox.Compressor of the maker's GC7890 driver library (on System.IO.Compression).
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GC7890Toolbox
{
    /// <summary>Packs a text into compressed bytes and back (UTF-8).</summary>
    public static class Compressor
    {
        public enum CompressionMethod
        {
            Gzip,
        }

        public static byte[] Compress(string text, CompressionMethod method)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                }
                return packed.ToArray();
            }
        }

        public static string DecompressToString(byte[] data, CompressionMethod method)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
