/*
 * FluentValidation rules for one budget measure: its Name is required and at most 50 characters;
 * InboundBudgetValidator applies these rules to each measure.
 */
using FluentValidation;
using Shared.Extensions.Validation;

namespace Dorlavex.Master.BFP.Models.Validators
{
    internal class BudgetMeasureValidator : AbstractValidator<BudgetMeasure>
    {
        public BudgetMeasureValidator()
        {
            SetUpRules();
        }

        private void SetUpRules()
        {
            RuleFor(bm => bm.Name).IsRequired().HasMaxLength(50);
        }
    }
}
