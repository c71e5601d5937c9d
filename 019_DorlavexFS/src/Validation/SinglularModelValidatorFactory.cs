/*
 * Base for factories that build a SingularModelValidator from the other models and optional
 * external validator factories. Subclasses implement only the enumerable overload, and the params
 * overload forwards to it.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
    public abstract class SinglularModelValidatorFactory<TModel> : ISingularModelValidatorFactory<TModel>
        where TModel : class, IIdentifiableInValidationResult
    {
        public abstract SingularModelValidator<TModel> CreateValidator(
            IEnumerable<TModel> otherModels,
            IEnumerable<ISingularModelValidatorFactory<TModel>> externalValidatorFactories = null);

        public SingularModelValidator<TModel> CreateValidator(
            IEnumerable<TModel> otherModels,
            params ISingularModelValidatorFactory<TModel>[] externalValidatorFactories)
        {
            // An omitted params list arrives as an empty array and becomes an empty list; only an
            // explicit null is forwarded as null.
            return CreateValidator(
                otherModels,
                externalValidatorFactories?.ToList());
        }
    }
}
