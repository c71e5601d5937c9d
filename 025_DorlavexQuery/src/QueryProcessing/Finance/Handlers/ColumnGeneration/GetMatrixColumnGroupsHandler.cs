/*
 * Builds the column groups for a matrix layout: an optional group with a null group value, then
 * one group per matrix criteria. All groups share the same period lists and measure settings. The
 * output lists the null-group entry first, unless HideTotal is set, then the criteria in
 * enumeration order.
 */
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class
        GetMatrixColumnGroupsHandler : IQueryHandler<GetMatrixColumnGroupsQuery, IReadOnlyCollection<Column>>
    {
        public IReadOnlyCollection<Column> Handle(GetMatrixColumnGroupsQuery query)
        {
            var toReturn = new List<Column>();

            if (!query.HideTotal)
            {
                // This request passes a null group and null criteria, unlike the per-criteria
                // requests below.
                var totalColumnGroup = new BuildColumnsGroup()
                    .Handle(new BuildColumnsGroupQuery
                    {
                        PeriodTypeName = query.PeriodTypeName,
                        MeasureFormat = query.MeasureFormat,
                        CurrentPeriods = query.CurrentPeriods,
                        PreviousPeriods = query.PreviousPeriods,
                        PriorPreviousPeriods = query.PriorPreviousPeriods,
                        BudgetPeriods = query.BudgetPeriods,
                        ForecastPeriods = query.ForecastPeriods,
                        PartialPeriods = query.PartialPeriods,
                        Group = null,
                        Criteria = null,
                        Measure = query.Measure,
                        Stream = query.Stream,
                        IncludePrevious = query.IncludePrevious,
                        IncludePriorPrevious = query.IncludePriorPrevious,
                        VarianceStreamMaps = query.VarianceStreamMaps,
                    });

                toReturn.AddRange(totalColumnGroup);
            }
                
            foreach (var matrixCriteria in query.MatrixCriteriaList)
            {
                // The group value is the link of the criteria's first entity. First throws if a
                // criteria has no entities, and two criteria with the same first link get the same
                // group value.
                var link = matrixCriteria.Entities.First().Link;

                // Only Group and Criteria differ from the request above; the period lists and
                // settings are passed unchanged.
                var columnGroup = new BuildColumnsGroup()
                    .Handle(new BuildColumnsGroupQuery
                    {
                        PeriodTypeName = query.PeriodTypeName,
                        MeasureFormat = query.MeasureFormat,
                        CurrentPeriods = query.CurrentPeriods,
                        PreviousPeriods = query.PreviousPeriods,
                        PriorPreviousPeriods = query.PriorPreviousPeriods,
                        BudgetPeriods = query.BudgetPeriods,
                        ForecastPeriods = query.ForecastPeriods,
                        PartialPeriods = query.PartialPeriods,
                        Group = link,
                        Criteria = matrixCriteria,
                        Measure = query.Measure,
                        Stream = query.Stream,
                        IncludePrevious = query.IncludePrevious,
                        IncludePriorPrevious = query.IncludePriorPrevious,
                        VarianceStreamMaps = query.VarianceStreamMaps,
                    });

                toReturn.AddRange(columnGroup);
            }

            return toReturn;
        }
    }
}
