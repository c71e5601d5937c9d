/*
 * Builds the profit and loss part of a cash flow query. It also hosts AddAccountSelection, which
 * the other cash flow generators share to limit the Account dimension either by configured bank
 * account codes or by the IsCash property.
 */
using System.Linq;

using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class CashFlowQueryGenerator : FinanceQueryGeneratorBase
    {
        public CashFlowQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.ProfitAndLossStream;
        }

        protected override void Initialize(QueryXml inputQuery)
        {
            base.Initialize(inputQuery);
            AddAccountSelection(Context, OriginalQueryRequest, NewQuery, false);
        }

        protected override void AdjustColumns()
        {
            // Columns take their mapping's profit and loss stream, or Profit and Loss for actuals.
            // Dates are unchanged.
            var streams = BudgetMappings.ToDictionary(b => b.Name, b => b.ProfitAndLossStream);
            streams.Add("___ACTUALS___", "Profit and Loss");

            foreach (Column c in NewQuery.Columns)
            {
                streams.TryGetValue(c.BudgetMappingName, out string stream);
                var dataPoint = c.DataPointBase;
                dataPoint.Stream = new Stream(stream);
            }
        }

        /// <summary>
        /// Reads the bank account codes configured for the input query's statement, so the input
        /// query must have a FinancialStatement. Blank or whitespace codes fall back to the IsCash
        /// property selection.
        /// </summary>
        public static void AddAccountSelection(IQueryContext context, IQueryRequest request, QueryXml queryXml, bool isCash)
        {
            string bankAccountCodes = context.GetFinancialStatementsCashFlowBankAccounts(request.DatabaseID, request.InputQueryXml.View.FinancialStatement.StatementID);
            if (string.IsNullOrWhiteSpace(bankAccountCodes))
            {
                AddIsCashPropertySelection(queryXml, isCash);
            }
            else
            {
                AddAccountSelection(queryXml, bankAccountCodes, isCash);
            }
        }

        private static void AddIsCashPropertySelection(QueryXml queryXml, bool isCash)
        {
            // If an IsCash selection on Account already exists, it is kept and no second one is
            // added. Otherwise Search1 is True or False, from bool.ToString.
            if (queryXml.Selections.Any(s => s.Dimension == "Account" && s.Properties.Any(p => p.Name == "IsCash")))
            {
                return;
            }

            queryXml.Selections.Add(new Criteria
            {
                Type = CriteriaType.Property,
                Dimension = "Account",
                Properties = new[] { new Property { Name = "IsCash" } }.ToList(),
                Search1 = isCash.ToString(),
                SearchType = SearchType.StartsWith
            });
        }

        /// <summary>
        /// Adds a new Code selection on every call, with the whole codes string as the search
        /// value. Cash selections match with StartsWith and others with EndsWith.
        /// </summary>
        private static void AddAccountSelection(QueryXml queryXml, string bankAccountCodes, bool isCash)
        {
            queryXml.Selections.Add(new Criteria
            {
                Type = CriteriaType.Property,
                Dimension = "Account",
                Properties = new[] { new Property { Name = "Code", Code = true } }.ToList(),
                Search1 = bankAccountCodes,
                SearchType = isCash ? SearchType.StartsWith : SearchType.EndsWith
            });
        }
    }
}
