/*
 * Loads the databases that match a predicate and marks each one with whether any design version
 * exists for it.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabaseModelEnricher : IDatabaseModelEnricher
    {
        public DatabaseModelEnricher(IMasterEntities masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public IEnumerable<EFDatabase> FilteredEnrichedEfDatabases(System.Linq.Expressions.Expression<System.Func<EFDatabase, bool>> predicate)
        {
            var dbsQuery = MasterEntities.EFDatabases.Where(predicate);
            // IsDesigned is worked out inside the database query as "some version row has this
            // database's id". ToList ends that query, so SetIsDesigned then runs in memory.
            return dbsQuery
                .Select(d => new
                {
                    Database = d,
                    IsDesigned = MasterEntities.EFVersions.Any(v => v.DatabaseID == d.ID)
                })
                .ToList()
                .Select(r =>
                {
                    // The final Select is lazy: SetIsDesigned runs as the caller enumerates, and
                    // runs again on each re-enumeration.
                    var db = r.Database;
                    db.SetIsDesigned(r.IsDesigned);
                    return db;
                });
        }
    }
}
