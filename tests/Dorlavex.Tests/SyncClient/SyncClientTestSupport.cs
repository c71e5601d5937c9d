/*
 * Test helpers for the sync client tests: a throwaway temp directory, a logger that keeps only
 * warnings, and helpers that run a tabular part generator to the end and split a part's bytes into
 * text lines.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dorlavex.Sync.Client;
using Shared.Logging.Logger;

namespace Dorlavex.Tests.SyncClient
{
    /// <summary>A temporary folder for the files a test makes; deleted afterwards.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The GUID in "N" format is 32 hex digits with no hyphens, so each instance gets its
            // own directory and parallel tests do not share files.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "syncclient-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// The root path goes first and the names follow in order, so File("a", "b.csv") gives
        /// "&lt;root&gt;/a/b.csv".
        /// </summary>
        public string File(params string[] names) => System.IO.Path.Combine(new[] { Path }.Concat(names).ToArray());

        public void Dispose()
        {
            // Only an IOException, such as a file still open, is swallowed, so a cleanup problem
            // of that kind does not fail a test that passed; other exceptions still propagate.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    /// <summary>Keeps the warnings a part generator logs.</summary>
    public sealed class WarningsLogger : ILogger
    {
        public ConcurrentQueue<string> Warnings { get; } = new ConcurrentQueue<string>();
        public void Debug(string message) { }
        public void Debug(string message, params object[] args) { }
        public void Info(string message) { }
        public void Info(string message, params object[] args) { }
        public void Warn(string message) => Warnings.Enqueue(message);
        /// <summary>
        /// The arguments are formatted into the message first, so the queue holds the finished
        /// warning text.
        /// </summary>
        public void Warn(string message, params object[] args) => Warnings.Enqueue(string.Format(message, args));
        public void Error(string message) { }
        public void Error(string message, params object[] args) { }
        public void Dispose() { }
    }

    internal static class Parts
    {
        /// <summary>Runs the generator to the end and returns the parts it queued, in order.</summary>
        public static List<PartQueueEntry> Generate(AbstractTabularDataItemPartGenerator generator)
        {
            // The generator is waited on to completion before its queue is read, so the list holds
            // the parts it queued.
            generator.GenerateParts(null).Wait();
            return generator.Queue.GetConsumingEnumerable().ToList();
        }

        /// <summary>
        /// A leading byte-order mark is stripped and both CRLF and LF split lines; empty entries
        /// are kept, so "a\nb\n" gives "a", "b", "".
        /// </summary>
        public static string[] Lines(PartQueueEntry part) =>
            Encoding.UTF8.GetString(part.ItemPart.Bytes).TrimStart('\uFEFF').Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
    }
}
