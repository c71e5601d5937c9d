/*
 * Creates one budget mapping for each qualifying stream of a database that has no budget mappings
 * yet. Streams flagged statistical, statistical variance or balance, and standard statements, are
 * left out. Each remaining stream becomes a mapping named after it, with itself as the
 * profit-and-loss stream, and all are paired with the same first non-standard balance stream. Any
 * existing mapping for the database stops the run, so repeating it adds nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.CQS;
using static Dorlavex.Constants.FinancialStatements;
using Dorlavex.Master.Models.Project;
using Dorlavex.FS.Models;
using BudgetMapping = Dorlavex.FS.Models.BudgetMapping;
using Dorlavex.FS.Handlers.CreateNewBudgetMapping;
using Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID;
using System;
using Dorlavex.Master.Contexts.FinancialStatements;

//The purpose of this class is to smoothly migrate databases that used to have varaince stream based financial statements
// to now use the new mappings based variance statements.

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    internal class MigrateVarianceStreamsToBudgetMappings : ICommandHandler<MigrateVarianceStreamsToBudgetMappingsCommand>
    {
        public void Handle(MigrateVarianceStreamsToBudgetMappingsCommand command)
        {
            var actualStreams = GetListOfStreamsToMigrate(command.StreamsList);
            var balanceSheetBudgetStream = GetFirstBalanceSheetBudgetStreamIfItExists(command.StreamsList);
            // Even one mapping, whether migrated earlier or made another way, counts as already
            // migrated.
            var hasAlreadyBeenMigrated = command.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new GetBudgetMappingsByDatabaseIDQuery { DatabaseID = command.DatabaseID }).Count() > 0;
            if (hasAlreadyBeenMigrated)
            {
                return;
            }
            // Example: non-standard streams Actual and Forecast plus balance stream BS give
            // mappings Actual and Forecast, each paired with BS.
            foreach (var actualStream in actualStreams)
            {
                command.BudgetMappingsService.CreateNewBudgetMapping.Handle(new CreateNewBudgetMappingCommand
                {
                    BudgetMapping = CreateNewBudgetMapping(actualStream.Title, balanceSheetBudgetStream),
                    DatabaseID = command.DatabaseID
                });
            }

        }
        private IEnumerable<Stream> GetListOfStreamsToMigrate(StreamsList streams)
        {
            return streams.Where(stream => 
                    !stream.IsStatistical &&
                    !stream.IsStatisticalVariance &&
                    !stream.IsBalance &&
                    !StandardStatements.Contains(stream.Title));
        }

        /// <summary>
        /// When several balance streams qualify, list order decides, and that one stream is shared
        /// by every new mapping.
        /// </summary>
        private Stream GetFirstBalanceSheetBudgetStreamIfItExists(StreamsList streams)
        {
            return streams.FirstOrDefault(stream =>
                stream.IsBalance &&
                !StandardStatements.Contains(stream.Title));
        }

        private BudgetMapping CreateNewBudgetMapping(string streamName, Stream balanceSheetBudgetStream)
        {
            return new BudgetMapping
            {
                Name = streamName,
                ProfitAndLossStream = streamName,
                BalanceSheetStream = balanceSheetBudgetStream != null ? balanceSheetBudgetStream.Title : "_NONE__SELECTED_",
                StatisticalStreams = new List<BudgetMappingStatisticalStream>()
            };
        }
    }
    internal class MigrateVarianceStreamsToBudgetMappingsCommand
    {
        public Dorlavex.FS.IBudgetMappingsService BudgetMappingsService { get; set; }
        public Dorlavex.Master.Models.Project.StreamsList StreamsList { get; set; }
        public int DatabaseID { get; set; }
    }
}
