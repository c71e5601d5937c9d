/*
 * Sets and clears TriggerBuildFlagsEnum build-trigger flags at several scopes: one flag on one
 * database, a list of databases or every database. It can also clear a database's flags without
 * naming one, or set triggers from a custom period type ID.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Database
{
    public interface IDatabaseBuildFlagManager {
        void SetBuildTriggersAfterCustomPeriodTypeUpdate(int customPeriodTypeID);
        void ClearBuildTriggerFlags(int databaseID);
        void UnsetBuildTrigger(int databaseID, TriggerBuildFlagsEnum flag);
        void SetBuildTriggerFlag(int databaseID, TriggerBuildFlagsEnum flag);
        void SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum flag);
        void SetBuildTriggerForMultipleDatabases(IEnumerable<int> databaseIDs, TriggerBuildFlagsEnum flag);
    }
}
