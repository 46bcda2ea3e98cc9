// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.StringCompressor: a string GZip-compressed into Base64 text and back.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public static class StringCompressor
    {
        public static string Compress(string text)
        {
            var output = new MemoryStream();
            using (var zip = new GZipStream(output, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                zip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public static string Decompress(string text)
        {
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
