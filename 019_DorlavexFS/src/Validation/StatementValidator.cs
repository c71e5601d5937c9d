/*
 * Checks a statement's default flag, name and type, using the other statements from the base class
 * for the default and uniqueness checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;
using FluentValidation;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
	/// <summary>
	///Statement Validator
	/// </summary>
	internal class StatementValidator : SingularModelValidator<Models.Statement>
	{
		public StatementValidator(IEnumerable<Models.Statement> otherModels, IEnumerable<ISingularModelValidatorFactory<Models.Statement>> externalValidatorFactories = null) : base(otherModels, externalValidatorFactories)
		{
		}


		/// <summary>
		/// Rules for IsDefault
		/// </summary>
		private void RulesForIsDefault()
		{
			// Marking a statement as default fails only when another statement of the same type is
			// already default. A second default "Cash Flow" statement is rejected, while the first
			// one passes.
			RuleFor(statement => statement.IsDefault)
				.NotEqual(true)
				.Unless(statement => !OtherModels.Where(os => statement.Type == os.Type).Any(os => os.IsDefault))
				.WithMessage("ONLY_ONE_DEFAULT_STATEMENT_PER_STATEMENT_TYPE_CAN_EXIST_FOR_A_DATABASE");
		}

		/// <summary>
		/// Rules for name
		/// </summary>
		private void RulesForName()
		{
			// Deleted statements are ignored here, so a name may reuse that of a deleted
			// statement. Surrounding whitespace and case are ignored as well.
			RuleFor(statement => statement.Name)
				.IsRequired()
				.HasMaxLength(50)
				.Must(name => !OtherModels.Where(s => !s.IsDeleted).Select(s => s.Name?.Trim()).Contains(name?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("NOT_UNIQUE");
		}

		/// <summary>
		/// Rules for type
		/// </summary>
		private void RulesForType()
		{
			// The type must be one of the four listed strings.
			RuleFor(statement => statement.Type)
				.IsRequired()
				.HasMaxLength(32)
				.Must(type => type.EqualsOneOf("Balance Sheet", "Cash Flow", "Profit and Loss", "Trial Balance"))
				.WithMessage("STATEMENT_TYPE_MUST_BE_BALANCE_SHEET_CASH_FLOW_PROFIT_AND_LOSS_OR_TRIAL_BALANCE");
		}

		protected override void SetUpRules()
		{
			RulesForIsDefault();
			RulesForName();
			RulesForType();
		}
	}
}
