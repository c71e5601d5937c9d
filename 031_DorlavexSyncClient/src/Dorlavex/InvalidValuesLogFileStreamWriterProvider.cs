using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Shared.Logging.Logger;

namespace Dorlavex
{
    /// <summary>
    /// Opens invalid-values log files. Within one provider's lifetime (one item sync, or one
    /// request scope on the server) the first writer for a path starts the file afresh and later
    /// writers for the same path append, so items whose names share a log file all keep their
    /// lines. Writers still open when the provider is disposed are closed then.
    /// </summary>
    public class InvalidValuesLogFileStreamWriterProvider : IInvalidValuesLogFileStreamWriterProvider, IDisposable
    {
        private readonly object _lock = new object();
        private readonly HashSet<string> _startedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<StreamWriter> _writers = new List<StreamWriter>();
        private bool _isDisposed;

        public InvalidValuesLogFileStreamWriterProvider(ILogger logger)
        {
            Logger = logger;
        }

        private ILogger Logger { get; }

        public StreamWriter NewStreamWriter(string path)
        {
            var fullPath = Path.GetFullPath(path);
            lock (_lock)
            {
                if (_isDisposed) throw new ObjectDisposedException(nameof(InvalidValuesLogFileStreamWriterProvider));

                var directory = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var append = !_startedPaths.Add(fullPath);
                var stream = new FileStream(fullPath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                _writers.Add(writer);
                Logger?.Debug($"Invalid values are logged to '{fullPath}'.");
                return writer;
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (_isDisposed) return;
                _isDisposed = true;
                foreach (var writer in _writers)
                {
                    writer.Dispose();
                }
                _writers.Clear();
            }
        }
    }
}
