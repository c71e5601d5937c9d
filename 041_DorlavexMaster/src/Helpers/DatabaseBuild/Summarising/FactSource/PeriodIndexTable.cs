/*
 * Names the period index table for one summary period type, so that NameOrID W gives
 * PeriodIndex_W, and sets its moment column to Moment.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class PeriodIndexTable : IDbObject
    {
        public PeriodIndexTable(SummaryPeriodType periodType)
        {
            PeriodType = periodType;
            Name = "PeriodIndex_" + periodType.NameOrID;
        }

        public SummaryPeriodType PeriodType { get; }

        public Identifier Name { get; }

        public Identifier MomentColumnName { get; } = "Moment";
    }
}
