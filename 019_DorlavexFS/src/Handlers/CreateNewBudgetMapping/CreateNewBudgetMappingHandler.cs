/*
 * Creates a budget mapping for a database from a model. The mapper builds the entity, and the
 * command's DatabaseID replaces whatever the model held. The entity is then added to the mapping
 * set, to be inserted when the context saves.
 */
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;


namespace Dorlavex.FS.Handlers.CreateNewBudgetMapping
{
    /// <summary>
    /// Implements IBudgetMappingMutationCommand, carrying the mapping and the database it belongs
    /// to.
    /// </summary>
    public class CreateNewBudgetMappingCommand : IBudgetMappingMutationCommand
    {
        public BudgetMapping BudgetMapping { get; set; }
        public int DatabaseID { get; set; }
    }

    public class CreateNewBudgetMappingHandler : ICommandHandler<CreateNewBudgetMappingCommand>
    {
        private readonly DbSet<EFBudgetMapping> _dbBudgetMappings;
        private readonly DbSet<EFBudgetMappingStatisticalStream> _dbBudgetMappingStatisticalStreams;
        private readonly IMapper _mapper;

        public CreateNewBudgetMappingHandler(DbSet<EFBudgetMapping> dbBudgetMappings,
            DbSet<EFBudgetMappingStatisticalStream> dbBudgetMappingStatisticalStreams, IMapper mapper)
        {
            _dbBudgetMappings = dbBudgetMappings;
            _dbBudgetMappingStatisticalStreams = dbBudgetMappingStatisticalStreams;
            _mapper = mapper;
        }

        public void Handle(CreateNewBudgetMappingCommand command)
        {
            var dbBudgetMapping = _mapper.Map<EFBudgetMapping>(command.BudgetMapping);
            // Set after mapping, so the target database always comes from the command rather than
            // from the mapped model.
            dbBudgetMapping.DatabaseID = command.DatabaseID;
            _dbBudgetMappings.Add(dbBudgetMapping);
            
            if (command.BudgetMapping.StatisticalStreams != null)
            {
                var dbBudgetMappingStatisticalStreams = command.BudgetMapping.StatisticalStreams.Select(budgetMappingStatsStream =>
                {
                    var dbBudgetMappingStatisticalStream = _mapper.Map<EFBudgetMappingStatisticalStream>(budgetMappingStatsStream);
                    dbBudgetMappingStatisticalStream.BudgetMapping = dbBudgetMapping;
                    return dbBudgetMappingStatisticalStream;
                });
            }
        }
    }
}
