/*
 * Rejects statement rows that use the DaysInPeriod function when the parent statement is a balance
 * sheet. ValidateAndReturnMessages loads the statement through the injected query handler. It then
 * passes the statement, the rows and a message list to ValidateDaysInPeriod, which adds one
 * message per offending calculation row. An empty collection returns no messages and runs no
 * query.
 */
namespace Dorlavex.FS.Validation
{
    using Dorlavex.FS.Handlers.GetStatementByID;
    using Dorlavex.FS.Models;
    using Shared.CQS;
    using Shared.Validation;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class KeywordsInExpressionForStatementTypeValidator : IUpdateOrReplaceModelCollectionValidator<StatementDetail>
    {
        public KeywordsInExpressionForStatementTypeValidator(
            IQueryHandler<GetStatementByIDQuery, Statement> getStatementByIDHandler)
        {
            this.GetStatementByIDHandler =
                getStatementByIDHandler ?? throw new ArgumentNullException(nameof(getStatementByIDHandler));
        }

        private IQueryHandler<GetStatementByIDQuery, Statement> GetStatementByIDHandler { get; }

        public List<Message> ValidateAndReturnMessages(IEnumerable<StatementDetail> models)
        {
            var messages = new List<Message>();

            if (models.Any())
            {
                // Only the first row's StatementID is used, so every row in the collection is
                // treated as belonging to that one statement.
                var statement = this.GetStatementByIDHandler.Handle(new GetStatementByIDQuery(models.First().StatementID));

                ValidateDaysInPeriod(statement, models, messages);
            }

            return messages;
        }

        internal static void ValidateDaysInPeriod(Statement statement, IEnumerable<StatementDetail> models, List<Message> results)
        {
            // If the statement is a balance sheet, cannot use the DAYSINPERIOD function.
            if (statement.Type == "Balance Sheet")
            {
                // Rows of any other type are skipped, even if their expression mentions the
                // function.
                var calculationRows = models.Where(m => m.Type == "Calculation");

                foreach (var row in calculationRows)
                {
                    // FluentValidation error messages can be translated to deal with parameters, but we are not using FluentValidation here
                    // Source: https://docs.fluentvalidation.net/en/latest/localization.html
                    // Source: https://github.com/FluentValidation/FluentValidation/blob/dd14c0c8240027cb1c3d68b88e0aff2504f9245d/src/FluentValidation.Resources/Languages/LanguageStrings.cs#L98
                    // So the row name is included in the error message
                    if (row.Expression.Contains("DaysInPeriod"))
                    {
                        // The Contains check above is an ordinal, case-sensitive match, so only
                        // the exact spelling DaysInPeriod triggers it. A row with Identifier gross
                        // yields DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET:[gross].
                        var identifierMessage = $"DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET:{"[" + row.Identifier + "]"}";
                        results.Add(new Message(identifierMessage));
                    }
                }
            }
        }
    }
}
