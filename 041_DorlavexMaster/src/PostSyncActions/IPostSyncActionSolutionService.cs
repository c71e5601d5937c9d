/*
 * Creates or updates a post-sync action for a source from a request, with a session ID.
 */
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;

namespace Dorlavex.Master.PostSyncActions
{
    public interface IPostSyncActionSolutionService
	{
		void CreateOrUpdate(int sourceId, PostSyncActionCreateOrUpdateRequest createOrUpdateRequest, string sessionId);
	}
}
