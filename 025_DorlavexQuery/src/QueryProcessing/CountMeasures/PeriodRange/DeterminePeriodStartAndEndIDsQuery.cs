/*
 * Input for the period range handlers: the reference date that offsets count from, the database's
 * period types, and the concrete boundaries to resolve.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DeterminePeriodStartAndEndIDsQuery : IQuery<PeriodStartAndEnd>
    {
        public DateTime CurrentDate { get; set; }

        public IReadOnlyList<PeriodType> DatabasePeriodTypes { get; set; }

        public QueryPeriod QueryPeriod { get; set; }
    }
}
