using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using System.Linq;

namespace Dorlavex.Master.Contexts.CustomPeriodTypes
{
    internal class GetCustomPeriodIDInDatabaseQuery : IQuery<int?>
    {
        internal string CustomPeriodName { get; set; }
        internal int CustomPeriodType { get; set; }
        internal System.Collections.Generic.IList<Period> Periods { get; set; }
    }

    internal class GetCustomPeriodIDInDatabase : IQueryHandler<GetCustomPeriodIDInDatabaseQuery, int?>
    {
        /// <summary>
        /// The result is a position among custom periods only, not the period's id.
        /// </summary>
        public int? Handle(GetCustomPeriodIDInDatabaseQuery query)
        {
            // return null when the custom period doesn't exist in the database
            if (!query.Periods.Any(p => IsCustomPeriodType.CheckPeriodType(p.id) && (p.id == query.CustomPeriodType || p.name == query.CustomPeriodName)))
                return null;

            // Returns the index of the CustomPeriod that has the given type ID or the given name
            return query.Periods
                .Where(p => IsCustomPeriodType.CheckPeriodType(p.id))
                .ToList()
                .FindIndex(p => p.id == query.CustomPeriodType || p.name == query.CustomPeriodName);
        }
    }
}
