/*
 * Handles financial year bands through two commands, create and delete (the delete is exposed as
 * DeleteNewFinancialYearBand), and one query returning all bands of a database.
 */
using System.Collections.Generic;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS
{
    public interface IFinancialYearBandService
    {
        ICommandHandler<CreateNewFinancialYearBandCommand> CreateNewFinancialYearBand { get; }

        ICommandHandler<DeleteFinancialYearBandCommand> DeleteNewFinancialYearBand { get; }

        IQueryHandler<GetFinancialYearBandsByDatabaseIDQuery, IEnumerable<FinancialYearBand>> GetFinancialYearBandsByDatabaseID { get; }
    }
}
