/*
 * Decides whether a statement may be deleted and adds a failure for each rule it breaks. The
 * statement must not be the default, must not be of type Trial Balance, and some other statement
 * must still be enabled. The factory builds the validator from the remaining statements and
 * ignores external validator factories.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
    internal class DeleteStatementValidator : SingularModelValidator<Statement>
    {
        public DeleteStatementValidator(IEnumerable<Statement> otherModels)
            : base(otherModels, null) { }

        protected override void SetUpRules()
        {
            RulesForIsDefault();
            RulesForType();
            RuleForOnlyEnabledStatement();
        }

        private void RuleForOnlyEnabledStatement()
        {
            RuleFor(statement => statement)
                .Custom((statement, context) =>
                {
                    // Only the other statements are checked, not the one being deleted. If there
                    // are none, or all of them are disabled, deleting would leave no enabled
                    // statement, so the failure is reported under IsEnabled.
                    if (!OtherModels.Any() || OtherModels.All(s => !s.IsEnabled))
                    {
                        var propertyName = nameof(statement.IsEnabled);

                        context.AddFailure(new FluentValidation.Results.ValidationFailure(propertyName, "LAST_ENABLED_STATEMENT_CANNOT_BE_DELETED"));
                    }
                });
        }

        private void RulesForIsDefault()
        {
            RuleFor(statement => statement.IsDefault).Equal(false).WithMessage("DEFAULT_STATEMENT_CANNOT_BE_DELETED");
        }

        private void RulesForType()
        {
            // The type test is an exact, case-sensitive match on Trial Balance.
            RuleFor(statement => statement.Type).Must(type => { return !type.Equals("Trial Balance"); }).WithMessage("CANNOT_DELETE_TRIAL_BALANCE_STATEMENT");
        }
    }

    class DeleteStatementValidatorFactory : SinglularModelValidatorFactory<Statement>
    {
        public override SingularModelValidator<Statement> CreateValidator(IEnumerable<Statement> otherModels, IEnumerable<ISingularModelValidatorFactory<Statement>> externalValidatorFactories = null)
        {
            return new DeleteStatementValidator(otherModels);
        }
    }
}
