using System.Collections.Generic;

namespace Dorlavex.FS.Validation
{
    /// <summary>
    /// Builds the validator that checks one model against the other models of its collection.
    /// </summary>
    public interface ISingularModelValidatorFactory<TModel>
        where TModel : class, IIdentifiableInValidationResult
    {
        SingularModelValidator<TModel> CreateValidator(
            IEnumerable<TModel> otherModels,
            IEnumerable<ISingularModelValidatorFactory<TModel>> externalValidatorFactories = null);
    }
}
