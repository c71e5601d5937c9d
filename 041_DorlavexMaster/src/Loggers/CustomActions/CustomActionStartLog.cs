/*
 * Start-of-run record for a custom action, written as JSON with ID first and the trigger as its
 * enum name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Master.Loggers.CustomActions;

public class CustomActionStartLog
{
    [JsonProperty(Order = -1)]
    public int CustomActionID { get; set; }

    [JsonProperty(Order = -2)]
    public Guid ID { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public CustomActionTrigger Trigger { get; set; }
}
