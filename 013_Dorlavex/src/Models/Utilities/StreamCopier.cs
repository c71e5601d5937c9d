/*
 * Copies the whole of a seekable input stream into a seekable output stream. The input keeps its
 * position and the output is rewound for reading.
 */
using System;
using System.IO;

namespace Dorlavex.Models.Utilities
{
    public class StreamCopier
    {
        /// <summary>
        /// Both streams must be non-null and seekable; otherwise ArgumentNullException or
        /// ArgumentException names the offending parameter.
        /// </summary>
        public StreamCopier(Stream inputStream, Stream outputStream)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException("inputStream");
            }
            if (!inputStream.CanSeek)
            {
                throw new ArgumentException("Stream must be seekable.", "inputStream");
            }
            if (outputStream == null)
            {
                throw new ArgumentNullException("outputStream");
            }
            if (!outputStream.CanSeek)
            {
                throw new ArgumentException("Stream must be seekable.", "outputStream");
            }
            OutputStream = outputStream;
            InputStream = inputStream;
        }

        private Stream InputStream { get; }
        private Stream OutputStream { get; }

        /// <summary>
        /// Writing starts at the output's current position and nothing is truncated. E.g. an input
        /// at position 10 of 100 bytes writes all 100 bytes; afterwards the input is back at 10 and
        /// the output at 0.
        /// </summary>
        public void Copy()
        {
            var startPosition = InputStream.Position;
            InputStream.Seek(0, SeekOrigin.Begin);
            InputStream.CopyTo(OutputStream);
            OutputStream.Seek(0, SeekOrigin.Begin);
            InputStream.Seek(startPosition, SeekOrigin.Begin);
        }
    }
}
