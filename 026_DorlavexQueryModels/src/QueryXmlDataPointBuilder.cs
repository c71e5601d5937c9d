/*
 * Fluent builder for a QueryXml.DataPoint. Each With method sets fields on one wrapped data point
 * and returns the builder, and the implicit conversion returns that same instance. Wrapping an
 * existing data point edits it in place.
 */
namespace Dorlavex.QueryModels
{
    using System;
    public class QueryXmlDataPointBuilder
    {
        /// <summary>
        /// The four defaults are set explicitly here; the constructor taking an existing point
        /// leaves such fields as they are.
        /// </summary>
        public QueryXmlDataPointBuilder() {
            DataPoint = new QueryXml.DataPoint() {
                DefaultPeriod = false,
                DefaultType = 0,
                DefinedPeriodID = 0,
                IsDailyAverage = false,
            };
        }

        public QueryXmlDataPointBuilder(QueryXml.DataPoint dataPoint) {
            DataPoint = dataPoint;
        }
        public QueryXml.DataPoint DataPoint { get; private set; }

        /// <summary>
        /// Chooses counting over a measure by clearing Measure. WithMeasure does not clear
        /// CountMeasure, so calling it after this leaves both set, and the call order decides the
        /// result.
        /// </summary>
        public QueryXmlDataPointBuilder WithCountMeasure(string dimension) {
            DataPoint.CountMeasure = new CountMeasure() { Name = dimension };
            DataPoint.Measure = null;
            return this;
        }

        public QueryXmlDataPointBuilder WithDailyAverage(bool isDailyAverage) {
            DataPoint.IsDailyAverage = isDailyAverage;
            return this;
        }

        public QueryXmlDataPointBuilder WithDefaultPeriod(bool isDefaultPeriod) {
            DataPoint.DefaultPeriod = isDefaultPeriod;
            return this;
        }

        public QueryXmlDataPointBuilder WithDefaultType(int defaultType) {
            DataPoint.DefaultType = defaultType;
            return this;
        }

        /// <summary>
        /// Setting the defined period by name does not touch DefinedPeriodID, and
        /// WithDefinedPeriodID does not touch the name, so both can be set at once.
        /// </summary>
        public QueryXmlDataPointBuilder WithDefinedPeriod(string definedPeriod) {
            DataPoint.DefinedPeriod = definedPeriod;
            return this;
        }

        public QueryXmlDataPointBuilder WithDefinedPeriodID(int definedPeriodID) {
            DataPoint.DefinedPeriodID = definedPeriodID;
            return this;
        }

        public QueryXmlDataPointBuilder WithKind(string kind) {
            DataPoint.Kind = kind;
            return this;
        }

        public QueryXmlDataPointBuilder WithMatrixCriteria(QueryXml.Criteria criteria) {
            DataPoint.MatrixCriteria = criteria;
            return this;
        }

        public QueryXmlDataPointBuilder WithMeasure(string measure) {
            // Each call wraps the name in a new Measure object, replacing any earlier one.
            DataPoint.Measure = new QueryXml.Measure(measure);
            return this;
        }

        public QueryXmlDataPointBuilder WithMomentEnd(int year, int month, int day) {
            DataPoint.MomentEnd = new QueryXml.Moment(year, month, day);
            return this;
        }

        /// <summary>
        /// Only the date parts are used; the time of day and kind of the DateTime are dropped.
        /// </summary>
        public QueryXmlDataPointBuilder WithMomentEnd(DateTime date) {
            DataPoint.MomentEnd = new QueryXml.Moment(date.Year, date.Month, date.Day);
            return this;
        }

        public QueryXmlDataPointBuilder WithMomentStart(int year, int month, int day) {
            DataPoint.MomentStart = new QueryXml.Moment(year, month, day);
            return this;
        }

        public QueryXmlDataPointBuilder WithMomentStart(DateTime date) {
            DataPoint.MomentStart = new QueryXml.Moment(date.Year, date.Month, date.Day);
            return this;
        }

        public QueryXmlDataPointBuilder WithPeriodType(string periodType) {
            DataPoint.PeriodType = periodType;
            return this;
        }

        public QueryXmlDataPointBuilder WithStream(string stream) {
            // As with WithMeasure, a new Stream object wraps the name on each call.
            DataPoint.Stream = new QueryXml.Stream(stream);
            return this;
        }

        public static implicit operator QueryXml.DataPoint(QueryXmlDataPointBuilder builder) => builder.DataPoint;
    }
}
