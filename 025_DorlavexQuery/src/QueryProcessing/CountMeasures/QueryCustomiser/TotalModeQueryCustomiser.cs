/*
 * Builds a customised query XML for total mode. The customised query is parsed from the incoming
 * query's text. It keeps only the property lists of the view's current dimension. It then gains
 * one data-point column for each plain measure and each count measure, and every column covers the
 * current period. Measures and the stream are read from the incoming query, while all edits go to
 * the customised query, which is returned in Custom mode.
 */
using System;
using System.Linq;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using QueryXml = Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryCustomiser
{
    internal class TotalModeQueryCustomiser : IQueryHandler<TotalModeQueryCustomiserQuery, TotalModeQueryCustomiserResult>
    {
        public TotalModeQueryCustomiserResult Handle(TotalModeQueryCustomiserQuery query)
        {
            // Edits below go to this parsed query, while the loops still read measures and the
            // stream from query.QueryXml.
            var customisedQueryXml = QueryXml.FromXml(query.QueryXml.ToString());
            SetPropertiesForCurrentDimension(customisedQueryXml);

            // The current period is resolved from the defined period, the current date and the
            // database's period types. Only year, month and day are copied into the moments below,
            // so any time of day is dropped.
            var currentPeriod = new DetermineCurrentPeriodStartAndEnd().Handle(new DeterminePeriodStartAndEndQuery
            {
                QueryPeriod = query.DefinedPeriod,
                CurrentDate = query.CurrentDate,
                DatabasePeriodTypes = query.DatabaseMetadata.PeriodTypes
            });

            var startMoment = new QueryXml.Moment
            {
                Year = currentPeriod.Start.Moment.Year,
                Month = currentPeriod.Start.Moment.Month,
                Day = currentPeriod.Start.Moment.Day
            };

            var endMoment = new QueryXml.Moment
            {
                Year = currentPeriod.End.Moment.Year,
                Month = currentPeriod.End.Moment.Month,
                Day = currentPeriod.End.Moment.Day
            };

            // First throws if no period type in the metadata has the defined period's ID. The name
            // it finds labels every data point built below.
            var periodTypeName = query.DatabaseMetadata.PeriodTypes.First(periodType => periodType.ID == query.DefinedPeriod.PeriodTypeID).Name;

            // Each plain measure becomes one column whose header and description are the measure
            // name. Its format string comes from the formatting provider, and Percentage is set
            // when that string contains a percent sign, so a format such as "0.0%" marks the
            // column as a percentage.
            foreach (var measure in query.QueryXml.View.Measures)
            {
                var measureDataPoint =
                    new QueryXml.DataPoint
                    {
                        Measure = measure,
                        Stream = new Dorlavex.QueryModels.QueryXml.Stream(query.QueryXml.View.Stream),
                        Kind = "Function",
                        MomentStart = startMoment,
                        MomentEnd = endMoment,
                        PeriodType = periodTypeName
                    };

                var measureFormat = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(measure.Name);
                var queryColumn = new QueryXml.Column
                {
                    Type = QueryXml.ColumnType.DataPoint,
                    Description = measure.Name,
                    Header = measure.Name,
                    PercentageVariance = false,
                    DataPointBase = measureDataPoint,
                    Format = new Dorlavex.QueryModels.QueryXml.FormatXml()
                    {
                        CurrencySymbol = "",
                        FormatString = measureFormat,
                        ThousandSeparated = true,
                        Visible = true,
                        Percentage = measureFormat.Contains("%")
                    },
                };

                customisedQueryXml.Columns.Add(queryColumn);
            }

            // Count measures get the same kind of column. Their format is fixed to "#,##0", they
            // have no formatting lookup, and Percentage is never set.
            foreach (var measure in query.QueryXml.View.CountMeasures)
            {
                var countMeasureDataPoint =
                    new QueryXml.DataPoint
                    {
                        CountMeasure = measure,
                        Stream = new Dorlavex.QueryModels.QueryXml.Stream(query.QueryXml.View.Stream),
                        Kind = "Function",
                        MomentStart = startMoment,
                        MomentEnd = endMoment,
                        PeriodType = periodTypeName
                    };

                var queryColumn = new QueryXml.Column
                {
                    Type = QueryXml.ColumnType.DataPoint,
                    Description = measure.Name,
                    Header = measure.Name,
                    PercentageVariance = false,
                    DataPointBase = countMeasureDataPoint,
                    Format = new Dorlavex.QueryModels.QueryXml.FormatXml()
                    {
                        CurrencySymbol = "",
                        FormatString = "#,##0",
                        ThousandSeparated = true,
                        Visible = true
                    }
                };

                customisedQueryXml.Columns.Add(queryColumn);
            }

            // Only the customised query gets the Custom mode; the mode on query.QueryXml is left
            // unchanged.
            customisedQueryXml.View.Mode = "Custom";
            return new TotalModeQueryCustomiserResult()
            {
                QueryXml = customisedQueryXml
            };
        }

        /// <summary>
        /// Replaces the view's property lists with only those whose dimension equals the view's
        /// dimension, changing the passed query in place.
        /// </summary>
        private void SetPropertiesForCurrentDimension(QueryXml query)
        {
            query.View.PropertyLists = query.View.PropertyLists.Where(properties => properties.Dimension == query.View.Dimension).ToList();
        }
    }
}
