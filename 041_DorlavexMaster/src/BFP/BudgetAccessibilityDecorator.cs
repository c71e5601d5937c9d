/*
 * Marks each budget as accessible or not for the current user by running the whole set through the
 * stream filter once and then checking each budget against the filtered result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.BFP.Authorisation;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP
{
    internal class BudgetAccessibilityDecorator : IBudgetAccessibilityDecorator
    {
        private readonly IStreamsFilter _streamsFilter;

        public BudgetAccessibilityDecorator(IStreamsFilter streamsFilter)
        {
            _streamsFilter = streamsFilter ?? throw new ArgumentNullException(nameof(streamsFilter));
        }

        public void DecorateBudgetWithAccessibility(Budget budget, int databaseId)
        {
            // Wraps the single budget in an array so it takes the same filter path as a list.
            DecorateBudgetsWithAccessibility(new[] { budget }, databaseId);
        }

        public void DecorateBudgetsWithAccessibility(IEnumerable<Budget> budgets, int databaseId)
        {
            var authorisedBudgets = _streamsFilter.Filter(budgets, databaseId);

            foreach (var budget in budgets)
            {
                var isAccessible = authorisedBudgets.Contains(budget);
                // Every budget passed in gets a fresh details object, replacing any earlier one,
                // including budgets the filter rejected.
                budget.UserAccessibilityDetails = new UserAccessibilityDetails { IsAccessible = isAccessible };
            }
        }
    }
}
