/*
 * Builds measure columns from the query's custom columns, keeping their order. In Stream mode, a
 * percent variance or target column that directly follows a Plain column is attached to it with
 * SetAppendTo.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.ProcessedQueryResult.QueryCustomisation
{
    public class QueryCustomisationColumnFactory
    {
        public QueryCustomisationColumnFactory(QueryXml queryXml)
        {
            QueryXml = queryXml;
        }

        private QueryXml QueryXml { get; }

        public List<TableResult.MeasureColumn> CreateColumnsFrom(List<QueryXml.Column> rawCustomColumns)
        {
            TableResult.MeasureColumn previousMeasureColumn = null;
            var measureColumns = new List<TableResult.MeasureColumn>();

            foreach (var rawColumn in rawCustomColumns)
            {
                var measureColumn = new TableResult.MeasureColumn(rawColumn, QueryXml);
                measureColumns.Add(measureColumn);

                // Only the immediately preceding column counts. In the sequence Plain, percent
                // variance, percent variance, the second percent column follows a non-Plain column
                // and is not appended.
                if (QueryXml.View.Mode == "Stream"
                    && previousMeasureColumn != null
                    && previousMeasureColumn.Type == TableResult.MeasureColumn.MeasureColumnType.Plain
                    && measureColumn.IsPercentVarianceOrTarget)
                {
                    measureColumn.SetAppendTo(previousMeasureColumn);
                }

                previousMeasureColumn = measureColumn;
            }

            return measureColumns;
        }
    }
}
