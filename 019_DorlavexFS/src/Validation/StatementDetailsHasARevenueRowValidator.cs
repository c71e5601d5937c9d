/*
 * Requires exactly one revenue row among a set of statement details. No revenue row and more than
 * one revenue row each add their own message, and exactly one adds nothing. The rows are stored in
 * a field that the two properties read, so the properties give answers only after
 * ValidateAndReturnMessages sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
#pragma warning disable CA1062 // Validate arguments of public methods
    public class StatementDetailsHasARevenueRowValidator : IUpdateOrReplaceModelCollectionValidator<StatementDetail>
    {
        private IEnumerable<StatementDetail> _statementDetailsToValidate;
        /// <summary>
        /// For example, three rows with two flagged IsRevenue give a count of 2, which produces
        /// MORE_THAN_ONE_REVENUE_ROW_SPECIFIED.
        /// </summary>
        private bool HasMoreThanOneRevenueRow => _statementDetailsToValidate.Count(d => d.IsRevenue) > 1;
        private bool HasZeroRevenueRows => !_statementDetailsToValidate.Any(d => d.IsRevenue);

        public List<Message> ValidateAndReturnMessages(IEnumerable<StatementDetail> models)
        {
            this._statementDetailsToValidate = models ?? throw new ArgumentNullException(nameof(models));
            var messages = new List<Message>();

            if (this.HasZeroRevenueRows)
            {
                messages.Add(new Message("REVENUE_ROW_NOT_SPECIFIED"));
            }

            if (this.HasMoreThanOneRevenueRow)
            {
                messages.Add(new Message("MORE_THAN_ONE_REVENUE_ROW_SPECIFIED"));
            }

            return messages;
        }
    }
#pragma warning restore CA1062 // Validate arguments of public methods
}
