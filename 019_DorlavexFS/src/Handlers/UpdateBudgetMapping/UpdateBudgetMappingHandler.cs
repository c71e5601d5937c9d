/*
 * Applies an edited budget mapping to its stored entity and replaces that mapping's statistical
 * streams as a whole. The entity is found by the model's ID and overwritten by the mapper. Every
 * stored stream for that ID is then removed, and the command's streams, if any, are mapped and
 * added under the same entity. All changes stay pending until the context is saved.
 */
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateBudgetMapping
{
    public class UpdateBudgetMappingHandler : ICommandHandler<UpdateBudgetMappingCommand>
    {
        private readonly DbSet<EFBudgetMappingStatisticalStream> _dbBudgetMappingStatisticalStreams;

        private readonly DbSet<EFBudgetMapping> _dbBudgetMappings;
        private readonly IMapper _mapper;

        public UpdateBudgetMappingHandler(DbSet<EFBudgetMapping> dbBudgetMappings, DbSet<EFBudgetMappingStatisticalStream> dbBudgetMappingStatisticalStreams, IMapper mapper)
        {
            _dbBudgetMappings = dbBudgetMappings;
            _dbBudgetMappingStatisticalStreams = dbBudgetMappingStatisticalStreams;
            _mapper = mapper;
        }

        public void Handle(UpdateBudgetMappingCommand command)
        {
            var dbBudgetMapping = _dbBudgetMappings.Find(command.BudgetMapping.ID);

            _mapper.Map(command.BudgetMapping, dbBudgetMapping);

            // Removal comes first so the new set fully replaces the old one; a null stream list
            // leaves the mapping with no streams.
            _dbBudgetMappingStatisticalStreams.RemoveRange(_dbBudgetMappingStatisticalStreams.Where(budgetMappingStatsStream =>
                budgetMappingStatsStream.BudgetMappingID == command.BudgetMapping.ID));

            if (command.BudgetMapping.StatisticalStreams != null)
            {
                _dbBudgetMappingStatisticalStreams.AddRange(command.BudgetMapping.StatisticalStreams.Select(budgetMappingStatsStream =>
                    {
                        var dbBudgetMappingStatisticalStream = _mapper.Map<EFBudgetMappingStatisticalStream>(budgetMappingStatsStream);
                        // Linking through the navigation property lets the context fill in the
                        // foreign key on save.
                        dbBudgetMappingStatisticalStream.BudgetMapping = dbBudgetMapping;
                        return dbBudgetMappingStatisticalStream;
                    }
                ));
            }
        }
    }
}
