/*
 * Reads or creates, resets and updates the EFDatabaseUsage statistics of a database ID, with
 * updates stamped by a supplied usage time.
 */
using Dorlavex.Master.Entities;
using System;

namespace Dorlavex.Master.Contexts.Database
{
    public interface IIntervalUsageStatistics
    {
        EFDatabaseUsage GetOrCreateDefault(int databaseID);

        void ResetUsageStatistics(int databaseID);

        void UpdateUsageStatistics(int databaseID, DateTimeOffset timeOfUsage);
    }
}
