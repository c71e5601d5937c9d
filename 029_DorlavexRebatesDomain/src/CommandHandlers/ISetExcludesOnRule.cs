using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Replaces the exclusions of one rule.
    /// </summary>
    public interface ISetExcludesOnRule : IAsyncCommandHandler<SetRestrictionsOnRuleCommand>
    {
    }
}
