/*
 * Wraps another single-budget query handler and, after it runs, adds accessibility details for the
 * query's database to the budget it returned.
 */
using System;
using Shared.CQS;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.BudgetRetrieval
{
	#pragma warning disable CS1591 // No code comments required for decorators

	internal class GetBudgetHandlerAccessibilityDecorator : IQueryHandler<GetBudgetQuery, Dorlavex.Master.BFP.Models.Budget>
	{
		private readonly IBudgetAccessibilityDecorator _budgetDecorator;
		private readonly IQueryHandler<GetBudgetQuery, Dorlavex.Master.BFP.Models.Budget> _decorated;

		public GetBudgetHandlerAccessibilityDecorator(
			IBudgetAccessibilityDecorator budgetDecorator,
			IQueryHandler<GetBudgetQuery, Dorlavex.Master.BFP.Models.Budget> decorated
		)
		{
			// Both dependencies are required, so a null one fails at construction rather than on
			// the first query.
			_budgetDecorator = budgetDecorator ?? throw new ArgumentNullException(nameof(budgetDecorator));
			_decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
		}

		public Dorlavex.Master.BFP.Models.Budget Handle(GetBudgetQuery query)
		{
			var budget = _decorated.Handle(query);
			// A null result from the inner handler, meaning no such budget, is returned as is
			// without decoration.
			if (budget != null)
				_budgetDecorator.DecorateBudgetWithAccessibility(budget, query.DatabaseID);
			
			return budget;
		}
	}
#pragma warning restore CS1591 // No code comments required for decorators
}
