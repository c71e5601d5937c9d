/*
 * Brings the names referenced by a query column's data points up to date with recorded database
 * history. It gathers the column's data point list plus the base and variance points when they are
 * present. Then it hands each matrix criteria dimension, stream and measure to
 * DatabaseHistoryImplementer, together with the property to rewrite and the history kind.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Entities;
using static Dorlavex.QueryModels.QueryXml;
using Shared.Extensions;

namespace Dorlavex.Master.Extensions
{
    internal static class QueryXmlColumnExtensions
    {
        internal static void UpdateWithLatestHistory(this Column column, IEnumerable<DatabaseHistory> currentHistory)
        {
            var dataPoints = new List<DataPoint>();
            dataPoints.AddRange(column.DataPointList);
            dataPoints.AddIfNotNull(column.DataPointBase);
            dataPoints.AddIfNotNull(column.DataPointVariance);

            // Only data points whose matrix criteria has a dimension are passed on, and the same
            // property name serves as both the member and the history kind.
            foreach (var matrixCriteria in dataPoints.Where(x => x.MatrixCriteria?.Dimension != null).Select(x => x.MatrixCriteria))
            {
                DatabaseHistoryImplementer.Implement(matrixCriteria, nameof(matrixCriteria.Dimension), nameof(matrixCriteria.Dimension), currentHistory);
            }

            foreach (var stream in dataPoints.Select(x => x.Stream))
            {
                DatabaseHistoryImplementer.Implement(stream, nameof(stream.Name), "Stream", currentHistory);
            }

            foreach (var measure in dataPoints.Select(x => x.Measure))
            {
                DatabaseHistoryImplementer.Implement(measure, nameof(measure.Name), "Measure", currentHistory);
            }
        }
	}
}
