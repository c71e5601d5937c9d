/*
 * Validates the name of a statement being cloned. The name is required, at most 50 characters, and
 * must not equal any other statement's name once both are trimmed and case is ignored. The factory
 * builds the validator from the other statements and drops any external validator factories.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
    internal class CloneStatementValidator : SingularModelValidator<Statement>
    {
        public CloneStatementValidator(IEnumerable<Statement> otherModels)
            : base(otherModels, null) { }

        protected override void SetUpRules()
        {
            RulesForName();
        }

        private void RulesForName()
        {
            RuleFor(statement => statement.Name).IsRequired()
                .HasMaxLength(50)
                .Must(name => !OtherModels.Select(s => s.Name?.Trim()).Contains(name?.Trim(), System.StringComparison.InvariantCultureIgnoreCase)).WithMessage("NOT_UNIQUE");
        }
    }

    class CloneStatementValidatorFactory : SinglularModelValidatorFactory<Statement>
    {
        public override SingularModelValidator<Statement> CreateValidator(IEnumerable<Statement> otherModels, IEnumerable<ISingularModelValidatorFactory<Statement>> externalValidatorFactories = null)
        {
            // External validator factories are not forwarded, because the constructor passes null
            // to its base.
            return new CloneStatementValidator(otherModels);
        }
    }
}
