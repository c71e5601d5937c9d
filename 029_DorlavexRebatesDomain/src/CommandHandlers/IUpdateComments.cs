using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Changes the text of existing comments.
    /// </summary>
    public interface IUpdateComments : IAsyncCommandHandler<UpdateCommentsCommand, UpdateCommentsResult>
    {
    }
}
