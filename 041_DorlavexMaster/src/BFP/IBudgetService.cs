/*
 * Groups the budget handlers behind one service. There are four command handlers, for create,
 * delete, publish and rename, and two query handlers, one returning a single Budget and one
 * returning a Budget sequence.
 */
using Dorlavex.Master.BFP.BudgetCreation;
using Dorlavex.Master.BFP.BudgetDeletion;
using Dorlavex.Master.BFP.BudgetPublish;
using Dorlavex.Master.BFP.BudgetRename;
using Dorlavex.Master.BFP.BudgetRetrieval;
using Dorlavex.Master.BFP.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Master.BFP
{
    public interface IBudgetService
    {
        ICommandHandler<CreateBudgetCommand> CreateBudgetHandler { get; }

        ICommandHandler<DeleteBudgetCommand> DeleteBudgetHandler { get; }

        /// <summary>
        /// Query handlers carry a result type as a second type argument, whereas command handlers
        /// take only the command.
        /// </summary>
        IQueryHandler<GetBudgetQuery, Budget> GetBudgetHandler { get; }

        IQueryHandler<GetBudgetsQuery, IEnumerable<Budget>> GetBudgetsHandler { get; }

        ICommandHandler<PublishBudgetCommand> PublishBudgetHandler { get; }

        ICommandHandler<RenameBudgetCommand> RenameBudgetHandler { get; }
    }
}
