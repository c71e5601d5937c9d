/*
 * Produces an ISourceStorage through a single Create call.
 */
namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public interface ISourceStorageFactory
    {
        ISourceStorage Create();
    }
}
