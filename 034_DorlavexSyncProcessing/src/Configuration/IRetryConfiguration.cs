/*
 * Retry counts used when processing a source or an item.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IRetryConfiguration
    {
        int ProcessSourceRetryCount { get; }
        int ProcessItemRetryCount { get; }

    }
}
