using System;
using System.IO;

namespace JalneLia.Class
{
    /// <summary>
    /// Various helper routines for streams.
    /// </summary>
    public class StreamUtils
    {
        /// <summary>
        /// Read from a stream ensuring the buffer is full.
        /// </summary>
        /// <param name="stream">The stream to read.</param>
        /// <param name="buffer">The buffer to fill.</param>
        public static void ReadFully(Stream stream, byte[] buffer)
        {
            ReadFully(stream, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Read from a stream ensuring the buffer is full.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset from the start of the buffer to read data into.</param>
        /// <param name="count">The number of bytes to read.</param>
        public static void ReadFully(Stream stream, byte[] buffer, int offset, int count) {
            // Arguments are checked before any read, so a bad call consumes nothing from the
            // stream.
            if ( stream == null ) {
                throw new ArgumentNullException("stream");
            }

            if ( buffer == null ) {
                throw new ArgumentNullException("buffer");
            }
	
            if ( offset < 0 || offset > buffer.Length ) {
                throw new ArgumentOutOfRangeException("offset");
            }
		
            // Offset equal to buffer length is allowed only with count zero, which reads nothing.
            if ( (count < 0) || ((offset + count) > buffer.Length) ) {
                throw new ArgumentOutOfRangeException("count");
            }

            // Read may return fewer bytes than asked, so loop until the whole range is filled.
            while ( count > 0 ) {
                int readCount = stream.Read(buffer, offset, count);
                // Zero means end of stream; stopping short would leave part of the buffer
                // unfilled, so it throws instead.
                if ( readCount <= 0 ) {
                    throw new EndOfStreamException();
                }
                offset += readCount;
                count -= readCount;
            }
        }

        /// <summary>
        /// Copy the contents of one stream to another.
        /// </summary>
        /// <param name="source">The stream to source data from.</param>
        /// <param name="destination">The stream to write data to.</param>
        /// <param name="buffer">The buffer to use during copying.</param>
        public static void Copy(Stream source, Stream destination, byte[] buffer)
        {
            if ( source == null ) {
                throw new ArgumentNullException("source");
            }

            if ( destination == null ) {
                throw new ArgumentNullException("destination");
            }

            if ( buffer == null ) {
                throw new ArgumentNullException("buffer");
            }
		
            // Ensure a reasonable size of buffer is used without being prohibitive.
            if ( buffer.Length < 128 ) {
                throw new ArgumentException("Buffer is too small", "buffer");
            }

            bool copying = true;

            // Loops until Read returns zero, the end of the source; a short read alone does not
            // end the copy.
            while ( copying ) {
                int bytesRead = source.Read(buffer, 0, buffer.Length);
                if ( bytesRead > 0 ) {
                    destination.Write(buffer, 0, bytesRead);
                }
                else {
                    // Flush only after the last write so buffered data reaches the destination;
                    // neither stream is closed.
                    destination.Flush();
                    copying = false;
                }
            }
        }

        // Prevent instances from being created.
        private StreamUtils() {}
    }
}
