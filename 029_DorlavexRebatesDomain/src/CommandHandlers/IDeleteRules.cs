using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Deletes rules and their children, refusing rules with posted transactions.
    /// </summary>
    public interface IDeleteRules : IAsyncCommandHandler<DeleteRulesCommand, DeleteRulesResult>
    {
    }
}
