/*
 * Creates StatementDetailValidator instances over a given set of other details.
 */
using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
	internal class StatementDetailValidatorFactory : SinglularModelValidatorFactory<Models.StatementDetail>
	{
		/// <summary>
		/// The factory holds one ExpressionValidator, which every validator it creates shares.
		/// </summary>
		private ExpressionValidator ExpressionValidator { get; } = new ExpressionValidator();

		public override SingularModelValidator<Models.StatementDetail> CreateValidator(IEnumerable<Models.StatementDetail> otherModels, IEnumerable<ISingularModelValidatorFactory<Models.StatementDetail>> externalValidatorFactories = null)
		{
			return new StatementDetailValidator(otherModels, ExpressionValidator);
		}
	}
}
