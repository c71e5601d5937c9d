/*
 * Checks a statement layout's name and statement type, and judges name uniqueness against the
 * other layouts handed to the base class.
 */
using Dorlavex.FS.Validation;
using FluentValidation;
using Shared.Extensions;
using Shared.Extensions.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
	public class StatementLayoutValidator : SingularModelValidator<Models.StatementLayout>
	{
		public StatementLayoutValidator(IEnumerable<Models.StatementLayout> otherModels, IEnumerable<ISingularModelValidatorFactory<Models.StatementLayout>> externalValidatorFactories = null) : base(otherModels, externalValidatorFactories)
		{
		}

		protected override void SetUpRules()
		{
			RulesForName();
			RulesForStatementType();
		}

		private void RulesForName()
		{
			// Both sides are trimmed and compared ignoring case, so "Main " clashes with an
			// existing "main".
			RuleFor(statementLayout => statementLayout.Name)
				.IsRequired()
				.HasMaxLength(50)
				.Must(name => !OtherModels.Select(layout => layout.Name?.Trim()).Contains(name?.Trim(), StringComparison.InvariantCultureIgnoreCase))
				.WithMessage("NOT_UNIQUE");
		}

		private void RulesForStatementType()
		{
			// Statement type is optional, and only its length is limited.
			RuleFor(statementLayout => statementLayout.StatementType).HasMaxLength(50);
		}
	}
}
