/*
 * Renders a period as text using the period type of the view's base period. A Custom base period
 * is resolved to its custom period type, and that name is then looked up as a PeriodType in the
 * metadata. The start and end dates each become a Moment: one name is returned when both moments
 * share a name, otherwise the two names are joined by " ~~–~~ ".
 */
using Dorlavex.Database.Metadata;
using Shared.CQS;
using System;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class SimplePeriodTextGenerator : IQueryHandler<SimplePeriodTextGeneratorQuery, string>
    {
        public string Handle(SimplePeriodTextGeneratorQuery query)
        {
            string periodType = query.QueryXml.View.BasePeriod.Type == "Custom"
                                    ? query.QueryXml.View.BasePeriod.CustomPeriodType
                                    : query.QueryXml.View.BasePeriod.Type;

            // First throws InvalidOperationException when no metadata period type has this name.
            PeriodType dbPeriodType = query.DatabaseMetadata.PeriodTypes.First(x => x.Name == periodType);

            // The DateTime constructor throws ArgumentOutOfRangeException for an invalid date such
            // as month 13 or 30 February.
            DateTime startDate = new DateTime(query.Period.StartYear, query.Period.StartMonth, query.Period.StartDay);
            DateTime endDate = new DateTime(query.Period.EndYear, query.Period.EndMonth, query.Period.EndDay);

            Moment startMoment = new Moment(dbPeriodType, startDate);
            Moment endMoment = new Moment(dbPeriodType, endDate);

            // The moments are compared by Name, but the output uses
            // NameWithTranslationPlaceholder.
            return startMoment.Name == endMoment.Name
                       ? startMoment.NameWithTranslationPlaceholder
                       : startMoment.NameWithTranslationPlaceholder + " ~~–~~ " + endMoment.NameWithTranslationPlaceholder;
        }
    }
}
