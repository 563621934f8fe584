/*
 * Static stream helpers. ReadFully fills a buffer range exactly or throws, and Copy pumps one
 * stream into another through a caller-supplied buffer. The private constructor prevents
 * instances.
 */
namespace LorbeDor.Class
{
    using System;
    using System.IO;

    public class StreamUtils
    {
        public static void ReadFully(Stream stream, byte[] buffer)
        {
            ReadFully(stream, buffer, 0, buffer.Length);
        }

        public static void ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if ((offset < 0) || (offset > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            // offset may equal buffer.Length only when count is 0. Example: with a 12-byte buffer,
            // offset 10 and count 5 sum to 15, which exceeds 12 and throws.
            if ((count < 0) || ((offset + count) > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until count
            // reaches 0. A 0 return before that means the stream ended early.
            while (count > 0)
            {
                int num = stream.Read(buffer, offset, count);
                if (num <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += num;
                count -= num;
            }
        }

        public static void Copy(Stream source, Stream destination, byte[] buffer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length < 128)
            {
                throw new ArgumentException("Buffer is too small", "buffer");
            }
            bool copying = true;
            while (copying)
            {
                int num = source.Read(buffer, 0, buffer.Length);
                if (num > 0)
                {
                    destination.Write(buffer, 0, num);
                }
                else
                {
                    // A 0 return from Read marks the end of the source; the destination is
                    // flushed, but neither stream is closed.
                    destination.Flush();
                    copying = false;
                }
            }
        }

        private StreamUtils()
        {
        }
    }
}
