/*
 * FluentValidation rules for one budget dimension: its Name is required and at most 50 characters;
 * InboundBudgetValidator applies these rules to each dimension.
 */
using FluentValidation;
using Shared.Extensions.Validation;

namespace Dorlavex.Master.BFP.Models.Validators
{
    internal class BudgetDimensionValidator : AbstractValidator<BudgetDimension>
    {
        public BudgetDimensionValidator()
        {
            SetUpRules();
        }

        private void SetUpRules()
        {
            RuleFor(bd => bd.Name).IsRequired().HasMaxLength(50);
        }
    }
}
