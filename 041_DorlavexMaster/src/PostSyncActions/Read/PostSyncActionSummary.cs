/*
 * Flattens a post-sync action into list-row values, casting its typed name and type to plain
 * strings at construction so the row holds no value objects.
 */
using Dorlavex.ETL.PostSyncActions;

namespace Dorlavex.Master.PostSyncActions.Read
{
    /// <summary>
    /// One row of a source's post-sync action list.
    /// </summary>
    public class PostSyncActionSummary
    {
        public PostSyncActionSummary(int id, PostSyncActionName name, PostSyncActionType type, bool isEnabled)
        {
            Id = id;
            Name = (string)name;
            Type = (string)type;
            IsEnabled = isEnabled;
        }

        public int Id { get; }
        public string Name { get; }
        public string Type { get; }
        public bool IsEnabled { get; }
    }
}
