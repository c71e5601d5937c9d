namespace Shared.Validation
{
    /// <summary>
    /// Collects validations in order and builds them into an <see cref="IValidationChain"/>.
    /// </summary>
    public interface IValidationChainBuilder
    {
        /// <summary>
        /// An empty builder, so one injected builder can start any number of chains.
        /// </summary>
        IValidationChainBuilder StartNew();

        IValidationChainBuilder With(IValidation validation);

        /// <summary>
        /// A validation whose failure stops the chain: later validations do not run.
        /// </summary>
        IValidationChainBuilder WithCritical(IValidation validation);

        /// <summary>
        /// Validates the model's data annotations.
        /// </summary>
        IValidationChainBuilder WithModelValidation<TModel>(TModel model);

        IValidationChain Build();
    }
}
