using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Replaces the groups of one rule.
    /// </summary>
    public interface ISetGroupsOnRule : IAsyncCommandHandler<SetGroupsOnRuleCommand>
    {
    }
}
