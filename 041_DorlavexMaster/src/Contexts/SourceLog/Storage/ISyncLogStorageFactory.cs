/*
 * Factory whose only member, Create, returns an ISyncLogStorage.
 */
namespace Dorlavex.Master.Contexts.SourceLog.Storage;

public interface ISyncLogStorageFactory
{
    ISyncLogStorage Create();
}
