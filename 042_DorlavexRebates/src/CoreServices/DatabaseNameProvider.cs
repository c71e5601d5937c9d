/*
 * Resolves a database ID to its name through the master EFDatabases set; an unknown ID yields null
 * instead of throwing.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Rebates.CoreServices
{
    internal class DatabaseNameProvider : IDatabaseNameProvider
    {
        public DatabaseNameProvider(IMasterEntities masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public string GetName(int databaseID)
        {
            return MasterEntities.EFDatabases.Find(databaseID)?.Name;
        }
    }
}
