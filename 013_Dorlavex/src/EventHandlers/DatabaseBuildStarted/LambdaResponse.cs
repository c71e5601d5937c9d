/*
 * Deserialisation target for a build lambda's reply: a status, optional extraction and ingestion
 * completion times, and a message.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public class LambdaResponse
    {
        /// <summary>
        /// StringEnumConverter reads and writes Status as the enum member name, not its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DesignerBuildStatus Status { get; set; }

        public DateTimeOffset? ExtractionCompletionTime { get; set; }

        public DateTimeOffset? IngestionCompletionTime { get; set; }

        public string Message { get; set; }
    }
}
