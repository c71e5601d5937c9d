/*
 * Resolves a query period on a user-defined period type to its first and last moments. The period
 * type is found by id among the database's types, and each boundary is resolved to one moment of
 * that type. The start moment's Start date and the end moment's End date become the PeriodPoints.
 * Fixed boundaries match a moment by name and then by date, while offset boundaries step from the
 * moment that holds the current date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DetermineCustomPeriodStartAndEndIDs : IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndIDsQuery query)
        {
            var periodType = GetMatchingCustomPeriodType(query.DatabasePeriodTypes, query.QueryPeriod.PeriodTypeId);
            var periodStartMomentId = GetStartMomentId(periodType.Moments, query.CurrentDate, query.QueryPeriod);
            var periodEndMomentId = GetEndMomentId(periodType.Moments, query.CurrentDate, query.QueryPeriod);

            return new PeriodStartAndEnd
            {
                Start = periodStartMomentId,
                End = periodEndMomentId
            };
        }

        private static PeriodType GetMatchingCustomPeriodType(IEnumerable<PeriodType> databasePeriodTypes,
            int periodTypeId)
        {
            // Single throws when no type, or more than one type, carries the id.
            return databasePeriodTypes.Single(periodType => periodType.ID == periodTypeId);
        }

        private static PeriodPoint GetStartMomentId(IReadOnlyList<Moment> moments, DateTime currentDate,
            QueryPeriod queryPeriod)
        {
            return PeriodPoint.ForStart(GetMomentId(moments, currentDate,
                queryPeriod.Start.IsOffset, queryPeriod.Start.Actual, queryPeriod.Start.Offset, queryPeriod.Start.Name));
        }

        private static PeriodPoint GetEndMomentId(IReadOnlyList<Moment> moments, DateTime currentDate,
            QueryPeriod queryPeriod)
        {
            return PeriodPoint.ForEnd(GetMomentId(moments, currentDate, 
                queryPeriod.End.IsOffset, queryPeriod.End.Actual, queryPeriod.End.Offset, queryPeriod.End.Name));
        }

        private static Moment GetMomentId(IReadOnlyList<Moment> moments, DateTime currentDate,
            bool isOffset, DateTime? actualDate, int? offset, string nameToSearchFor)
        {
            // A fixed boundary tries the name first. SingleOrDefault still throws if two moments
            // match the name, and the date lookup throws unless exactly one moment matches.
            if (!isOffset && actualDate.HasValue)
            {
                return moments.SingleOrDefault(m => m.MatchesName(nameToSearchFor))
                    ?? moments.Single(moment => moment.MatchesDate(actualDate.Value));
            }

            // A non-offset boundary with no date but with an offset also lands here. Example: the
            // current date falls in moment 12 and the offset is -1, so moment 11 is returned. The
            // current date must sit in exactly one moment, and the target id must exist.
            if (offset.HasValue)
            {
                var currentCustomMoment = moments.Single(moment => moment.Includes(currentDate));
                var actualMomentId = currentCustomMoment.ID + offset.Value;

                return moments.Single(moment => moment.MatchesId(actualMomentId));
            }

            throw new InvalidOperationException("Non-Offset period needs an offset value");
        }
    }
}
