/*
 * Declares subscription log reads: a paged Search taking an optional column, search text and
 * username, a lookup by id, and distinct usernames.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a LogSubscription context
    /// </summary>
    public interface ILogSubscriptionContext
    {
        PageResponse<LogSubscription> Search( PageRequest pageRequest, string searchColumnn = null, string search = null, string username = null );
        LogSubscription GetByID( int id );
        IEnumerable<string> UniqueUsernames();
    }
}
