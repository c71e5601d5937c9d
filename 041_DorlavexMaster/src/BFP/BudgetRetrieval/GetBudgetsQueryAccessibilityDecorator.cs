/*
 * Wraps another all-budgets query handler and adds accessibility details, for the query's
 * database, to the whole returned collection in a single call.
 */
using System;
using System.Collections.Generic;
using Shared.CQS;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.BudgetRetrieval
{
    #pragma warning disable CS1591 // No code comments required for decorators

    internal class GetBudgetsQueryAccessibilityDecorator
        : IQueryHandler<GetBudgetsQuery, IEnumerable<Dorlavex.Master.BFP.Models.Budget>>
    {
        private readonly IBudgetAccessibilityDecorator _budgetDecorator;
        private readonly IQueryHandler<GetBudgetsQuery, IEnumerable<Dorlavex.Master.BFP.Models.Budget>> _decorated;

        public GetBudgetsQueryAccessibilityDecorator
        (
            IBudgetAccessibilityDecorator budgetDecorator,
            IQueryHandler<GetBudgetsQuery, IEnumerable<Dorlavex.Master.BFP.Models.Budget>> decorated
        )
        {
            _budgetDecorator = budgetDecorator ?? throw new ArgumentNullException(nameof(budgetDecorator));
            _decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
        }

        public IEnumerable<Dorlavex.Master.BFP.Models.Budget> Handle(GetBudgetsQuery query)
        {
            // The inner handler gets a fresh query that carries only DatabaseID, not the incoming
            // query object.
            var budgets = _decorated.Handle(new GetBudgetsQuery
            {
                DatabaseID = query.DatabaseID,
            });

            // The collection goes to the decorator without a null check; GetBudgetsHandler always
            // returns a list, possibly an empty one.
            _budgetDecorator.DecorateBudgetsWithAccessibility(budgets, query.DatabaseID);
            return budgets;
        }
    }
#pragma warning restore CS1591 // No code comments required for decorators
}
