/*
 * Creates a StatementValidator over the given other statements and passes any external validator
 * factories through to it.
 */
using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
	internal class StatementValidatorFactory : SinglularModelValidatorFactory<Models.Statement>
	{
		public override SingularModelValidator<Models.Statement> CreateValidator(IEnumerable<Models.Statement> otherModels, IEnumerable<ISingularModelValidatorFactory<Models.Statement>> externalValidatorFactories = null)
		{
			return new StatementValidator(otherModels, externalValidatorFactories);
		}
	}
}
