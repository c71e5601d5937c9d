/*
 * Supplies a SyncS3Settings object through a single parameterless call.
 */
namespace Dorlavex.Master.Contexts
{
    public interface ISyncS3SettingsProvider
    {
        SyncS3Settings GetSettings();
    }
}
