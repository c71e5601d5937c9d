using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Clears the unposted calculation results of rules.
    /// </summary>
    public interface IDeleteUnpostedTransactions : IAsyncCommandHandler<DeletedUnpostedTransactionsCommand, DeleteUnpostedTransactionsResult>
    {
    }
}
