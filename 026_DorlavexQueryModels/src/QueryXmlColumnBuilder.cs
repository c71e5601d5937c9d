/*
 * Fluent builder for a QueryXml.Column. Every With method sets properties on the single wrapped
 * column and returns the same builder, so calls chain and later calls overwrite earlier ones for
 * the same property. The implicit conversion hands back that wrapped instance itself, not a copy.
 * The constructor taking a column edits the caller's existing column in place.
 */
namespace Dorlavex.QueryModels
{
    using System;
    using System.Collections.Generic;
    public class QueryXmlColumnBuilder
    {
        /// <summary>
        /// Starts from a new column with whatever defaults QueryXml.Column gives it.
        /// </summary>
        public QueryXmlColumnBuilder() {
            Column = new QueryXml.Column();
        }

        public QueryXmlColumnBuilder(QueryXml.Column column) {
            Column = column;
        }
        /// <summary>
        /// The private setter keeps the wrapped column fixed for the builder's lifetime, so every
        /// With call targets the same object.
        /// </summary>
        public QueryXml.Column Column {get; private set;}

        public QueryXmlColumnBuilder WithBudgetMappingName(string budgetMappingName) {
            Column.BudgetMappingName = budgetMappingName;
            return this;
        }

        public QueryXmlColumnBuilder WithCustomColumnType(QueryXml.ColumnType type) {
            Column.Type = type;
            return this;
        }

        public QueryXmlColumnBuilder WithDataPointBase(QueryXml.DataPoint dataPoint) {
            Column.DataPointBase = dataPoint;
            return this;
        }

        public QueryXmlColumnBuilder WithDataPointVariance(QueryXml.DataPoint dataPoint) {
            Column.DataPointVariance = dataPoint;
            return this;
        }

        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it show up in the
        /// column.
        /// </summary>
        public QueryXmlColumnBuilder WithDataPointList(List<QueryXml.DataPoint> dataPointList) {
            Column.DataPointList = dataPointList;
            return this;
        }

        public QueryXmlColumnBuilder WithDescription(string description) {
            Column.Description = description;
            return this;
        }

        public QueryXmlColumnBuilder WithExpression(string expression) {
            Column.Expression = expression;
            return this;
        }
        /// <summary>
        /// Replaces the whole Format object, so format settings from an earlier call are lost.
        /// Unnamed arguments take their defaults: WithFormat(decimalPlaces: 2) yields format string
        /// #,##0.00, thousand separation and visibility on, percentage off, no currency symbol, and
        /// zero rounding and scaling digits.
        /// </summary>
        public QueryXmlColumnBuilder WithFormat(string currencySymbol = "", int decimalPlaces = 0, string formatString = "#,##0.00", bool percentage = false, int roundingDigits = 0, int scalingDigits = 0, bool thousandSeparated = true, bool visible = true) {
            Column.Format = new QueryXml.FormatXml() {
                CurrencySymbol = currencySymbol,
                DecimalPlaces = decimalPlaces,
                FormatString = formatString,
                Percentage = percentage,
                RoundingDigits = roundingDigits,
                ScalingDigits = scalingDigits,
                ThousandSeparated = thousandSeparated,
                Visible = visible
            };
            return this;
        }

        public QueryXmlColumnBuilder WithGroup(string group) {
            Column.Group = group;
            return this;
        }

        public QueryXmlColumnBuilder WithHeader(string header){
            Column.Header = header;
            return this;
        }

        /// <summary>
        /// The flag setters default to true, so WithIsCurrentActual() turns a flag on and an
        /// explicit false is needed to turn it off.
        /// </summary>
        public QueryXmlColumnBuilder WithIsCurrentActual(bool isCurrentActual = true) {
            Column.IsCurrentActual = isCurrentActual;
            return this;
        }

        public QueryXmlColumnBuilder WithIsForecast(bool isForecast = true) {
            Column.IsForecast = isForecast;
            return this;
        }

        public QueryXmlColumnBuilder WithIsPartial(bool isPartial = true) {
            Column.IsPartial = isPartial;
            return this;
        }

        public QueryXmlColumnBuilder WithIsPreviousActual(bool isPreviousActual = true) {
            Column.IsPreviousActual = isPreviousActual;
            return this;
        }

        public QueryXmlColumnBuilder WithIsPriorPreviousActual(bool isPriorPreviousActual = true) {
            Column.IsPriorPreviousActual = isPriorPreviousActual;
            return this;
        }

        public QueryXmlColumnBuilder WithIsStreamCurrentActual(bool isStreamCurrentActual = true) {
            Column.IsStreamCurrentActual = isStreamCurrentActual;
            return this;
        }

        public QueryXmlColumnBuilder WithPercentageVariance(bool percentageVariance) {
            Column.PercentageVariance = percentageVariance;
            return this;
        }

        public QueryXmlColumnBuilder WithPeriodCount(int count) {
            Column.PeriodCount = count;
            return this;
        }

        public QueryXmlColumnBuilder WithPeriodName(string periodName) {
            Column.PeriodName = periodName;
            return this;
        }

        /// <summary>
        /// Accepts null and stores it as is.
        /// </summary>
        public QueryXmlColumnBuilder WithUseInShowNetZero(bool? value) {
            Column.UseInShowNetZero = value;
            return this;
        }

        /// <summary>
        /// Returns the wrapped column itself, so With calls made on the builder after the
        /// conversion still change it; a null builder throws NullReferenceException.
        /// </summary>
        public static implicit operator QueryXml.Column(QueryXmlColumnBuilder builder) => builder.Column;
    }
}
