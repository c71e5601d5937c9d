/*
 * The concrete boundaries of a query period plus its type id. A fixed boundary reads Actual and an
 * offset boundary reads Offset, while Name serves custom types.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class QueryPeriod
    {
        internal PeriodBoundary Start { get; set; }
        internal PeriodBoundary End { get; set; }
        internal int PeriodTypeId { get; set; }
    }

    internal class PeriodBoundary
    {
        public System.DateTime? Actual { get; set; }
        public bool IsOffset { get; set; }
        public int? Offset { get; set; }
        public string Name { get; set; }
    }
}
