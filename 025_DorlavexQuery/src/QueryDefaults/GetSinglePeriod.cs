/*
 * Builds a default query period that spans a single-type database's whole date range, at the
 * precision of its first period type. It returns null when the database isn't single or when that
 * type is not Year, Month or Day.
 */
using System.Linq;
using Dorlavex.Database.Metadata;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryDefaults
{
    public static class GetSinglePeriod
    {
        public static Period ForDatabase(DatabaseMetadata databaseMetadata)
        {
            if (!databaseMetadata.IsSingle)
            {
                return null;
            }

            // Only the first type's name picks the precision, and First throws if PeriodTypes is
            // empty.
            var firstPeriodType = databaseMetadata.PeriodTypes.First().Name;
            var startDate = databaseMetadata.MinDate;
            var endDate = databaseMetadata.MaxDate;

            switch (firstPeriodType)
            {
                case "Year":
                    return new Period(startDate.Year, endDate.Year);
                case "Month":
                    return new Period(startDate.Year, startDate.Month, endDate.Year, endDate.Month);
                case "Day":
                    return new Period(startDate.Year, startDate.Month, startDate.Day, endDate.Year, endDate.Month, endDate.Day);
                default:
                    return null;
            }
        }
    }
}
