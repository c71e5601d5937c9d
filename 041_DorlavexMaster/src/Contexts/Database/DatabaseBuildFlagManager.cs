/*
 * Keeps the TriggerBuildFlags bitmask stored on each EFDatabase up to date, by setting, clearing
 * or removing flags and persisting each change through SaveChanges on the shared entity context.
 * The single-database methods find the row by id, change the integer with a bitwise operator, then
 * save. The multi-database methods change every row first and save once at the end. When a custom
 * period type changes, a query handler run over the database set supplies the ids of the databases
 * that use it, and each of those gets the CustomPeriodModified flag.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Handlers.ShouldBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabaseBuildFlagManager : IDatabaseBuildFlagManager
    {
        public DatabaseBuildFlagManager(IMasterEntities masterEntities, IFeatureFlagRepository featureFlagRepository)
        {
            MasterEntities = masterEntities;
            FeatureFlagRepository = featureFlagRepository;
        }

        private IMasterEntities MasterEntities { get; }

        private IFeatureFlagRepository FeatureFlagRepository { get; }

        /// <summary>
        /// SetBuildTriggerForMultipleDatabases already saves when it finds ids, so the extra save
        /// here also runs when no database uses the period type.
        /// </summary>
        public void SetBuildTriggersAfterCustomPeriodTypeUpdate(int customPeriodTypeID)
        {
            var idsOfDatabasesThatUseCustomPeriodType = GetIDsOfDatabasesThatUseCustomPeriodType(customPeriodTypeID);
            SetBuildTriggerForMultipleDatabases(idsOfDatabasesThatUseCustomPeriodType,
                TriggerBuildFlagsEnum.CustomPeriodModified);
            MasterEntities.SaveChanges();
        }

        public void ClearBuildTriggerFlags(int databaseID)
        {
            var database = MasterEntities.EFDatabases.Find(databaseID);
            // Assigning zero drops every flag in one step, unlike UnsetBuildTrigger, which removes
            // a single bit.
            database.TriggerBuildFlags = 0;
            MasterEntities.SaveChanges();
        }

        public void UnsetBuildTrigger(int databaseID, TriggerBuildFlagsEnum flag)
        {
            var database = MasterEntities.EFDatabases.Find(databaseID);
            // Only the given bit is cleared. For example, flags 0b0110 with flag 0b0010 become
            // 0b0100, and every other bit stays as it was.
            database.TriggerBuildFlags &= ~(int)flag;
            MasterEntities.SaveChanges();
        }

        public void SetBuildTriggerFlag(int databaseID, TriggerBuildFlagsEnum flag)
        {
            var database = MasterEntities.EFDatabases.Find(databaseID);
            // OR adds the bit, so setting a flag that is already present leaves the value
            // unchanged.
            database.TriggerBuildFlags |= (int)flag;
            MasterEntities.SaveChanges();
        }

        public void SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum flag)
        {
            // Every database row is updated in memory, and one SaveChanges afterwards persists the
            // whole batch.
            foreach (var database in MasterEntities.EFDatabases)
            {
                database.TriggerBuildFlags |= (int)flag;
            }

            MasterEntities.SaveChanges();
        }

        public void SetBuildTriggerForMultipleDatabases(IEnumerable<int> databaseIDs, TriggerBuildFlagsEnum flag)
        {
            // An empty id sequence returns at once, without a lookup or a save.
            if (!databaseIDs.Any())
            {
                return;
            }

            foreach (var databaseID in databaseIDs)
            {
                var database = MasterEntities.EFDatabases.Find(databaseID);
                // The changes build up in the context and are written by the single save after the
                // loop.
                database.TriggerBuildFlags |= (int)flag;
            }

            MasterEntities.SaveChanges();
        }

        private IEnumerable<int> GetIDsOfDatabasesThatUseCustomPeriodType(int customPeriodTypeID)
        {
            var query = new GetIdsThatUseCustomPeriodTypeQuery()
            {
                CustomPeriodTypeID = customPeriodTypeID,
            };

            return new GetIdsThatUseCustomPeriodTypeQueryHandler(MasterEntities.EFDatabases).Handle(query);
        }
    }
}
