/*
 * Asynchronously fetches the list of snapshot period types.
 */
using Dorlavex.Sync.CrossRuntime;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public interface ISnapshotPeriodTypeProvider
    {
        Task<List<SnapshotPeriodType>> GetSnapshotPeriodTypes();
    }
}
