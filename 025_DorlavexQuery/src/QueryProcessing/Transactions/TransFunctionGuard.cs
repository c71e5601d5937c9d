/*
 * Rejects a query whose calculated measures use more than one variant of the TRANS function.
 * CheckForMultipleTransMeasuresInQuery copies the metadata measures and splits them into scalars
 * and calculated measures. It then collects the measures the query references, keeps the
 * calculated ones, scans their source text for trans usages, and throws BadRequestException if the
 * captured names differ. Each step reads lists filled by the one before it. The lists only grow,
 * so a second check on the same instance adds to what earlier checks collected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using Measure = Dorlavex.QueryModels.QueryXml.Measure;
using MetadataMeasure = Dorlavex.Database.Metadata.Measure;

namespace Dorlavex.Query.QueryProcessing.Transactions
{
    public class TransFunctionGuard
    {
        private readonly List<MetadataMeasure> _scalars;
        private readonly List<MetadataMeasure> _calculatedMeasures;
        private readonly List<Measure> _measuresInQuery;
        private readonly List<TransFunction> _transFunctionsInQuery;
        private readonly List<MetadataMeasure> _calculatedMeasuresInQuery;

        /// <summary>
        /// Captures the literal word trans as the name when it ends the source, sits in parentheses
        /// at the end, is followed by whitespace, or is wrapped in braces. With IgnoreCase, the
        /// captured text keeps its original casing.
        /// </summary>
        private readonly Regex _simpleTransMatcher =
            new Regex("\\((trans)\\)$|(trans)$|(trans)\\s+|^.*{(trans)}", RegexOptions.IgnoreCase);

        /// <summary>
        /// Captures the text inside double brackets, so trans[[x]] yields x. The brace form starts
        /// with ^.*, so its match covers everything from the start of the source to the closing
        /// brace.
        /// </summary>
        private readonly Regex _complexTransMatcher =
            new Regex("trans\\[\\[([^\\[\\]]+)\\]\\]|^.*{trans\\[\\[([^\\[\\]]+)\\]\\]}", RegexOptions.IgnoreCase);

        /// <summary>
        /// Filled with copies of the metadata measures, so the Source rewrites below never touch
        /// the metadata objects themselves.
        /// </summary>
        private readonly List<MetadataMeasure> _allMeasuresInMetadata = new List<MetadataMeasure>();

        public TransFunctionGuard()
        {
            _scalars = new List<MetadataMeasure>();
            _calculatedMeasures = new List<MetadataMeasure>();
            _calculatedMeasuresInQuery = new List<MetadataMeasure>();
            _measuresInQuery = new List<Measure>();
            _transFunctionsInQuery = new List<TransFunction>();
        }

        public void CheckForMultipleTransMeasuresInQuery(DatabaseMetadata metadata, QueryXml query)
        {
            SetAllMeasuresInMetadata(metadata);
            SetScalarsFromMetaData(metadata);
            SetCalculatedMeasuresFromMetadata(metadata);
            SetMeasuresUsedInQuery(query);
            SetCalculatedMeasuresUsedInQuery();
            SetTransMeasuresUsedInQuery();

            ThrowIfMultipleTransMeasuresAreUsed();
        }

        private void SetAllMeasuresInMetadata(DatabaseMetadata metadata)
        {
            _allMeasuresInMetadata.AddRange(metadata.Measures.Select(measure => new MetadataMeasure
            {
                Name = measure.Name,
                Source = measure.Source,
                IsScalar = measure.IsScalar
            }));
        }

        private void SetScalarsFromMetaData(DatabaseMetadata metadata)
        {
            _scalars.AddRange(_allMeasuresInMetadata.Where(m => m.IsScalar));
        }

        private void SetCalculatedMeasuresFromMetadata(DatabaseMetadata metadata)
        {
            _calculatedMeasures.AddRange(_allMeasuresInMetadata.Where(m => !m.IsScalar));
        }

        private void SetMeasuresUsedInQuery(QueryXml query)
        {
            SetMeasuresUsedInSelectionList(query.Selections);
            SetMeasuresUsedInSelectionList(query.LockSelections);
            SetModeDependentMeasures(query);
        }

        private void SetMeasuresUsedInSelectionList(SelectionsList selectionList)
        {
            foreach (var criteria in selectionList)
            {
                SetMeasuresUsedInCriteria(criteria);
            }
        }

        private void SetMeasuresUsedInCriteria(QueryXml.Criteria criteria)
        {
            if (criteria.DataPointBase?.Measure != null)
            {
                _measuresInQuery.Add(criteria.DataPointBase.Measure);
            }

            if (criteria.DataPointVariance?.Measure != null)
            {
                _measuresInQuery.Add(criteria.DataPointVariance.Measure);
            }

            if (criteria.DataPoints.Count > 0)
            {
                _measuresInQuery.AddRange(
                    criteria.DataPoints.Where(dp => dp.Measure != null).Select(dp => dp.Measure));
            }

            if (criteria.Selections.Count > 0)
            {
                SetMeasuresUsedInSelectionList(criteria.Selections);
            }
        }

        private void SetModeDependentMeasures(QueryXml query)
        {
            // Custom views take measures from their column data points, and every other mode uses
            // the view's measure list.
            if (query.View.Mode == "Custom")
            {
                SetMeasuresForColumns(query.Columns);
            }
            else
            {
                SetMeasuresForView(query.View);
            }
        }
        
        private void SetMeasuresForColumns(List<QueryXml.Column> columns)
        {
            foreach (var column in columns)
            {
                SetMeasuresForColumn(column);
            }
        }

        private void SetMeasuresForColumn(QueryXml.Column column)
        {
            if (column.DataPointBase?.Measure != null)
            {
                _measuresInQuery.Add(column.DataPointBase.Measure);
            }

            if (column.DataPointVariance?.Measure != null)
            {
                _measuresInQuery.Add(column.DataPointVariance.Measure);
            }

            if (column.DataPointList.Count > 0)
            {
                _measuresInQuery.AddRange(
                    column.DataPointList.Where(dp => dp.Measure != null).Select(dp => dp.Measure));
            }
        }

        private void SetMeasuresForView(QueryXml.ViewXml view)
        {
            _measuresInQuery.AddRange(view.Measures);
        }

        private void SetCalculatedMeasuresUsedInQuery()
        {
            // Join yields a calculated measure once per same-named query reference, each time as
            // the same copied object, so a measure used twice is scanned twice.
            _calculatedMeasuresInQuery.AddRange(_calculatedMeasures.Join(_measuresInQuery,
                calculatedMeasure => calculatedMeasure.Name, measure => measure.Name,
                (calculatedMeasure, measure) => calculatedMeasure));
        }

        private void SetTransMeasuresUsedInQuery()
        {
            foreach (var measure in _calculatedMeasuresInQuery)
            {
                // Scalar names are cut out of the source first, so text inside them is not scanned
                // by the trans patterns.
                ClearScalarsFromSource(measure);
                AddTransFunctionUsagesForMatcher(measure, _complexTransMatcher);
                AddTransFunctionUsagesForMatcher(measure, _simpleTransMatcher);
            }
        }

        private void ClearScalarsFromSource(MetadataMeasure measure)
        {
            foreach (var scalar in _scalars)
            {
                measure.Source = measure.Source.Replace(scalar.Name, "");
            }
        }

        private void AddTransFunctionUsagesForMatcher(MetadataMeasure measure, Regex transMatcher)
        {
            foreach (Match match in transMatcher.Matches(measure.Source))
            {
                // Removing the matched text means a later scan of the same object no longer finds
                // it, so a measure referenced twice is not counted twice.
                measure.Source = measure.Source.Replace(match.Value, "");

                // Group 0 is the whole match and is skipped. Only the alternative that matched
                // succeeds, giving one name per match.
                var transFunctionGroups = match.Groups
                    .Cast<Group>()
                    .Skip(1)
                    .Where(g => g.Success)
                    .Select(g => new TransFunction
                    {
                        TransFunctionName = g.Value,
                        MeasureName = measure.Name
                    });

                _transFunctionsInQuery.AddRange(transFunctionGroups);
            }
        }

        private void ThrowIfMultipleTransMeasuresAreUsed()
        {
            // Example: measure A uses trans[[x]] and measure B ends with trans, giving the names x
            // and trans. Two distinct names throw, naming A and B, while measures that all use one
            // variant pass.
            if (_transFunctionsInQuery.Select(t => t.TransFunctionName).Distinct().Count() > 1)
            {
                throw new BadRequestException(
                    $"You cannot use the measures {string.Join(" and ", _transFunctionsInQuery.Select(t => t.MeasureName))} in the same query, because they use different versions of the TRANS function");
            }
        }
    }
}
