/*
 * Tells whether a retry policy run ended in success or failure.
 */
namespace Dorlavex.Sync.Client.SyncApi
{
    internal enum OutcomeType
    {
        Successful,
        Failure
    }
}
