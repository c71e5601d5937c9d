/*
 * Lists the budgets of a database. The latest stored project is parsed, and each stream carrying
 * BFP metadata is converted to a Budget model while other streams are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Shared.CQS;
using Shared.ContextHelpers;
using Dorlavex.Master.Entities;
using Database = Dorlavex.Master.Models.Database;
using Project = Dorlavex.Master.Models.Project.Project;
using Stream = Dorlavex.Master.Models.Project.Stream;
using Dorlavex.Master.BFP.Models;

#nullable enable

namespace Dorlavex.Master.BFP.BudgetRetrieval
{
    internal class GetBudgetsHandler : IQueryHandler<GetBudgetsQuery, IEnumerable<Dorlavex.Master.BFP.Models.Budget>>
    {
        #region Constructors
        public GetBudgetsHandler(
            [NotNull] IEntityTypeContext<Dorlavex.Master.Models.Database, EFDatabase> databaseRepository)
        {
            DatabaseRepository = databaseRepository;
        }
        #endregion

        #region Properties
        private IEntityTypeContext<Dorlavex.Master.Models.Database, EFDatabase> DatabaseRepository { get; }
        #endregion

        #region Public Methods
        public IEnumerable<Dorlavex.Master.BFP.Models.Budget> Handle(GetBudgetsQuery query)
        {
            var database = DatabaseRepository.GetEntityByID(query.DatabaseID);
            var project = Project.FromString(database.LatestVersion.Project);
            // ToList materializes the result, so FromStream runs once per budget stream here and
            // callers enumerate a fixed list. A project with no budget streams gives an empty
            // list, not null.
            return project.Streams.Where(s => s.BfpMetadata != null)
                .Select(stream => Dorlavex.Master.BFP.Models.Budget.FromStream(stream, query.DatabaseID, database.GlobalID, project)).ToList();
        }
        #endregion
    }
}
