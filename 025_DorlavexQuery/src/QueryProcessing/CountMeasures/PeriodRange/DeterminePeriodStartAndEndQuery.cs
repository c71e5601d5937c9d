/*
 * Like DeterminePeriodStartAndEndIDsQuery, but it carries a defined period whose current and
 * previous boundary fields must still be turned into a QueryPeriod.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DeterminePeriodStartAndEndQuery : IQuery<PeriodStartAndEnd>
    {
        public DateTime CurrentDate { get; set; }

        public IReadOnlyList<PeriodType> DatabasePeriodTypes { get; set; }

        public IDefinedPeriod QueryPeriod { get; set; }
    }
}
