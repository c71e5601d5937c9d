/*
 * What started a sync script: manual, source processing or manual preview.
 */
namespace Dorlavex.Sync.Processing.Logging
{
    public enum SyncScriptTrigger
    {
        Manual,
        SourceProcessing,
        PreviewManual
    }
}
