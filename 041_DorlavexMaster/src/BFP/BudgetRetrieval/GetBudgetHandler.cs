/*
 * Returns one budget of a database by parsing the latest stored project, finding the stream whose
 * ID matches the query and converting it to a Budget model.
 */
using System.Linq;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using Database = Dorlavex.Master.Models.Database;
using Project = Dorlavex.Master.Models.Project.Project;

namespace Dorlavex.Master.BFP.BudgetRetrieval
{
    internal class
        GetBudgetHandler : IQueryHandler<GetBudgetQuery, Dorlavex.Master.BFP.Models.Budget>
    {
        #region Constructors
        public GetBudgetHandler(IEntityTypeContext<Dorlavex.Master.Models.Database, EFDatabase> databaseRepository)
        {
            DatabaseRepository = databaseRepository;
        }
        #endregion

        #region Properties
        private IEntityTypeContext<Dorlavex.Master.Models.Database, EFDatabase> DatabaseRepository { get; }
        #endregion

        #region Public method(s)
        public Dorlavex.Master.BFP.Models.Budget Handle(GetBudgetQuery query)
        {
            var master = DatabaseRepository.GetEntityByID(query.DatabaseID);
            var project = Project.FromString(master.LatestVersion.Project);
            // SingleOrDefault throws if two streams share the ID. BfpMetadata is not checked here,
            // so any stream with a matching ID is converted.
            var budgetStream = project.Streams.SingleOrDefault(s => s.ID == query.BudgetID);
            // An unknown budget ID yields null rather than an exception, and the accessibility
            // decorator passes that null through.
            if (budgetStream == null)
                return null;
            return Dorlavex.Master.BFP.Models.Budget.FromStream(budgetStream, query.DatabaseID, master.GlobalID, project);
        }
        #endregion
    }
}
