using Dorlavex.FS.Validation;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// Handles a command that brings the stored collection of models in line with the command's models.
    /// </summary>
    public interface IUpdateOrReplaceModelCollectionHandler<TCommand, TModel> : ICommandHandler<TCommand>
        where TCommand : IUpdateOrReplaceModelCollectionCommand<TModel>
        where TModel : class, IIdentifiableInValidationResult
    {
    }
}
