/*
 * Declares sync log storage over the shared entity-type context: creation, paged reads with
 * optional search, username and source name filters, lookup by id, distinct usernames, and sync
 * source names in sorted order.
 */
using System.Collections.Generic;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Entities;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface to retrieve sync logs
    /// </summary>
    public interface ILogSyncContext : IEntityTypeContext<LogSync, EFLogSync>
    {
        void Create( LogSync model );
        PageResponse<LogSync> GetAll( PageRequest pageRequest, string search = null, string username = null, string sourceName = null );
        LogSync GetByID( int id );
        IEnumerable<string> UniqueUsernames();
        IEnumerable<string> SortedUniqueSyncSourceNames();
    }
}
