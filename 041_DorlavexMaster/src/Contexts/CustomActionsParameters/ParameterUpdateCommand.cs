/*
 * Carries the inbound parameter model and the lock-bypass flag to the update handler; each
 * subclass decides through ShouldSkipUpdatingValue whether the stored value survives the update.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.CustomActionsParameters
{
    public abstract class ParameterUpdateCommand : IParameterUpdateCommand
    {
        public abstract bool ShouldSkipUpdatingValue { get; }

        protected ParameterUpdateCommand(Parameter model, bool bypassSolutionLock)
        {
            InboundModel = model;
            BypassSolutionLock = bypassSolutionLock;
        }

        public Parameter InboundModel { get; }
        public bool BypassSolutionLock { get; }
    }
}
