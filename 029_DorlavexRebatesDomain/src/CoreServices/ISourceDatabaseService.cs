using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// Reads element ids and entity names from one source database.
    /// </summary>
    public interface ISourceDatabaseService
    {
        ValueTask<int> GetElementIDAsync(MappingType type, string name);

        ValueTask<IDictionary<EntityIdentifier, string>> GetEntityNamesAsync(IEnumerable<EntityIdentifier> entityIdentifiers);
    }
}
