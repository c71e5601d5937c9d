/*
 * Describes the per-period transaction view for a set of summary dimensions as a fact source
 * summarised by period type and dimensions, with a record count and COUNT_BIG. It counts as an
 * indexed view only for a Full summary in which no dimension is suppressed.
 */
using System;
using System.Linq;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class PeriodTransactionView : FactSource
    {
        public PeriodTransactionView(SummaryType summaryType, SummaryPeriodType periodType, ISummaryDimensions summaryDimensions, System.Collections.Generic.IEnumerable<Dimension> allDimensions)
        {
            PeriodType = periodType;
            SummaryDimensions = summaryDimensions;
            // Select is deferred and && short-circuits, so the lookup and its ArgumentException
            // run only when summaryType is Full. Duplicate IDs in allDimensions make
            // SingleOrDefault throw at the same point.
            var orderedDimensions = SummaryDimensions.OrderedParentIDs.Select(id =>
                allDimensions.SingleOrDefault(d => d.ID == id) ?? throw new ArgumentException("The allDimensions collection does not contain an item that matches one or more parent IDs in the summaryDimensions collection."));

            // Uses the parent IDs in ascending order, so NameOrID W with parents 7 and 3 gives
            // Transaction_W_3_7.
            Name = "Transaction_" + PeriodType.NameOrID + "_" + string.Join("_", SummaryDimensions.OrderedParentIDs);
            IsIndexedView = summaryType == SummaryType.Full && !SummariserUtilities.IsAnyDimensionSuppressed(orderedDimensions.ToArray());
        }

        private ISummaryDimensions SummaryDimensions { get; }
        private SummaryPeriodType PeriodType { get; }

        public override SummarisationLevel SummarisationLevel { get; } = SummarisationLevel.PeriodTypeAndDimensions;
        public override Identifier Name { get; }
        public override bool IsIndexedView { get; }
        public override bool HasRecordCount { get; } = true;
        public override bool HasCountBig { get; } = true;
    }
}
