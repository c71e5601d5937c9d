/*
 * Declares error log reads: paged with optional search and username filters, by id, and the
 * distinct usernames present.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    public interface ILogErrorContext
    {
        PageResponse<LogError> GetAll( PageRequest pageRequest, string search = null, string username = null );
        LogError GetByID( int id);
        IEnumerable<string> UniqueUsernames();
    }
}
