/*
 * One end of a resolved range: the period's id plus a date. ForStart and ForEnd take a custom
 * moment's ID with its Start or End date and drop the time of day.
 */
using NodaTime;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class PeriodPoint
    {
        public int Id { get; set; }
        public LocalDate Moment { get; set; }

        public static PeriodPoint ForStart(Moment moment)
        {
            return new PeriodPoint
            {
                Id = moment.ID,
                Moment = LocalDate.FromDateTime(moment.Start)
            };
        }
        
        public static PeriodPoint ForEnd(Moment moment)
        {
            return new PeriodPoint
            {
                Id = moment.ID,
                Moment = LocalDate.FromDateTime(moment.End)
            };
        }
    }
}
