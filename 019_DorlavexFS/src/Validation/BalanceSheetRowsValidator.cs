/*
 * Checks a set of balance sheet rows and returns message keys: one if any row is revenue, and one
 * if any non-group row is named exactly Equity. Empty input yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Shared.Validation;
using Message = Shared.Validation.Message;

namespace Dorlavex.FS.Validation
{
    internal class BalanceSheetRowsValidator
    {
        public List<Message> ValidateAndReturnMessages(IEnumerable<StatementDetail> models)
        {
            var messages = new List<Message>();

            if (models.Any(d => d.IsRevenue))
            {
                messages.Add(new Message("UNEXPECTED_REVENUE_ROW"));
            }

            if (models.Any(d => d.Name == "Equity" && !d.IsGroup))
            {
                messages.Add(new Message("EQUITY_NAME_RESERVED"));
            }

            return messages;
        }
    }
}
