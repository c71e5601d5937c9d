/*
 * Keeps one usage row per database in EFDatabaseUsages, holding a total QueryCount and 24 hourly
 * counters keyed by UTC hour. Every method goes through GetOrCreateDefault, which either finds the
 * row or adds a new one to the context. Nothing here calls SaveChanges, so the caller must save
 * the changes. ResetUsageStatistics pairs the tracked row, through CopyProperties, with a fresh
 * EFDatabaseUsage that carries only DatabaseID and Database. UpdateUsageStatistics adds one to
 * QueryCount and one to the counter for the hour of use.
 */
using System;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Database
{
    public class IntervalUsageStatistics : IIntervalUsageStatistics
    {
        public IntervalUsageStatistics(IMasterEntities masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public EFDatabaseUsage GetOrCreateDefault(int databaseID)
        {
            // SingleOrDefault throws if more than one usage row exists for the database.
            var existingUsage = MasterEntities.EFDatabaseUsages.SingleOrDefault(u => u.DatabaseID == databaseID);
            if (existingUsage == null)
            {
                existingUsage = new EFDatabaseUsage { DatabaseID = databaseID };
                // The new row is only added to the context here, not saved.
                MasterEntities.EFDatabaseUsages.Add(existingUsage);
            }

            return existingUsage;
        }

        public void ResetUsageStatistics(int databaseID)
        {
            var usage = GetOrCreateDefault(databaseID);

            // Apart from the two assigned properties, the fresh object holds default values, such
            // as zero counters.
            var newUsage = new EFDatabaseUsage();
            newUsage.DatabaseID = databaseID;
            newUsage.Database = usage.Database; // means we don't have to do the heavy lifting of CopyProperties

            usage.CopyProperties(newUsage);
        }

        public void UpdateUsageStatistics(int databaseID, DateTimeOffset timeOfUsage)
        {
            var usage = GetOrCreateDefault(databaseID);

            // Every call adds to the total, whatever the hour.
            usage.QueryCount += 1;

            // The hour is taken after conversion to UTC and is always 0 to 23, so exactly one case
            // matches. For example, 10:30 at +02:00 becomes 08:30 UTC and increments Hour8.
            switch (timeOfUsage.ToUniversalTime().Hour)
            {
                case 0:
                    usage.Hour0 += 1;
                    break;
                case 1:
                    usage.Hour1 += 1;
                    break;
                case 2:
                    usage.Hour2 += 1;
                    break;
                case 3:
                    usage.Hour3 += 1;
                    break;
                case 4:
                    usage.Hour4 += 1;
                    break;
                case 5:
                    usage.Hour5 += 1;
                    break;
                case 6:
                    usage.Hour6 += 1;
                    break;
                case 7:
                    usage.Hour7 += 1;
                    break;
                case 8:
                    usage.Hour8 += 1;
                    break;
                case 9:
                    usage.Hour9 += 1;
                    break;
                case 10:
                    usage.Hour10 += 1;
                    break;
                case 11:
                    usage.Hour11 += 1;
                    break;
                case 12:
                    usage.Hour12 += 1;
                    break;
                case 13:
                    usage.Hour13 += 1;
                    break;
                case 14:
                    usage.Hour14 += 1;
                    break;
                case 15:
                    usage.Hour15 += 1;
                    break;
                case 16:
                    usage.Hour16 += 1;
                    break;
                case 17:
                    usage.Hour17 += 1;
                    break;
                case 18:
                    usage.Hour18 += 1;
                    break;
                case 19:
                    usage.Hour19 += 1;
                    break;
                case 20:
                    usage.Hour20 += 1;
                    break;
                case 21:
                    usage.Hour21 += 1;
                    break;
                case 22:
                    usage.Hour22 += 1;
                    break;
                case 23:
                    usage.Hour23 += 1;
                    break;
            }
        }
    }
}
