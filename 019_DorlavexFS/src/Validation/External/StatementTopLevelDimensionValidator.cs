/*
 * Validates a statement's top-level dimension against database dimension names, the account's
 * child dimensions and the other statements passed to the base class. Every statement needs a
 * value of at most 50 characters, but the further checks run only for a new statement, and which
 * set of checks runs depends on UsesExistingTLD. All name comparisons trim whitespace and pass
 * InvariantCultureIgnoreCase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;
using FluentValidation;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation.External
{
	public class StatementTopLevelDimensionValidator : SingularModelValidator<Models.Statement>
	{
		public StatementTopLevelDimensionValidator(IEnumerable<Models.Statement> otherStatements, IEnumerable<string> allDatabaseDimensionNames, IEnumerable<string> childDimensionNamesOfAccount) : base(otherStatements)
		{
			// Null lists throw here. The two lines after this replace the stored values with
			// trimmed projections, which LINQ re-evaluates on every enumeration.
			AllDatabaseDimensionNames = allDatabaseDimensionNames ?? throw new ArgumentNullException(nameof(allDatabaseDimensionNames));
			ChildDimensionNamesOfAccount = childDimensionNamesOfAccount ?? throw new ArgumentNullException(nameof(childDimensionNamesOfAccount));
			AllDatabaseDimensionNames = allDatabaseDimensionNames.Select(d => d.Trim());
			ChildDimensionNamesOfAccount = childDimensionNamesOfAccount.Select(d => d.Trim());
		}

		private IEnumerable<string> AllDatabaseDimensionNames { get; }

		private IEnumerable<string> ChildDimensionNamesOfAccount { get; }

		private IEnumerable<Models.Statement> OtherStatementsWithUsesExistingTLDFalse => OtherModels.Where(statement => !statement.UsesExistingTLD);

		protected override void SetUpRules()
		{
			RulesForTopLevelDimension();
		}

		private IEnumerable<string> GetTopLevelDimensionNames(IEnumerable<Models.Statement> statements)
		{
			return statements.Select(statement => statement.TopLevelDimension?.Trim());
		}

		private bool IsCreatingNewStatement(Models.Statement statement)
		{
			// An ID of zero is what marks a statement as not yet saved.
			return statement.ID == 0;
		}

		private void RulesForTopLevelDimension()
		{
			RuleFor(statement => statement.TopLevelDimension).IsRequired().HasMaxLength(50);

			When(IsCreatingNewStatement, () =>
				{
					// When a statement reuses a dimension, " Region " trims to "Region". That name
					// must be a database dimension and a child of account, and it must not be the
					// top-level dimension of another statement that does not reuse one.
					When(statement => statement.UsesExistingTLD, () =>
					{
						RuleFor(statement => statement.TopLevelDimension)
							.Must(topLevelDimension => AllDatabaseDimensionNames.Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("TOP_LEVEL_DIMENSION_DOES_NOT_EXIST")
							.Must(topLevelDimension => ChildDimensionNamesOfAccount.Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("TOP_LEVEL_DIMENSION_IS_NOT_A_CHILD_DIMENSION_OF_ACCOUNT")
							.Must(topLevelDimension => !GetTopLevelDimensionNames(OtherStatementsWithUsesExistingTLDFalse).Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("TOP_LEVEL_DIMENSION_MUST_ALREADY_EXIST_IN_THE_DESIGN");
					})
						.Otherwise(() =>
						{
							// A new dimension must match no other statement's top-level dimension.
							// Names that belong to deleted statements are removed from the
							// database-name check, so such a name is not also rejected by the last
							// rule.
							RuleFor(statement => statement.TopLevelDimension)
								.Must(topLevelDimension => !GetTopLevelDimensionNames(OtherModels).Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("NOT_UNIQUE")
								.Must(topLevelDimension => !GetTopLevelDimensionNames(OtherModels.Where(s => s.IsDeleted)).Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_RECENTLY_DELETED_STATEMENT_TLD")
								.Must(topLevelDimension => !AllDatabaseDimensionNames.Where(dimension => !GetTopLevelDimensionNames(OtherModels.Where(s => s.IsDeleted)).Contains(dimension?.Trim())).Contains(topLevelDimension?.Trim(), StringComparison.InvariantCultureIgnoreCase)).WithMessage("STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_ANY_EXISTING_DATABASE_DIMENSION_NAME");
						});


				});
		}
	}
}
