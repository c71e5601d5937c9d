/*
 * Looks up one budget mapping by its ID and maps it to the model, optionally attaching its
 * statistical streams. The mapping row is read first, and the stream set is queried only when that
 * row exists, filtered on the found mapping's ID.
 */
using System.Data.Entity;
using Dorlavex.FS.Entities;
using System.Linq;
using Shared.CQS;
using AutoMapper;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetBudgetMappingByID
{
    public class GetBudgetMappingByIDHandler : IQueryHandler<GetBudgetMappingByIDQuery, Models.BudgetMapping>
    {
        private readonly DbSet<EFBudgetMappingStatisticalStream> _dbBudgetMappingsStatisticalStreams;
        private readonly DbSet<EFBudgetMapping> _dbBudgetMappings;
        private readonly IMapper _mapper;

        public GetBudgetMappingByIDHandler(DbSet<EFBudgetMapping> dbBudgetMappings, 
            DbSet<EFBudgetMappingStatisticalStream> dbBudgetMappingsStatisticalStreams, IMapper mapper)
        {
            _dbBudgetMappings = dbBudgetMappings;
            _dbBudgetMappingsStatisticalStreams = dbBudgetMappingsStatisticalStreams;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public Models.BudgetMapping Handle(GetBudgetMappingByIDQuery query)
        {
            // FirstOrDefault yields null when no row has the ID, and that case returns null before
            // any stream query runs.
            var result = _mapper.Map<BudgetMapping>(_dbBudgetMappings.Where(budgetMap => budgetMap.ID == query.BudgetMappingID).FirstOrDefault());
            if (result == null)
                return null;

            // ToList runs the filter in the database, so the mapping runs in memory; Select is
            // lazy, so each enumeration maps the rows again.
            result.StatisticalStreams = query.IncludeDetails ? _dbBudgetMappingsStatisticalStreams.Where(budgetMapStatsStream => budgetMapStatsStream.BudgetMappingID == result.ID).ToList().Select(budgetMapStatsStream => _mapper.Map<Models.BudgetMappingStatisticalStream>(budgetMapStatsStream)) : Enumerable.Empty<BudgetMappingStatisticalStream>();

            return result;
        }
    }
}
