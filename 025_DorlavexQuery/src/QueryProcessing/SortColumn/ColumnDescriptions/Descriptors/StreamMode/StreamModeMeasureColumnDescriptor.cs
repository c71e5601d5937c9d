/*
 * Describes stream-mode measure columns: value columns for the view's main stream, then value
 * columns for each variance stream, then a variance and a variance-percentage column per variance
 * stream. A single measure gets a null group on every column. Several measures get a group equal
 * to each column's stream name and are laid out stream by stream.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.StreamMode
{
    using System.Collections.Generic;
    using System.Linq;
    using static Dorlavex.QueryModels.QueryXml;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    internal class StreamModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columnDescriptions = new List<ColumnDescription>();

            var stream = query.Query.View.Stream;
            var varianceStreams = query.Query.View.VarianceStreams;
            // An empty measure list skips the single-measure branch, and the loops below add
            // nothing, so the result is empty. An empty variance stream list leaves only the main
            // stream value columns.
            var measures = query.GetMeasuresToDescribe();

            // Scorecard Property totals will return one measure across mulitiple streams
            // We need to handle this specific case to make sure it's representing the sorting back to us correctly
            if (measures.Count == 1)
            {
                // With measure M, main stream S and variance streams A and B, the result is Value
                // S, Value A, Value B, Variance A, Percentage A, Variance B, Percentage B. That is
                // 1 + 3n columns for n variance streams.
                var measure = measures.First();

                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Group = null, // Null group signifies the main stream
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Value,
                    MeasureType = measure.MeasureType
                }));

                // These variance stream value columns also carry a null group, so only Stream
                // tells them apart from the main stream column.
                foreach (var stream1 in varianceStreams)
                {
                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                    {
                        Group = null, // Null group signifies the main stream
                        Stream = stream1.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.Value,
                        MeasureType = measure.MeasureType
                    }));
                }

                foreach (var stream1 in varianceStreams)
                {
                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                    {
                        Group = null, // Null group signifies the main stream
                        Stream = stream1.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.Variance,
                        MeasureType = measure.MeasureType
                    }));

                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                    {
                        Group = null, // Null group signifies the main stream
                        Stream = stream1.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.VariancePercentage,
                        MeasureType = measure.MeasureType
                    }));
                }

                // Returning here keeps the grouped multi-measure layout below from also being
                // appended.
                return columnDescriptions;
            }

            // For m measures and n variance streams this layout gives m(1 + 3n) columns. For
            // example, measures M and N with stream A give Value S for M and N, then Value A for M
            // and N, then Variance A and Percentage A for M, then the same pair for N: 8 in all.
            foreach (var measure in measures)
            {
                // Add stream measures
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Group = stream,
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Value,
                    MeasureType = measure.MeasureType
                }));
            }

            foreach (var variance in varianceStreams)
            {
                foreach (var measure in measures)
                {
                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription()
                    {
                        Group = variance.Name,
                        Stream = variance.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.Value,
                        MeasureType = measure.MeasureType
                    }));
                }
            }

            foreach (var variance in varianceStreams)
            {
                // Each measure's variance and percentage columns sit side by side within a
                // variance stream, the same pairing as in the single-measure branch.
                foreach (var measure in measures)
                {
                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription()
                    {
                        Group = variance.Name,
                        Stream = variance.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.Variance,
                        MeasureType = measure.MeasureType
                    }));

                    columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription()
                    {
                        Group = variance.Name,
                        Stream = variance.Name,
                        MeasureColumnType = DescriptionMeasureColumnType.VariancePercentage,
                        MeasureType = measure.MeasureType
                    }));
                }
            }

            return columnDescriptions;
        }
    }
}
