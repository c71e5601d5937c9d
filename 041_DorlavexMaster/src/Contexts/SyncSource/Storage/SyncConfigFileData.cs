/*
 * Pairs a retrieved sync configuration file's stored name with a stream of its content.
 */
using System.IO;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public class SyncConfigFileData
    {
        public string FileName { get; set; }
        public Stream Content { get; set; }
    }
}
