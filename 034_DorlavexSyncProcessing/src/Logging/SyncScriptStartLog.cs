/*
 * JSON log record for the start of a sync script run. The Order values put ID first and
 * SyncScriptID second, ahead of Trigger.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Sync.Processing.Logging
{
    public class SyncScriptStartLog
    {
        [JsonProperty(Order = -2)]
        public System.Guid ID { get; set; }

        [JsonProperty(Order = -1)]
        public int SyncScriptID { get; set; }

        /// <summary>
        /// Written as the enum member's name, not its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SyncScriptTrigger Trigger { get; set; }
    }
}
