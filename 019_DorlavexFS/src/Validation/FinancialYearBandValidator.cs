/*
 * Validates a FinancialYearBand with one rule, that EndAt is required. It uses the parameterless
 * base constructor, so OtherModels stays null.
 */
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
    public class FinancialYearBandValidator : SingularModelValidator<FinancialYearBand>
    {
        protected override void SetUpRules()
        {
            RulesForEndAt();
        }

        private void RulesForEndAt()
        {
            RuleFor(fy => fy.EndAt)
                .IsRequired();
        }
    }
}
