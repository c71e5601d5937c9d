/*
 * Resolves the comparison range of a defined period. PeriodBoundaryGenerator turns the
 * previous-period start and end fields into PeriodBoundary values. These are packed into a
 * QueryPeriod with the defined period's type id and handed to DeterminePeriodStartAndEndIDs, which
 * picks the type-specific handler.
 */
using System.Linq;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DeterminePreviousPeriodStartAndEnd : IQueryHandler<DeterminePeriodStartAndEndQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndQuery query)
        {
            return new DeterminePeriodStartAndEndIDs().Handle(new DeterminePeriodStartAndEndIDsQuery
            {
                CurrentDate = query.CurrentDate,
                DatabasePeriodTypes = query.DatabasePeriodTypes,
                QueryPeriod = new QueryPeriod
                {
                    PeriodTypeId = query.QueryPeriod.PeriodTypeID,
                    Start = new PeriodBoundaryGenerator().Handle(new PeriodBoundaryGeneratorQuery
                    {
                        BoundaryPoint = BoundaryPoint.Start,
                        PeriodTime = PeriodTime.Previous,
                        CurrentDate = query.CurrentDate,
                        DefinedPeriod = query.QueryPeriod,
                        PeriodType = query.DatabasePeriodTypes.FirstOrDefault(pt => pt.ID == query.QueryPeriod.PeriodTypeID)
                    }),
                    End = new PeriodBoundaryGenerator().Handle(new PeriodBoundaryGeneratorQuery
                    {
                        BoundaryPoint = BoundaryPoint.End,
                        PeriodTime = PeriodTime.Previous,
                        CurrentDate = query.CurrentDate,
                        DefinedPeriod = query.QueryPeriod,
                        PeriodType = query.DatabasePeriodTypes.FirstOrDefault(pt => pt.ID == query.QueryPeriod.PeriodTypeID)
                    })
                }
            });
        }
    }
}
