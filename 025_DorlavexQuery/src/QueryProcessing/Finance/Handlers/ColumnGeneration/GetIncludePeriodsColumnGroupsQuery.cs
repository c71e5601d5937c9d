/*
 * Holds the inputs for GetIncludePeriodsColumnGroupsHandler: the period lists to turn into column
 * groups, plus the measure, stream and variance settings copied unchanged onto every group.
 */
using Dorlavex.Database.Metadata;
using Moment = Dorlavex.Database.Metadata.Moment;
using System.Collections.Generic;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class GetIncludePeriodsColumnGroupsQuery : IQuery<IReadOnlyCollection<Column>>
    {
        public string PeriodTypeName { get; set; }
        public string MeasureFormat { get; set; }
        /// <summary>
        /// When true, forecast periods are placed before actual periods.
        /// </summary>
        public bool IsReversed { get; set; }
        public IReadOnlyCollection<Moment> CurrentPeriods { get; set; }
        public IReadOnlyCollection<Moment> PreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> PriorPreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> BudgetPeriods { get; set; }
        public IReadOnlyCollection<Moment> ForecastPeriods { get; set; }
        /// <summary>
        /// The handler expects at most one entry here and throws if there are more.
        /// </summary>
        public IReadOnlyCollection<Moment> PartialPeriods { get; set; }
        public IEnumerable<(string oldStream, string newStream)> VarianceStreamMaps { get; set; }
        public bool IncludePrevious { get; set; }
        public bool IncludePriorPrevious { get; set; }
        public string Stream { get; set; }
        public string Measure { get; set; }
    }
}
