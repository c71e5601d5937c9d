using Shared.ContextHelpers;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    /// <summary>
    /// Maps the post-sync action history model's property names onto the history entity's.
    /// </summary>
    public interface IPostSyncActionHistoriesMapModelToEntitiesProvider : IModelToEntityPropertiesMappingProvider
    {
    }
}
