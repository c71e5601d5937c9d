using System;

namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// One line of a source's sync log (api/sources/{id}/logs). The server sets SourceID from the
    /// route.
    /// </summary>
    public class LogEntryDto
    {
        public int SourceID { get; set; }

        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// E.g. "DEBUG", "INFO", "WARNING", "ERROR".
        /// </summary>
        public string Severity { get; set; }

        public string Detail { get; set; }
    }
}
