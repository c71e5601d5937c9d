/*
 * Validates any IRetainedEarnings by requiring both its DatabaseId and its Mappings through the
 * shared IsRequired rule. The individual mappings are not checked here. The other models are only
 * stored by the base class.
 */
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;
using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
    public class RetainedEarningsValidator : SingularModelValidator<IRetainedEarnings>
    {
        public RetainedEarningsValidator(IEnumerable<IRetainedEarnings> otherModels) : base(otherModels)
        {
        }

        protected override void SetUpRules()
        {
            RulesForDatabaseId();
            RulesForMappings();
        }

        private void RulesForDatabaseId()
        {
            RuleFor(exchangeRate => exchangeRate.DatabaseId)
                .IsRequired();
        }
        private void RulesForMappings()
        {
            RuleFor(exchangeRate => exchangeRate.Mappings)
                .IsRequired();
        }
    }
}
