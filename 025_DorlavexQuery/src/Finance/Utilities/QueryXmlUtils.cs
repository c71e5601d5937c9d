/*
 * Normalises a parsed query in place and rewrites its level list. NormaliseQueryXml first defaults
 * the view dimension to Account, then converts variance streams into budget mapping names, then
 * fills in missing column measures. The level helpers treat the levels followed by the view
 * dimension as one ordered dimension list, whose last entry is the key dimension.
 */
using System;
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;
using System.Linq;

namespace Dorlavex.Query.Finance.Utilities
{
    public static class QueryXmlUtils
    {
        public static void NormaliseQueryXml(bool isFsLicensed, IEnumerable<BudgetMapping> budgetMappings, QueryXml queryXml)
        {
            if (string.IsNullOrWhiteSpace(queryXml.View.Dimension))
                queryXml.View.Dimension = "Account";

            NormaliseBudgetMappings(isFsLicensed, budgetMappings, queryXml);
            NormaliseFinancialColumns(queryXml);
        }

        private static void NormaliseBudgetMappings(bool isFsLicensed, IEnumerable<BudgetMapping> budgetMappings, QueryXml queryXml)
        {
            var view = queryXml.View;

            // Conversion applies only when finance is licensed, streams are included, no budget
            // mappings exist yet and there are variance streams to convert.
            if (!isFsLicensed ||
                !view.IncludeStream ||
                view.BudgetMappings.Any() ||
                !view.VarianceStreams.Any())
                return;

            // Picks the stream field that matches the statement type; any other type maps every
            // budget to a null stream.
            Func<BudgetMapping, string> selector =
                queryXml.IsProfitAndLoss() ? b => b.ProfitAndLossStream :
                queryXml.IsBalanceSheet() ? b => b.BalanceSheetStream :
                (Func<BudgetMapping, string>) (_ => null);

            var budgetMappingStreams = budgetMappings.Select(b => (b.Name, selector(b))).ToArray();
            
            // Each variance stream maps to the first budget with the same stream name. Unmatched
            // streams yield a default tuple whose null name is dropped, and duplicates are
            // removed, so streams A and B both mapped by budget X give [X].
            var budgetMappingNames = view.VarianceStreams
                .Select(s => budgetMappingStreams.FirstOrDefault(t => t.Item2 == s.Name).Item1)
                .Where(b => b != null)
                .Distinct()
                .ToList();
            
            // The streams are emptied because they are now expressed as budget mappings.
            view.VarianceStreams = new List<QueryXml.Stream>();
            view.BudgetMappings = budgetMappingNames;
        }

        private static void NormaliseFinancialColumns(QueryXml queryXml)
        {
            // Columns without a measure inherit the first view measure; First throws if the view
            // has none.
            var measure = queryXml.View.Measures.First().Name;

            queryXml.View.FinancialStatement.Columns.ForEach(column => column.Measure ??= measure);
        }

        public static IList<string> GetDimensions(this QueryXml queryXml)
        {
            return queryXml.View.Levels.Select((QueryXml.Level l) => l.Name).Concat(new[] {queryXml.View.Dimension})
                .ToArray();
        }

        public static void PrependIfNotExistLevels(this QueryXml query, IEnumerable<string> requiredDimensions)
        {
            var originalDimension = GetDimensions(query);
            // Missing required dimensions go in front and the existing order is kept. For example,
            // levels [Division] with dimension Account and required [Entity, Account] give
            // [Entity, Division, Account].
            var prependDimension = requiredDimensions.Except(originalDimension).Concat(originalDimension).ToArray();
            var keyDimension = prependDimension.Last();

            // The key dimension is left out of the levels. Except also drops duplicate names.
            var newLevels = prependDimension.Except(new[] {keyDimension}).Select(d => new QueryXml.Level(d));

            query.View.Levels.Clear();
            query.View.Levels.AddRange(newLevels);
        }

        public static IEnumerable<string> GetPrependedLevels(this QueryXml originalQuery, QueryXml query)
        {
            // Returns the leading levels of the modified query up to the original first level.
            // When the original has no levels, FirstOrDefault gives null and every non-null level
            // name is taken.
            return query.View.Levels.Select(l => l.Name)
                .TakeWhile(n => n != originalQuery.View.Levels.FirstOrDefault()?.Name);
        }
    }
}
