/*
 * Builds one PeriodBoundary from a defined period's flat fields, chosen by whether the current or
 * previous period is wanted and whether its start or end is wanted. A boundary without an offset
 * type is copied across as it stands. A boundary with an offset type is turned into a fixed date
 * by Moment.CalculateDate and returned as a non-offset boundary. Downstream handlers therefore
 * read it through Actual and never apply the offset a second time.
 */
using System;
using static Dorlavex.Database.Constants;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class PeriodBoundaryGenerator : IQueryHandler<PeriodBoundaryGeneratorQuery, PeriodBoundary>
    {
        public PeriodBoundary Handle(PeriodBoundaryGeneratorQuery query)
        {
            // Current and previous fields are separate sets on the defined period, and only the
            // chosen set of five values reaches GetPeriodBoundary.
            if (query.PeriodTime == PeriodTime.Current)
            {
                if (query.BoundaryPoint == BoundaryPoint.Start)
                {
                    return GetPeriodBoundary(query.DefinedPeriod.CurrentStartActual, query.DefinedPeriod.CurrentStartIsOffset,
                       query.DefinedPeriod.CurrentStartOffset, query.DefinedPeriod.CurrentStartOffsetType, query.CurrentDate,
                       query.PeriodType, query.DefinedPeriod.CurrentStartPeriodName);
                }
                if (query.BoundaryPoint == BoundaryPoint.End)
                {
                    return GetPeriodBoundary(query.DefinedPeriod.CurrentEndActual, query.DefinedPeriod.CurrentEndIsOffset,
                         query.DefinedPeriod.CurrentEndOffset, query.DefinedPeriod.CurrentEndOffsetType, query.CurrentDate,
                         query.PeriodType, query.DefinedPeriod.CurrentEndPeriodName);
                }
            }
            if (query.PeriodTime == PeriodTime.Previous)
            {
                if (query.BoundaryPoint == BoundaryPoint.Start)
                {
                    return GetPeriodBoundary(
                        query.DefinedPeriod.PreviousStartActual, query.DefinedPeriod.PreviousStartIsOffset,
                        query.DefinedPeriod.PreviousStartOffset, query.DefinedPeriod.PreviousStartOffsetType,
                        query.CurrentDate, query.PeriodType, query.DefinedPeriod.PreviousStartPeriodName);
                }
                if (query.BoundaryPoint == BoundaryPoint.End)
                {
                    return GetPeriodBoundary(
                        query.DefinedPeriod.PreviousEndActual, query.DefinedPeriod.PreviousEndIsOffset,
                        query.DefinedPeriod.PreviousEndOffset, query.DefinedPeriod.PreviousEndOffsetType, query.CurrentDate,
                        query.PeriodType, query.DefinedPeriod.PreviousEndPeriodName);
                }
            }
            // Any PeriodTime or BoundaryPoint value other than those tested falls through to null.
            return null;
        }

        private static PeriodBoundary GetPeriodBoundary(DateTime? actual, bool isOffset, int? offset,
                                                 string offsetType, DateTime currentDate, PeriodType periodType,
                                                 string name)
        {
            // A plain offset without a type keeps IsOffset and Offset, which leaves the shift to
            // GetDateForPeriodPart or to the custom moment lookup.
            if (!isOffset || offsetType == null)
            {
                return new PeriodBoundary { Actual = actual, IsOffset = isOffset, Offset = offset, Name = name };
            }

            OffsetType offsetOffsetType;
            // The string must name an OffsetType member with matching case; otherwise a
            // NotValidException naming offsetType is thrown.
            if (!Enum.TryParse(offsetType, out offsetOffsetType))
            {
                throw new NotValidException("offsetType", "Invalid offset type", $"Offset type '{offsetType}' is invalid.");
            }

            // A missing offset counts as zero here.
            var date = Moment.CalculateDate(periodType, offsetOffsetType, offset ?? 0, currentDate);

            // Name is kept, so a custom period type can still match its moment by name before
            // falling back to this date.
            return new PeriodBoundary { Actual = date, IsOffset = false, Offset = null, Name = name };
        }
    }
}
