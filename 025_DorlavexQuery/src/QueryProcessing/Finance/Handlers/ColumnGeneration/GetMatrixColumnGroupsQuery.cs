/*
 * Holds the inputs for GetMatrixColumnGroupsHandler: the matrix criteria, the period lists shared
 * by every group, and the measure, stream and variance settings.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Moment = Dorlavex.Database.Metadata.Moment;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class GetMatrixColumnGroupsQuery : IQuery<IReadOnlyCollection<Column>>
    {
        /// <summary>
        /// Each entry yields one column group and must contain at least one entity, whose link
        /// becomes the group value.
        /// </summary>
        public IEnumerable<Criteria> MatrixCriteriaList { get; set; }
        public string PeriodTypeName { get; set; }
        public string MeasureFormat { get; set; }
        public IReadOnlyCollection<Moment> CurrentPeriods { get; set; }
        public IReadOnlyCollection<Moment> PreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> PriorPreviousPeriods { get; set; }
        public IReadOnlyCollection<Moment> BudgetPeriods { get; set; }
        public IReadOnlyCollection<Moment> ForecastPeriods { get; set; }
        public IReadOnlyCollection<Moment> PartialPeriods { get; set; }
        public IEnumerable<(string oldStream, string newStream)> VarianceStreamMaps { get; set; }
        public bool IncludePrevious { get; set; }
        public bool IncludePriorPrevious { get; set; }
        /// <summary>
        /// When true, the null-group request is skipped and only the per-criteria groups are
        /// returned.
        /// </summary>
        public bool HideTotal { get; set; }
        public string Stream { get; set; }
        public string Measure { get; set; }
    }
}
