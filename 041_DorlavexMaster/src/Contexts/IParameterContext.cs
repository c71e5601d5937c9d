/*
 * Exposes a command handler for parameter updates and a Create that takes a bypassSolutionLock
 * flag defaulting to false.
 */
using Dorlavex.Master.Models;
using Shared.CQS;
using Dorlavex.Master.Contexts.CustomActionsParameters;

namespace Dorlavex.Master.Contexts
{
    public interface IParameterContext
    {
        ICommandHandler<IParameterUpdateCommand> UpdateParameter { get; }

        void Create( Parameter model, bool bypassSolutionLock = false );
    }
}
