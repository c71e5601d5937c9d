/*
 * Computes descriptive metrics about a Project's design: counts, yes/no flags and comma-joined
 * lists of distinct values. Every method reads the Project given to the constructor and keeps no
 * other state. Item-level metrics go through GetAllItemMappings, which merges the data items of
 * dimensions and streams, and the transformed-column metrics fan out from it. List-valued metrics
 * pass through JoinStrings, so duplicates, nulls and ordering are the same from run to run.
 */
using static Dorlavex.Database.Metadata.Property;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Dorlavex.Master.Constants.MasterConstants.Designer;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public class DesignMetricsGenerator : IDesignMetricsGenerator
    {
        /// <summary>
        /// Matches SELECT at the start of the text or after a non-word character, and needs a
        /// non-word character after it, so 'x = (SELECT 1' matches but 'SELECTED' does not.
        /// </summary>
        private const string SELECT_REGEX = @"(^|\W)SELECT\W";
        /// <summary>
        /// Unlike SELECT_REGEX, FROM needs a non-word character on both sides, so FROM as the very
        /// first word of an expression is not matched; 'a FROM b' matches, 'FROMAGE' does not.
        /// </summary>
        private const string FROM_REGEX = @"\WFROM\W";

        public DesignMetricsGenerator(Project project)
        {
            Project = project;
        }

        private Project Project { get; }

        public IEnumerable<DataItems> GetAllItemMappings()
        {
            // Union drops items that compare equal under DataItems' equality, so an item reached
            // through both a dimension and a stream is reported once.
            return GetAllDimensionItems().Union(GetAllStreamItems());
        }

        public string GetCodeTypes()
        {
            return JoinEnumValues(Project.Dimensions.Select(d => d.Format));
        }

        public int GetDaysToSummarise()
        {
            // Gives the quantity of the active (depth above zero) Day period, or 0 when there is
            // none; SingleOrDefault throws if two active Day periods exist.
            return Project.Periods.SingleOrDefault(p => p.name == "Day" && p.depth > 0)?.quantity ?? 0;
        }

        public int GetDimensionCount()
        {
            return Project.Dimensions.Count;
        }

        public int GetDimensionPropertyCount()
        {
            return Project.Dimensions.Sum(d => d.Properties.Count);
        }

        public string GetDimensionPropertyTypes()
        {
            return JoinEnumValues(Project.Dimensions.SelectMany(d => d.Properties).Select(p => p.PropType));
        }

        public int GetExpressionTransformedColumnCount()
        {
            return GetAllItemMappings()
                .SelectMany(i => i.transformedColumns)
                .Count(tc => tc.type == TransformType.Expression);
        }

        public bool GetHasAsBudgetItems()
        {
            return GetAllStreamItems().Any(si => si.asBudgetItem);
        }

        public bool GetHasStreamItemWithoutMomentMapping()
        {
            // All is true for an empty list, so a stream item with no mappings at all also counts
            // as lacking a DateField mapping.
            return GetAllStreamItems().Any(si => si.mappings.All(m => m.Type != "DateField"));
        }

        public bool GetHasTransformedColumnExpressionWithFromKeyword()
        {
            return GetAllTransformedColumns().Any(t => t.expression != null && Regex.IsMatch(t.expression, FROM_REGEX, RegexOptions.IgnoreCase));
        }

        public bool GetHasTransformedColumnExpressionWithSelectKeyword()
        {
            return GetAllTransformedColumns().Any(t => t.expression != null && Regex.IsMatch(t.expression, SELECT_REGEX, RegexOptions.IgnoreCase));
        }

        public int GetIfThenTransformedColumnCount()
        {
            return GetAllItemMappings()
                .SelectMany(i => i.transformedColumns)
                .Count(tc => tc.type == TransformType.IfThen);
        }

        public string GetIncludeAsPropertyValues()
        {
            // Unset values and None are dropped, so only kinds in use are listed, and the result
            // is empty when no dimension uses one.
            return JoinEnumValues(Project.Dimensions.Select(d => d.IncludeAsPropertyType).Where(iap => iap.HasValue && iap != Dimension.IncludeAsProperty.None).Select(iap => iap.Value));
        }

        public string GetIndexingType()
        {
            return Project.GetDesignIndexType(Database.Constants.SummaryType.Contents).ToString();
        }

        public string GetItemFilterConditions()
        {
            // Spaces are stripped, so 'a = 1' and 'a=1' collapse to one entry; null filters are
            // skipped, but a filter whose condition is null is reported as 'null'.
            return JoinStrings(GetAllItemMappings()
                .SelectMany(i => i.filters)
                .Where(f => f != null)
                .Select(f => f.condition?.Replace(" ", "")));
        }

        public int GetMeasureCount()
        {
            return Project.Measures.Count;
        }

        public int GetParentDimensionCount()
        {
            return Project.Dimensions.Count(d => d.IsParent);
        }

        public int GetPeriodTypeCount()
        {
            return Project.Periods.Count(p => p.depth > 0);
        }

        public string GetRollingHistoryType()
        {
            return Project.RollingHistoryConfiguration.Type.ToString();
        }

        public int GetScalarCount()
        {
            return Project.Measures.Count(m => !m.IsScalar);
        }

        public int GetTotalStreamsCount()
        {
            return Project.Streams.Count;
        }

        public int GetTransactionPropertyCount()
        {
            return Project.Properties.Count;
        }

        public string GetTransactionPropertyTypes()
        {
            return JoinEnumValues(Project.Properties.Select(p => p.PropType));
        }

        private static string JoinEnumValues<T>(IEnumerable<T> values) where T : struct, IConvertible
        {
            return JoinStrings(values.Select(v => v.ToString()));
        }

        /// <summary>
        /// Distinct runs before nulls become 'null', so a real 'null' string and a null value can
        /// both appear. Example: b, null, a, b becomes b, null, a, then a, b, null after sorting,
        /// and that is joined with commas.
        /// </summary>
        private static string JoinStrings(IEnumerable<string> values)
        {
            return values
                .Distinct()
                .Select(v => v ?? "null")
                .OrderBy(v => v)
                .Join(",");
        }

        private IEnumerable<DataItems> GetAllDimensionItems()
        {
            return Project.Dimensions.SelectMany(s => s.DataItems);
        }

        private IEnumerable<DataItems> GetAllStreamItems()
        {
            return Project.Streams.SelectMany(s => s.DataItems);
        }

        private IEnumerable<TransformedColumn> GetAllTransformedColumns()
        {
            return GetAllItemMappings().SelectMany(i => i.transformedColumns);
        }
    }
}
