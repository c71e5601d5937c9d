/*
 * Carries the caller-supplied comment for a post-sync action revert.
 */
namespace Dorlavex.Master.PostSyncActions.Revert
{
	public class PostSyncActionRevertRequest
	{
		public string Comment { get; set; }
	}
}
