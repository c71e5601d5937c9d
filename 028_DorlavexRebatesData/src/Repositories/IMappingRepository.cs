using System;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Data.Repositories
{
    /// <summary>
    /// Gives the RBTMapping row that points at a named element of a project's source database.
    /// </summary>
    public interface IMappingRepository
    {
        Task<Guid> GetOrCreateMappingId(int databaseId, string mappedToName, MappingType type);
    }
}
