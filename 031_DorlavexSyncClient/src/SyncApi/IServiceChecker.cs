/*
 * Fetches a ServiceStatus asynchronously, in one call taking no arguments.
 */
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    public interface IServiceChecker
    {
        Task<ServiceStatus> GetStatus();
    }
}
