/*
 * Resolves the statement, with its detail lines, that a finance query runs against. Trial balance
 * queries get a statement built in memory: a "Total" line first, then one line per retained
 * earnings account code in ascending order. Other queries load the database's statements and
 * choose one by explicit ID, by name, or as the default for the view mode's statement type. Its
 * details are then fetched and combined with it.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Models;
using Dorlavex.FS.StatementStructure;
using Dorlavex.Identity;
using Dorlavex.Query.Finance;
using Dorlavex.QueryModels;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Query.Finance.Utilities
{
    public static class StatementUtilities
    {
        /// <summary>
        /// This convenience overload unpacks the request's services, database ID and query XML for
        /// the main overload.
        /// </summary>
        public static StatementWithDetails GetStatement(IQueryRequest request)
        {
            return GetStatement(
                request.StatementsService,
                request.FinancialStatementService,
                DatabaseId.From(request.DatabaseID),
                request.InputQueryXml);
        }

        public static StatementWithDetails GetStatement(
            IStatementsService statementsService,
            IFinancialStatementService financialStatementService,
            DatabaseId databaseID,
            QueryXml queryXml)
        {
            // Trial Balance
            if (queryXml.IsTrialBalance())
            {
                var accountMapping = financialStatementService.RetainedEarningsMappingService.GetRetainedEarningsMapping(
                    databaseID.Value, null);
                var accountCodes = accountMapping.AccountCodes;
                var isSingleAccountCode = accountCodes.Count == 1;
                var details = new List<StatementDetail>
                {
                    // The total first
                    new StatementDetail()
                    {
                        // The total line seeds the list, so every later Identifier and Sequence is
                        // derived from it.
                        Identifier = "a",
                        Sequence = 1,
                        Name = Language.Total,
                        Type = "Balance"
                    }
                };

                // Aggregate mutates and returns the seed list; each code's line takes the next
                // identifier and the sequence after the previous last element. For example, two
                // codes give sequences 2 and 3, and no codes leave only the total.
                details = accountCodes
                    .OrderBy(c => c)
                    .Aggregate(details, (list, code) =>
                    {
                        var last = list.Last();
                        list.Add(new StatementDetail
                        {
                            Identifier = GetNextIdentifierForStatementDetail.IncrementCurrentHighestIndentifier(last.Identifier),
                            Sequence = last.Sequence + 1,
                            Name = RetainedEarningsUtilities.GetCurrentYearEarningsCode(code, isSingleAccountCode),
                            Type = "Balance"
                        });

                        return list;
                    });

                return new StatementWithDetails
                {
                    Name = "Trial Balance",
                    Type = "Trial Balance",
                    IsDefault = true,
                    Details = details
                };
            }

            // The results are materialised once so that the Single lookups below reuse the same
            // array.
            var statements = statementsService.GetStatementsByDatabaseID
                .Handle(new GetStatementsByDatabaseIDQuery { DatabaseID = databaseID.Value }).ToArray();
            var financialStatement = queryXml.View.FinancialStatement;

            var statementId = financialStatement.StatementID;

            // Statement ID will be zero if it's not specified AND if query type is FS

            if (statementId == 0)
            {
                if (!string.IsNullOrEmpty(financialStatement.StatementName))
                {
                    // Single throws InvalidOperationException unless exactly one statement has
                    // this name.
                    statementId = statements.Single(s => s.Name == financialStatement.StatementName).ID;
                }
                else
                {
                    var statementType = Dorlavex.Constants.FinancialStatements.GetStatementTypeFromFinanceMode(queryXml.View.Mode);
                    // Exactly one default statement of the mode's type must exist, or Single
                    // throws.
                    statementId = statements.Single(s => s.Type == statementType && s.IsDefault).ID;
                }
            }

            var statementDetails = statementsService.GetDetailsByStatementID.Handle(new GetDetailsByStatementIDQuery(statementId));

            // A nonzero ID supplied in the query must also match exactly one loaded statement, or
            // Single throws.
            return StatementWithDetails.FromStatement(statements.Single(s => s.ID == statementId), statementDetails);
        }
    }
}
