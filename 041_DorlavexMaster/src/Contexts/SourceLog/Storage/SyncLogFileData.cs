/*
 * Sync log file from storage: a display name plus a content stream.
 */
using System.IO;

namespace Dorlavex.Master.Contexts.SourceLog.Storage
{
    public class SyncLogFileData
    {
        public string FileName { get; set; }
        public Stream Content { get; set; }
    }
}
