/*
 * Extension methods on QueryXml and its element lists. The Add overloads wrap a name or link in
 * the matching QueryXml element. The query-level helpers report which measures and streams a query
 * uses and what kind of chart view it describes. GetUsedStreams collects names into one HashSet,
 * first from the selection lists and then from the view according to its mode; local functions
 * share that set and the query. GetUsedMeasures instead hands a visitor to QueryXml.Accept and
 * copies the names the visitor collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public static class QueryXmlExtensions
    {
        /// <summary>
        /// Because these are extension Add methods, collection initializers on these list types can
        /// also use the plain string forms.
        /// </summary>
        public static void Add(this List<QueryXml.Property> properties, string name)
        {
            properties.Add(new QueryXml.Property(name));
        }

        public static void Add(this List<QueryXml.Property> properties, string dimension, string name)
        {
            properties.Add(new QueryXml.Property(dimension, name));
        }

        public static void Add(this List<QueryXml.Measure> measures, string name)
        {
            measures.Add(new QueryXml.Measure(name));
        }

        public static void Add(this List<QueryXml.Entity> entities, string link)
        {
            entities.Add(new QueryXml.Entity(link));
        }

        /// <summary>
        /// Accept carries the visitor through the query. ToList returns a new list, so the caller
        /// can change the result without touching the visitor's collection.
        /// </summary>
        public static List<string> GetUsedMeasures(this QueryXml queryXml)
        {
            var visitor = new GetMeasureNamesVisitor();
            queryXml.Accept(visitor);
            return visitor.MeasureNames.ToList();
        }
        
        /// <summary>
        /// The result is a HashSet with the default case-sensitive comparer, so a stream named by
        /// several selections or columns appears once.
        /// </summary>
        public static HashSet<string> GetUsedStreams(this QueryXml queryXml)
        {
            var streams = new HashSet<string>();

            // Either selection list may be null, and a null list adds nothing.
            if (queryXml.Selections != null)
            {
                AddStreamsFromSelectionList(queryXml.Selections);
            }

            if (queryXml.LockSelections != null)
            {
                AddStreamsFromSelectionList(queryXml.LockSelections);
            }

            // The switch on Mode compares strings exactly and is case-sensitive. Custom reads
            // column data points, the three stream modes add variance streams plus View.Stream,
            // and Search adds nothing from the view. Any other value adds only View.Stream, so
            // "stream" in lower case takes the default branch. View must be non-null here.
            switch (queryXml.View.Mode)
            {
                case "Custom":
                    AddStreamsFromCustomColumns();
                    break;
                case "Stream":
                case "PeriodStream":
                case "CompanyStream":
                    AddVarianceStreams();
                    AddStream();
                    break;
                case "Search":
                    break;
                default:
                    AddStream();
                    break;
            }

            return streams;

            // View.Stream is added as it is, so a null value becomes a null entry in the set.
            void AddStream()
            {
                streams.Add(queryXml.View.Stream);
            }

            void AddStreamsFromCustomColumns()
            {
                // In Custom mode Columns must be non-null. Each column adds the Stream.Name of its
                // base point, its variance point and every point in its list, for each of these
                // that is present.
                foreach (QueryXml.Column column in queryXml.Columns)
                {
                    if (column.DataPointBase != null)
                    {
                        streams.Add(column.DataPointBase.Stream.Name);
                    }

                    if (column.DataPointVariance != null)
                    {
                        streams.Add(column.DataPointVariance.Stream.Name);
                    }

                    if (column.DataPointList != null)
                    {
                        foreach (QueryXml.DataPoint dataPoint in column.DataPointList)
                        {
                            streams.Add(dataPoint.Stream.Name);
                        }
                    }
                }
            }

            // Only Measure, Count, Calculated and CountMeasure criteria supply data points here.
            // Group criteria recurse into their nested Selections, so streams at any depth are
            // found, and every other type is skipped.
            void AddStreamsFromSelectionList(SelectionsList selectionsList)
            {
                foreach (var criteria in selectionsList)
                {
                    switch (criteria.Type)
                    {
                        case QueryXml.CriteriaType.Measure:
                        case QueryXml.CriteriaType.Count:
                        case QueryXml.CriteriaType.Calculated:
                        case QueryXml.CriteriaType.CountMeasure:
                            if (criteria.DataPointBase != null)
                            {
                                streams.Add(criteria.DataPointBase.Stream.Name);
                            }

                            if (criteria.DataPointVariance != null)
                            {
                                streams.Add(criteria.DataPointVariance.Stream.Name);
                            }

                            if (criteria.DataPoints != null)
                            {
                                foreach (var dataPoint in criteria.DataPoints)
                                {
                                    streams.Add(dataPoint.Stream.Name);
                                }
                            }

                            break;
                        case QueryXml.CriteriaType.Group:
                            AddStreamsFromSelectionList(criteria.Selections);
                            break;
                    }
                }
            }

            // VarianceStreams is iterated directly, so the stream modes need it to be non-null.
            void AddVarianceStreams()
            {
                foreach (QueryXml.Stream stream in queryXml.View.VarianceStreams)
                {
                    streams.Add(stream.Name);
                }
            }
        }

        /// <summary>
        /// Chart is read only for chart views because &amp;&amp; stops early. The type must begin
        /// with "Map" under ordinal, case-sensitive comparison.
        /// </summary>
        public static bool IsMapChart(this QueryXml queryXml)
        {
            return queryXml.View.Kind == "Chart" && queryXml.Chart.Type.StartsWith("Map",StringComparison.Ordinal);
        }

        public static bool IsSummaryChart(this QueryXml queryXml)
        {
            return queryXml.View.Kind == "Chart" && queryXml.View.Summary;
        }

        /// <summary>
        /// Every step is null-conditional, so a null query, view or chart yields false. Any chart
        /// of type Summary is an alert unless Options holds the value "Emoji". When Options is
        /// null, ContainsValue yields null, and null != true holds, so the chart still counts as an
        /// alert.
        /// </summary>
        public static bool IsAlert(this QueryXml queryXml)
        {
            return queryXml?.View?.Kind == "Chart" && queryXml.Chart?.Type == "Summary" && queryXml.Chart.Options?.ContainsValue("Emoji") != true;
        }
    }
}
