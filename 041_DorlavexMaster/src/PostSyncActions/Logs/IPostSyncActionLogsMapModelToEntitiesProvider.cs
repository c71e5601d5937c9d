using Shared.ContextHelpers;

namespace Dorlavex.Master.PostSyncActions.Logs
{
    /// <summary>
    /// Maps the post-sync action log model's property names onto the log entity's.
    /// </summary>
    public interface IPostSyncActionLogsMapModelToEntitiesProvider : IModelToEntityPropertiesMappingProvider
    {
    }
}
