/*
 * Base for validators that check one model against its siblings. Subclasses declare
 * FluentValidation rules in SetUpRules. ValidateAndReturnMessages runs those rules, then appends
 * messages from a validator built by each external factory. Both constructors call SetUpRules
 * before any derived constructor body runs.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using Shared.Extensions.Validation;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
    public abstract class SingularModelValidator<TModel> : AbstractValidator<TModel>
        where TModel : class, IIdentifiableInValidationResult
    {
        protected IEnumerable<ISingularModelValidatorFactory<TModel>> ExternalValidatorFactories { get; }

        protected IEnumerable<TModel> OtherModels { get; }

        /// <summary>
        /// Leaves OtherModels and ExternalValidatorFactories null, so rules in subclasses that use
        /// this constructor must not read OtherModels.
        /// </summary>
        internal SingularModelValidator()
        {
            SetUpRules();
        }

        protected SingularModelValidator(
            IEnumerable<TModel> otherModels,
            IEnumerable<ISingularModelValidatorFactory<TModel>> externalValidatorFactories = null)
        {
            this.OtherModels = otherModels ?? throw new ArgumentNullException(nameof(otherModels));
            this.ExternalValidatorFactories = externalValidatorFactories;

            SetUpRules();
        }

        protected abstract void SetUpRules();

        public virtual List<Message> ValidateAndReturnMessages(TModel model)
        {
            var validationMessages = FluentValidationExtensions.ValidateAndReturnMessages(this, model);

            if (this.ExternalValidatorFactories != null)
            {
                foreach (var validator in this.ExternalValidatorFactories)
                {
                    // A new external validator is built on every call, with the same OtherModels
                    // and null passed for external factories. Its messages follow this validator's
                    // own messages, in factory order.
                    var externalValidator = validator.CreateValidator(this.OtherModels, null);

                    validationMessages.AddRange(externalValidator.ValidateAndReturnMessages(model));
                }
            }

            return validationMessages;
        }
    }
}
