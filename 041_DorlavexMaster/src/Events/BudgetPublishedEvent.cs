/*
 * Immutable event message raised on the shared event bus once a budget is published. It carries
 * the budget and database IDs, the start-to-end range, the dimension filters, the name, the
 * subdomain and the build ID.
 */
using Dorlavex.Master.BFP.Models;
using Shared.EventBus;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Events;

public class BudgetPublishedEvent : IEvent
{
    public BudgetPublishedEvent(int budgetId, int databaseId, DateTime end, IEnumerable<DimensionFilter> filters, string name, DateTime start, string subdomain, string buildId)
    {
        BudgetId = budgetId;
        DatabaseId = databaseId;
        End = end;
        // The filters reference is stored as passed, so a lazy sequence is evaluated only when a
        // handler reads it.
        Filters = filters;
        Name = name;
        Start = start;
        Subdomain = subdomain;
        BuildId = buildId;
    }

    public int BudgetId { get; }
    public int DatabaseId { get; }
    public DateTime End { get; }
    public IEnumerable<DimensionFilter> Filters { get; }
    public string Name { get; }
    public DateTime Start { get; }
    public string Subdomain { get; }
    public string BuildId { get; }
}
