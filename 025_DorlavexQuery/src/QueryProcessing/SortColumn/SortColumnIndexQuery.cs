/*
 * Holds the inputs for locating a sort column: the parsed query, database metadata, the defined
 * period and the current date. Its checks decide which measures get described and whether a saved
 * sort column description can be matched again. SortColumnDescriptionService repeats the same mode
 * and balance-stream exclusions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions;
using Dorlavex.QueryModels;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using Measure = Dorlavex.QueryModels.QueryXml.Measure;
using Stream = Dorlavex.Database.Metadata.Stream;

namespace Dorlavex.Query.QueryProcessing.SortColumn
{
    public class SortColumnIndexQuery
    {
        public QueryXml Query { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public IDefinedPeriod DefinedPeriod { get; set; }
        public DateTime CurrentDate { get; set; }

        public List<MeasureToDescribe> GetMeasuresToDescribe()
        {
            var viewMeasures = Query.View.Measures.Select(measure => measure.Name).ToList();

            // Intersect keeps metadata order and drops duplicates, so view measures unknown to
            // metadata are skipped. Example: metadata A, B, C and view C, A give A then C as
            // Metadata measures, followed by every count measure of the view, unfiltered.
            return DatabaseMetadata.Measures.Select(measure => measure.Name).ToList()
                .Intersect(viewMeasures)
                .Select(measure => new MeasureToDescribe { Name = measure, MeasureType = DescriptionMeasureType.Metadata })
                .Concat(Query.View.CountMeasures.Select(countMeasure => new MeasureToDescribe
                {
                    Name = countMeasure.Name,
                    MeasureType = DescriptionMeasureType.CountMeasure
                })).ToList();
        }
        
        /// <summary>
        /// Mode names are compared ordinally and case-sensitively.
        /// </summary>
        public bool IsPeriodStreamMode()
        {
            return Query.View.Mode == "PeriodStream";
        }

        public bool IsPeriodVarianceMode()
        {
            return Query.View.Mode == "PeriodVariance";
        }

        public bool HasBbfStream()
        {
            return DatabaseMetadata.Streams.Where(s => s.IsBalance)
                .Any(s => s.Name == Query.View.Stream);
        }
        
        public bool HasBbfVarianceStream()
        {
            // Variance stream names with no matching stream in metadata are ignored rather than
            // failing.
            return Query.View.VarianceStreams
                .Select(v => DatabaseMetadata.Streams.FirstOrDefault(s => s.Name == v.Name))
                .Where(s => s != null)
                .Any(s => s.IsBalance);
        }

        public bool CanDetermineSortColumnIndex()
        {
            if (IsPeriodStreamMode())
            {
                if (HasBbfStream() || HasBbfVarianceStream())
                {
                    return false;
                }
            }

            if (IsPeriodVarianceMode() && HasBbfStream())
            {
                return false;
            }
            
            // Outside the excluded modes, a query still needs sort information with a column
            // description to be matched.
            return Query.View.SortInformation?.ColumnDescription != null;
        }
    }
}
