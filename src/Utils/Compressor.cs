/*
 * Compresses and decompresses byte arrays as gzip through SharpZipLib streams that run over
 * in-memory buffers.
 */
using UnityEngine;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace Game.Utils
{
    /// <summary>
    /// 压缩器
    /// </summary>
    public class Compressor
    {
        /// <summary>
        /// 压缩bytes
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] bytes)
        {
            MemoryStream stream = new MemoryStream();

            GZipOutputStream zipStream = new GZipOutputStream(stream);

            zipStream.Write(bytes, 0, bytes.Length);

            // Closing the gzip stream flushes its last block and trailer into the MemoryStream, so
            // ToArray must run after it. MemoryStream.ToArray still works once the stream is
            // closed.
            zipStream.Close();

            return stream.ToArray();
        }

        /// <summary>
        ///解压bytes
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Uncompress(byte[] bytes)
        {
            MemoryStream outStream = new MemoryStream();

            MemoryStream inStream = new MemoryStream(bytes);

            GZipInputStream zipStream = new GZipInputStream(inStream);

            byte[] buf = new byte[1024];

            int count = 0;

            // Read returns 0 only at the end of the data. A 2500-byte payload is copied in chunks
            // of 1024, 1024 and 452 bytes. Input that is not valid gzip makes GZipInputStream
            // throw.
            while ((count = zipStream.Read(buf, 0, buf.Length)) != 0)
            {
                outStream.Write(buf, 0, count);
            }

            inStream.Dispose();
            inStream.Close();
            zipStream.Close();

            return outStream.ToArray();
        }

    }
}
