/*
 * Validates a RetainedEarningsMapping by requiring its AccountCode through the shared IsRequired
 * rule. The base class stores the other mappings passed to the constructor, but no rule here reads
 * them.
 */
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;
using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
    public class RetainedEarningsMappingValidator : SingularModelValidator<RetainedEarningsMapping>
    {
        public RetainedEarningsMappingValidator(IEnumerable<RetainedEarningsMapping> otherModels) : base(otherModels)
        {
        }

        protected override void SetUpRules()
        {
            RulesForDatabaseId();
        }

        private void RulesForDatabaseId()
        {
            RuleFor(exchangeRate => exchangeRate.AccountCode)
                .IsRequired();
        }
    }
}
