/*
 * Collects validation steps in call order and gives a copy of them to a ValidationChain, which
 * runs them later. Each With call appends to this builder's own list and returns the same builder,
 * so chained calls add up, while StartNew gives a separate empty builder.
 */
using System.Collections.Generic;

namespace Shared.Validation
{
    public class ValidationChainBuilder : IValidationChainBuilder
    {
        private readonly List<ValidationChain.Step> steps = new List<ValidationChain.Step>();

        public IValidationChainBuilder StartNew()
        {
            return new ValidationChainBuilder();
        }

        public IValidationChainBuilder With(IValidation validation)
        {
            steps.Add(new ValidationChain.Step(validation.ValidateAndReturnMessages, false));
            return this;
        }

        public IValidationChainBuilder WithCritical(IValidation validation)
        {
            steps.Add(new ValidationChain.Step(validation.ValidateAndReturnMessages, true));
            return this;
        }

        public IValidationChainBuilder WithModelValidation<TModel>(TModel model)
        {
            // The model is captured here and only checked when the chain runs, so edits made to it
            // after Build are seen.
            steps.Add(new ValidationChain.Step(() => ValidationUtilities.GetValidationMessages(model), false));
            return this;
        }

        public IValidationChain Build()
        {
            // The copy keeps steps added after Build out of chains already built.
            return new ValidationChain(new List<ValidationChain.Step>(steps));
        }
    }
}
