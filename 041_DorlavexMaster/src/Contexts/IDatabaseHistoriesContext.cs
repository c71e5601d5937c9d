/*
 * Declares one read listing history entries for a given database id.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IDatabaseHistoriesContext
    {
        IEnumerable<DatabaseHistory> GetAllForDatabase(int databaseID);
    }
}
