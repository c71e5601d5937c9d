/*
 * Defines FluentValidation rules for a budget mapping, judged against the other mappings given at
 * construction. The name must be present, at most 50 characters and unique among the others. Both
 * stream fields must be present and at most 50 characters. Each statistical stream entry goes
 * through a nested validator with the same limits on its two fields. The factory builds the
 * validator from the sibling mappings and passes any external validator factories through to the
 * base.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
    public class BudgetMappingValidator : SingularModelValidator<BudgetMapping>
    {
        public BudgetMappingValidator(IEnumerable<BudgetMapping> otherModels, IEnumerable<ISingularModelValidatorFactory<BudgetMapping>> externalValidatorFactories = null) : base(otherModels, externalValidatorFactories) { }

        protected override void SetUpRules()
        {
            RulesForName();
            RulesForProfitAndLossStream();
            RulesForBalanceSheetStream();
            RulesForStatisticalStreams();
        }

        private void RulesForName()
        {
            // Uniqueness trims both names and compares them with InvariantCultureIgnoreCase, so "
            // Rent " clashes with "rent". OtherModels must not include the mapping being
            // validated, or it would match its own name.
            RuleFor(budgetMapping => budgetMapping.Name)
                .IsRequired()
                .HasMaxLength(50)
                .Must(name => !OtherModels.Select(bm => bm.Name?.Trim()).Contains(name?.Trim(), System.StringComparison.InvariantCultureIgnoreCase)).WithMessage("NOT_UNIQUE");
        }

        private void RulesForProfitAndLossStream()
        {
            RuleFor(budgetMapping => budgetMapping.ProfitAndLossStream)
                .IsRequired()
                .HasMaxLength(50);
        }

        private void RulesForBalanceSheetStream()
        {
            RuleFor(budgetMapping => budgetMapping.BalanceSheetStream)
                .IsRequired()
                .HasMaxLength(50);
        }

        private void RulesForStatisticalStreams()
        {
            // Each element of StatisticalStreams is checked by its own StatisticalStreamValidator
            // run.
            RuleForEach(budgetMapping => budgetMapping.StatisticalStreams)
                .SetValidator(new StatisticalStreamValidator());
        }
    }

    class StatisticalStreamValidator : AbstractValidator<BudgetMappingStatisticalStream>
    {
        internal StatisticalStreamValidator()
        {
            RuleFor(budget => budget.StatisticalStream)
                .IsRequired()
                .HasMaxLength(50);

            RuleFor(budget => budget.StatisticalVarianceStream)
                .IsRequired()
                .HasMaxLength(50);
        }
    }

    class BudgetMappingValidatorFactory : SinglularModelValidatorFactory<BudgetMapping>
    {
        public override SingularModelValidator<BudgetMapping> CreateValidator(IEnumerable<BudgetMapping> otherModels, IEnumerable<ISingularModelValidatorFactory<BudgetMapping>> externalValidatorFactories = null)
        {
            return new BudgetMappingValidator(otherModels, externalValidatorFactories);
        }
    }
}
