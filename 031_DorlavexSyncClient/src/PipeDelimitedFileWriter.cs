/*
 * Writes rows of pipe-separated cells through a StreamWriter that it owns and disposes. It tracks
 * whether the cursor is at the start of a line so that only the cells after the first get a
 * leading "|".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorlavex.Sync.Client
{
    public class PipeDelimitedFileWriter : IDisposable
    {
        public PipeDelimitedFileWriter(string filepath)
        {
            writer = new StreamWriter(filepath);
        }

        public PipeDelimitedFileWriter(Stream stream)
        {
            writer = new StreamWriter(stream);
        }

        public void Close()
        {
            writer.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Flush()
        {
            writer.Flush();
        }

        public void Write(IEnumerable<string> cells)
        {
            foreach (var cell in cells)
                Write(cell);
        }

        /// <summary>
        /// Null becomes an empty cell. Example: Write("a"), Write("b"), WriteLine() produces a,
        /// then |, then b, then a line break. Each cell is quote-wrapped unless quotesWrap is
        /// false.
        /// </summary>
        public void Write(string output, bool quotesWrap = true)
        {
            output = output ?? "";

            if (!newLine)
                writer.Write("|");
            newLine = false;

            if (quotesWrap)
                writer.Write(Utilities.DoubleQuoteWrap(output));
            else
                writer.Write(output);
        }

        public void WriteLine(IEnumerable<string> cells)
        {
            Write(cells);
            WriteLine("");
        }

        /// <summary>
        /// Writing any text here adds it after the current cells with no separator, then starts a
        /// new line.
        /// </summary>
        public void WriteLine(string output = "")
        {
            writer.WriteLine(output);
            newLine = true;
        }

        /// <summary>
        /// The flag makes repeated Dispose calls harmless. The StreamWriter is disposed whatever
        /// the value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            writer.Dispose();
            disposed = true;
        }

        private readonly StreamWriter writer;
        private bool disposed;
        private bool newLine = true;
    }
}
