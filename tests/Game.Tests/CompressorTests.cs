/*
 * Checks that Compressor.Compress produces standard gzip, which System.IO.Compression can read,
 * and that Uncompress gives back the exact input. It covers an input longer than one read chunk
 * and an empty array.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Game.Utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J21: Compressor on the real SharpZipLib.
    /// </summary>
    public class CompressorTests
    {
        [Fact]
        public void CompressGivesGzipThatComesBackUnchanged()
        {
            // More than one 1024-byte read chunk, and the empty array.
            byte[] input = Encoding.UTF8.GetBytes(new string('森', 1500) + "forest");
            foreach (byte[] bytes in new[] { input, new byte[0] })
            {
                byte[] packed = Compressor.Compress(bytes);
                // 0x1f 0x8b are the two magic bytes at the start of every gzip stream.
                Assert.Equal(new byte[] { 0x1f, 0x8b }, packed[..2]);
                Assert.Equal(bytes, Compressor.Uncompress(packed));

                MemoryStream output = new MemoryStream();
                using (GZipStream gzip = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress))
                    gzip.CopyTo(output);
                Assert.Equal(bytes, output.ToArray());
            }
            // The input is 1500 three-byte characters plus 6 bytes, 4506 bytes in all, so the
            // packed form must be under 450 bytes.
            Assert.True(Compressor.Compress(input).Length < input.Length / 10);
        }
    }
}
