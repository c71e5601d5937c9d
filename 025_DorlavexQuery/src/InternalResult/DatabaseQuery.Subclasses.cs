/*
 * Query kinds that each add their own identifying fields to DatabaseQuery. AccEntityQuery and
 * StatisticalStreamQuery derive through NonQueryEngineQuery, which adds no members of its own.
 */
using Dorlavex.Query.Finance.Utilities;

namespace Dorlavex.Query.InternalResult
{
    public class AdditionalQuery : DatabaseQuery
    {
        public string Mode { get; set; }
    }

    public class QueryEngineBudgetMappingQuery : DatabaseQuery
    {
        public string StreamName { get; set; }
        public string BudgetMappingName { get; set; }
    }

    public class BalEntityQuery : DatabaseQuery
    {
        public string StatementName { get; set; }
        public string GroupName { get; set; }
        public BalanceSheetEntityType EntityType { get; set; }
    }
    
    public class NonQueryEngineQuery : DatabaseQuery
    { }

    public class AccEntityQuery : NonQueryEngineQuery
    {
        public string AccountCode { get; set; }
    }
}
