/*
 * Returns all budget mappings for one database as models; an unknown database yields an empty
 * sequence, not null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Shared.CQS;
using AutoMapper;
using Dorlavex.FS.Entities;

namespace Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID
{
    public class GetBudgetMappingsByDatabaseIDHandler : IQueryHandler<GetBudgetMappingsByDatabaseIDQuery, IEnumerable<Models.BudgetMapping>>
    {
        private readonly DbSet<EFBudgetMapping> _dbBudgetMappings;
        private readonly IMapper _mapper;

        public GetBudgetMappingsByDatabaseIDHandler(DbSet<EFBudgetMapping> dbBudgetMappings, IMapper mapper)
        {
            _dbBudgetMappings = dbBudgetMappings;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public IEnumerable<Models.BudgetMapping> Handle(GetBudgetMappingsByDatabaseIDQuery query)
        {
            // ToList executes the filter against the database first, so the mapper runs in memory
            // on loaded entities; the Select is deferred and maps again on each enumeration of the
            // returned sequence.
            return _dbBudgetMappings.Where(budgetMapping => budgetMapping.DatabaseID == query.DatabaseID).ToList().Select(
                   budgetMapping =>
                   {
                       return _mapper.Map<Models.BudgetMapping>(budgetMapping);
                   });
        }
    }
}
