/*
 * Creates a StatementLayoutValidator for the given other layouts and passes any external validator
 * factories through to it.
 */
using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
	internal class StatementLayoutValidatorFactory : SinglularModelValidatorFactory<Models.StatementLayout>
	{
		public override SingularModelValidator<Models.StatementLayout> CreateValidator(IEnumerable<Models.StatementLayout> otherModels, IEnumerable<ISingularModelValidatorFactory<Models.StatementLayout>> externalValidatorFactories = null)
		{
			return new StatementLayoutValidator(otherModels, externalValidatorFactories);
		}
	}
}
