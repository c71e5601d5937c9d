/*
 * Declares a paged read of one database's designer change logs, returned as a List.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    public interface IDesignerChangeLogsContext
    {
        List<DesignerChangeLog> GetAllChangeLogs( int databaseId, PageRequest pageRequest );
    }
}
