/*
 * Fact source for the per-period quanta table, named Quanta_ plus the period's NameOrID. It is
 * summarised by period type and has a record count, but no COUNT_BIG and no indexed view.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class QuantaPeriodTable : FactSource
    {
        public QuantaPeriodTable(SummaryPeriodType periodType)
        {
            Name = "Quanta_" + periodType.NameOrID;
        }

        public override SummarisationLevel SummarisationLevel { get; } = SummarisationLevel.PeriodType;
        public override Identifier Name { get; }
        public override bool IsIndexedView { get; }
        public override bool HasRecordCount { get; } = true;
        public override bool HasCountBig { get; }
    }
}
