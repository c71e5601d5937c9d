/*
 * Exposes budget mappings as handler objects: two queries (one mapping by id, all mappings of a
 * database) and two commands (create, delete). Callers dispose the service once done with its
 * handlers.
 */
using System.Collections.Generic;
using Dorlavex.FS.Handlers.CreateNewBudgetMapping;
using Dorlavex.FS.Handlers.DeleteBudgetMapping;
using Dorlavex.FS.Handlers.GetBudgetMappingByID;
using Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS
{
    public interface IBudgetMappingsService : System.IDisposable
    {
        IQueryHandler<GetBudgetMappingByIDQuery, BudgetMapping> GetBudgetMappingByID { get; }

        IQueryHandler<GetBudgetMappingsByDatabaseIDQuery, IEnumerable<BudgetMapping>> GetBudgetMappingsByDatabaseID { get; }

        ICommandHandler<CreateNewBudgetMappingCommand> CreateNewBudgetMapping { get; }

        ICommandHandler<DeleteBudgetMappingCommand> DeleteBudgetMapping { get; }
    }
}
