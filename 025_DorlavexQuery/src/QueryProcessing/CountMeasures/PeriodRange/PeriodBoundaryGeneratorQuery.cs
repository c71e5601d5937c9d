/*
 * Input for PeriodBoundaryGenerator: the defined period, the reference date, which of its four
 * boundaries to build, and the period type used for typed offsets.
 */
using System;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class PeriodBoundaryGeneratorQuery : IQuery<PeriodBoundary>
    {
        internal IDefinedPeriod DefinedPeriod { get; set; }
        internal DateTime CurrentDate { get; set; }
        internal PeriodTime PeriodTime { get; set; }
        internal BoundaryPoint BoundaryPoint { get; set; }
        internal PeriodType PeriodType { get; set; }
    }
}
