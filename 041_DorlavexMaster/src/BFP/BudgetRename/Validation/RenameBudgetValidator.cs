/*
 * Validates a rename command with FluentValidation: BudgetID and DatabaseID get IsRequired rules,
 * and the new name goes through the shared budget-name rules. ValidateAndThrow gathers every
 * failure as messages and throws NotValidException when there is at least one.
 */
using FluentValidation;
using FluentValidation.Results;
using Dorlavex.Master.BFP.Models.Validators;
using Shared.Exceptions;
using Shared.Extensions.Validation;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetRename.Validation
{
    public class RenameBudgetValidator : AbstractValidator<RenameBudgetCommand>, IRenameBudgetValidator
    {
        public RenameBudgetValidator()
        {
            // Rules are registered once per instance, when it is constructed.
            AddRules();
        }

        public void ValidateAndThrow(RenameBudgetCommand renameBudgetCommand)
        {
            var messages = ValidateAndReturnMessages(renameBudgetCommand);

            if (messages.Any())
            {
                // The report is built with null for its first two arguments and carries only the
                // messages.
                throw new NotValidException(new Report(null, null, messages));
            }
        }

        private void AddRules()
        {
            this.RuleFor(budgetCommand => budgetCommand.BudgetID).IsRequired();
            SharedValidation.BudgetNameValidation(this.RuleFor(budgetCommand => budgetCommand.Name));
            this.RuleFor(budgetCommand => budgetCommand.DatabaseID).IsRequired();
        }

        private List<Message> ValidateAndReturnMessages(RenameBudgetCommand renameBudgetCommand)
        {
            return FluentValidationExtensions.ValidateAndReturnMessages(this, renameBudgetCommand);
        }

    }
}
