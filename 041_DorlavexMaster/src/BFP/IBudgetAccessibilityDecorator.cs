/*
 * Adds accessibility details to one budget or to a sequence of budgets, relative to a database ID.
 * Both methods return nothing, so any result lands on the budgets passed in.
 */
using System.Collections.Generic;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP
{
    internal interface IBudgetAccessibilityDecorator
    {
        void DecorateBudgetWithAccessibility(Budget budget, int databaseId);

        void DecorateBudgetsWithAccessibility(IEnumerable<Budget> budgets, int databaseId);
    }
}
