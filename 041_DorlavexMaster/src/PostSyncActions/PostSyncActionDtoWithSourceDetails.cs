/*
 * Extends the post-sync action DTO with the name of its source.
 */
namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionDtoWithSourceDetails : PostSyncActionDto
    {
        public string SourceName { get; set; }
    }
}
