/*
 * Read-only view of a parameter update: the inbound Parameter plus two boolean switches.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.CustomActionsParameters {
    public interface IParameterUpdateCommand {
        Parameter InboundModel { get; }
        bool BypassSolutionLock { get; }
        bool ShouldSkipUpdatingValue { get; }
    }
}
