/*
 * Holds one fixed message string that validation code can refer to by name.
 */
namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// Validation messages of post-sync actions.
    /// </summary>
    public static class Messages_PostSyncActions
    {
        /// <summary>
        /// Being const, this text is copied into callers when they compile, so changing it means
        /// rebuilding them.
        /// </summary>
        public const string PostSyncActionStagingItemTemplateIsNotUniqueOnTargetSource =
            "Another post-sync action of this source already loads into this item of the target source.";
    }
}
