/*
 * Exposes a query handler that takes a GetAllForSourceLogIDQuery and yields item log models.
 */
using System.Collections.Generic;
using Shared.CQS;

namespace Dorlavex.Master.Contexts
{
    public interface IItemLogContext
    {
        IQueryHandler<ItemLog.GetAllForSourceLogIDQuery, IEnumerable<Models.ItemLog>> GetAllForSourceLogID { get; }
    }
}
