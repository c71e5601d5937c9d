
/*
 * Resolves view columns from a PostSyncActionPreviewRequest.
 */
namespace Dorlavex.Master.PostSyncActions
{
    public interface IViewColumnResolver
	{
		ResolveColumnsResponse ResolveColumns(PostSyncActionPreviewRequest request);
	}
}
