using System.Collections.Generic;

namespace Dorlavex.Master.PostSyncActions.Logs
{
    /// <summary>
    /// Maps the lower-camel names used by callers onto the log entity's property names, for
    /// example "start" to "Start".
    /// </summary>
    public class PostSyncActionLogsMapModelToEntitiesProvider : IPostSyncActionLogsMapModelToEntitiesProvider
    {
        public Dictionary<string, string> ModelToEntityPropertiesMap => new()
        {
            {"id", "ID"},
            {"start", "Start"},
            {"end", "End"},
            {"duration", "Duration"},
            {"result", "Result"},
            {"output", "Output"}
        };
    }
}
