/*
 * Resolves the start and end of the current period for a query: it builds a start boundary and an
 * end boundary with PeriodBoundaryGenerator, both at PeriodTime.Current, then hands them with the
 * period type ID to DeterminePeriodStartAndEndIDs and returns that result unchanged.
 */
using System.Linq;

using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
	internal class DetermineCurrentPeriodStartAndEnd : IQueryHandler<DeterminePeriodStartAndEndQuery, PeriodStartAndEnd>
	{
		public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndQuery query)
		{
			var periodStartAndEnd = new DeterminePeriodStartAndEndIDs()
				.Handle(new DeterminePeriodStartAndEndIDsQuery
				{
					CurrentDate = query.CurrentDate,
					DatabasePeriodTypes = query.DatabasePeriodTypes,
					QueryPeriod = new QueryPeriod()
					{
						PeriodTypeId = query.QueryPeriod.PeriodTypeID,
						Start = this.CreateStart(query),
						End = this.CreateEnd(query),
					},
				});

			return periodStartAndEnd;
		}

		private PeriodBoundary CreateStart(DeterminePeriodStartAndEndQuery query)
		{
			// CreateStart and CreateEnd differ only in BoundaryPoint. The period type is found by
			// matching its ID among the database period types, and FirstOrDefault passes null to
			// the generator when no type matches.
			return new PeriodBoundaryGenerator().Handle(new PeriodBoundaryGeneratorQuery
			{
				BoundaryPoint = BoundaryPoint.Start,
				PeriodTime = PeriodTime.Current,
				CurrentDate = query.CurrentDate,
				DefinedPeriod = query.QueryPeriod,
				PeriodType = query.DatabasePeriodTypes.FirstOrDefault(pt => pt.ID == query.QueryPeriod.PeriodTypeID),
			});
		}

		private PeriodBoundary CreateEnd(DeterminePeriodStartAndEndQuery query)
		{
			return new PeriodBoundaryGenerator().Handle(new PeriodBoundaryGeneratorQuery
			{
				BoundaryPoint = BoundaryPoint.End,
				PeriodTime = PeriodTime.Current,
				CurrentDate = query.CurrentDate,
				DefinedPeriod = query.QueryPeriod,
				PeriodType = query.DatabasePeriodTypes.FirstOrDefault(pt => pt.ID == query.QueryPeriod.PeriodTypeID),
			});
		}
	}
}
