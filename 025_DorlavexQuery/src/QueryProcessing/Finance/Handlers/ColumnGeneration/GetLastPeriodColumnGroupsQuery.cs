/*
 * Holds the inputs for GetLastPeriodColumnGroupsHandler: the period lists, the defined period that
 * decides reversal, and the settings copied onto each group.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Moment = Dorlavex.Database.Metadata.Moment;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class GetLastPeriodColumnGroupsQuery : IQuery<IReadOnlyCollection<Column>>
    {
        /// <summary>
        /// Used with UserNow and DefinedPeriod only to count the current moments, which decides
        /// whether the full-list group is added.
        /// </summary>
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public DateTime UserNow { get; set; }
        public IDefinedPeriod DefinedPeriod { get; set; }
        public string PeriodTypeName { get; set; }
        public string MeasureFormat { get; set; }
        public IReadOnlyCollection<Moment> CurrentPeriods { get; set; }
        public IReadOnlyCollection<Moment> PreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> PriorPreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> BudgetPeriods { get; set; }
        public IReadOnlyCollection<Moment> ForecastPeriods { get; set; }
        /// <summary>
        /// Read only when the full-list group is built; the single group uses the forecast moment
        /// as its partial period.
        /// </summary>
        public IReadOnlyCollection<Moment> PartialPeriods{ get; set; }
        public IEnumerable<(string oldStream, string newStream)> VarianceStreamMaps { get; set; }
        public bool IncludePrevious { get; set; }
        public bool IncludePriorPrevious { get;set; }
        public string Stream { get; set; }
        public string Measure { get; set; }
    }
}
