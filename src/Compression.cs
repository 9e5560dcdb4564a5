/*
 * Wraps Deflate compression for byte arrays. Compress writes the input through a DeflateStream
 * into memory and copies the result out, and DeCompress reverses this into a buffer whose size the
 * caller must already know. ReadAllBytesFromStream loops because a single Read may return fewer
 * bytes than asked.
 */
#region Using Directives

using System.IO;
using System.IO.Compression;

#endregion

namespace BRIRIVO
{
    public class Compression
    {
        public static byte[] Compress(byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream();
            DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress, true);
            deflateStream.Write(data, 0, data.Length);
            // Closing the deflate stream flushes its last block, and leaveOpen set to true keeps
            // the memory stream readable afterwards.
            deflateStream.Close();

            byte[] compressed = new byte[memoryStream.Length];
            memoryStream.Position = 0;
            memoryStream.Read(compressed, 0, compressed.Length);

            return compressed;
        }

        public static byte[] DeCompress(byte[] data, int originalSize)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);

            // originalSize must be the uncompressed length, since the buffer is never resized.
            byte[] decompressed = new byte[originalSize];
            memoryStream.Position = 0;
            ReadAllBytesFromStream(deflateStream, decompressed);

            return decompressed;
        }

        public static int ReadAllBytesFromStream(Stream stream, byte[] buffer)
        {
            int offset = 0;
            int bytesRead;
            // The loop ends when Read returns 0, either at end of stream or once the buffer is
            // full and the requested count drops to zero.
            while ((bytesRead = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
            {
                offset += bytesRead;
            }
            return offset;
        }
    }
}
