/*
 * A resolved query range held as two PeriodPoints. ForSingleMoment spans one custom moment from
 * its Start date to its End date, with both points carrying that moment's id.
 */
using NodaTime;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class PeriodStartAndEnd
    {
        public PeriodPoint Start { get; set; }
        public PeriodPoint End { get; set; }

        public static PeriodStartAndEnd ForSingleMoment(Moment moment)
        {
            return new PeriodStartAndEnd
            {
                Start = PeriodPoint.ForStart(moment),
                End = PeriodPoint.ForEnd(moment)
            };
        }
    }
}
