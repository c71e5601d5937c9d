/*
 * Checks an incoming Budget with FluentValidation rules that are registered once in the
 * constructor. The rules cover the name, the database ID, the dimension and measure lists and
 * their names, the period type and the custom period name. They also reject any name shared by a
 * dimension and a measure. ValidateAndThrow collects the returned messages and throws
 * NotValidException when there is at least one.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Shared.Exceptions;
using Shared.Extensions.Validation;
using Shared.Validation;

namespace Dorlavex.Master.BFP.Models.Validators
{
    public class InboundBudgetValidator : AbstractValidator<Budget>, IInboundBudgetValidator
    {
        #region Constructor(s)
        public InboundBudgetValidator()
        {
            AddRules();
        }
        #endregion

        #region Public method(s)
        public void ValidateAndThrow(Budget model)
        {
            var messages = ValidateAndReturnMessages(model);
            // The thrown report carries every returned message, not only the first.
            if(messages.Any())
                throw new NotValidException(new Report(null, null, messages));
        }
        #endregion

        #region Private method(s)
        private void AddRules()
        {
            RuleFor(budget => budget.Name).BudgetNameValidation();
            RuleFor(budget => budget.DatabaseID).IsRequired();
            RulesForDimensions();
            RulesForMeasures();

            RuleFor(budget => budget.PeriodType).NotEmpty().WithMessage("PERIOD_TYPE_IS_NOT_PROVIDED_OR_IS_INVALID");

            When(
                budget => budget.PeriodType != BudgetPeriodType.Custom,
                () =>
                    RuleFor(budget => budget.CustomPeriodTypeName).Null()
                        .WithMessage("CUSTOM_PERIOD_TYPE_NAME_CANNOT_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_NOT_CUSTOM")
            ).Otherwise(
                () => RuleFor(budget => budget.CustomPeriodTypeName).IsRequired()
                    .WithMessage("CUSTOM_PERIOD_TYPE_NAME_MUST_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_CUSTOM")
            );

            // Null dimension or measure lists skip this rule, leaving the required rules to report
            // them, and null entries are ignored. E.g. dimensions Region and Product with measures
            // Region and Amount intersect on Region, giving a count of 1, so the rule fails.
            RuleFor(budget => budget).Must(budget => budget.Dimensions == null || budget.Measures == null || budget.Dimensions
                .Where(d => d != null)
                .Select(d => d.Name).Intersect(budget.Measures
                    .Where(m => m != null)
                    .Select(m => m.Name)).Count() == 0)
                .WithMessage("DIMENSIONS_AND_MEASURES_SHARING_THE_SAME_NAME_IS_CURRENTLY_NOT_SUPPORTED");
        }

        private void RulesForDimensions()
        {
            RuleFor(budget => budget.Dimensions).IsRequired();
            RuleForEach(budget => budget.Dimensions).IsRequired();
            RuleForEach(budget => budget.Dimensions).SetValidator(new BudgetDimensionValidator());
            // Compares the count of distinct names with the count of non-null entries: Region,
            // Region, Product gives 2 against 3 and fails. Distinct treats null names as one
            // value, so two unnamed dimensions also fail here.
            RuleFor(budget => budget).Must(budget =>
                budget.Dimensions == null || budget.Dimensions
                    .Where(d => d != null)
                    .Select(d => d.Name).Distinct().Count() == budget.Dimensions.Where(d => d != null).Count())
                .WithMessage("DIMENSION_NAMES_MUST_BE_UNIQUE");
        }

        private void RulesForMeasures()
        {
            RuleFor(budget => budget.Measures).IsRequired();
            RuleForEach(budget => budget.Measures).IsRequired();
            RuleForEach(budget => budget.Measures).SetValidator(new BudgetMeasureValidator());
            // Uses the same distinct-count comparison as for dimensions, applied to measure names.
            RuleFor(budget => budget).Must(budget =>
                budget.Measures == null || budget.Measures
                    .Where(m => m != null)
                    .Select(m => m.Name).Distinct().Count() == budget.Measures.Where(m => m != null).Count())
                .WithMessage("MEASURE_NAMES_MUST_BE_UNIQUE");
        }

        private List<Message> ValidateAndReturnMessages(Budget model)
        {
            // The cast binds the call to the ValidateAndReturnMessages available on
            // IValidator<Budget> rather than to this private method of the same name, which would
            // otherwise call itself.
            return ((IValidator<Budget>)this).ValidateAndReturnMessages(model);
        }
        #endregion
    }
}
