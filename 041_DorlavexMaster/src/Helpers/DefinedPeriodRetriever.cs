/*
 * Resolves the defined period that a query, or a single query column, should use for a database.
 * Retrieve checks the query view in a fixed order: the default-period flag, a stored period ID, a
 * period name, and then base and variance settings from which an unsaved "Custom" period is built.
 * If a lookup by ID or by name finds nothing, it falls back to FetchDefaultPeriod, which reads the
 * current user's row for that database. RetrieveForColumn follows the same ID-then-name order on
 * the column's data point and otherwise builds a "Custom" period from its start and end moments,
 * without the default-period fallback.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions;
using Dorlavex.Query;
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Database.Metadata;
using Shared.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Helpers
{
    public class DefinedPeriodRetriever : IDefinedPeriodRetriever
    {
        public DefinedPeriodRetriever(DbSet<EFUserDatabase> userDatabases, DbSet<Entities.DefinedPeriod> definedPeriods, IIdentifiable currentUser, DatabaseMetadata databaseMetadata, IDefinedPeriodContext definedPeriodContext)
        {
            DatabaseMetadata = databaseMetadata;
            CurrentUser = currentUser;
            UserDatabases = userDatabases;
            DefinedPeriods = definedPeriods;
            DefinedPeriodContext = definedPeriodContext;
        }

        private IIdentifiable CurrentUser { get; }

        private DatabaseMetadata DatabaseMetadata { get; }

        private DbSet<Entities.DefinedPeriod> DefinedPeriods { get; }

        private IDefinedPeriodContext DefinedPeriodContext { get; }

        private DbSet<EFUserDatabase> UserDatabases { get; }

        /// <summary>
        /// The order of the checks matters: UseDefaultPeriod wins even when an ID or name is also
        /// set, and a non-zero ID wins over a name.
        /// </summary>
        public IDefinedPeriod Retrieve(QueryXml query, int databaseID)
        {
            // first check if the default period should be used for this database load
            if (query.View.UseDefaultPeriod)
            {
                return FetchDefaultPeriod(databaseID);
            }

            // If the defined period ID is set then retrieve the period by its ID
            if (query.View.DefinedPeriodID != default)
            {
                // A stored ID that no longer resolves does not fail the query; it drops to the
                // user's default period, which may itself be null.
                var definedPeriod = DefinedPeriodContext.GetByID(query.View.DefinedPeriodID);
                if (definedPeriod == null)
                {
                    return FetchDefaultPeriod(databaseID);
                }
                return definedPeriod;
            }

            // If the defined period ID is not set then pull back period by their name
            if (!string.IsNullOrEmpty(query.View.DefinedPeriod))
            {
                var definedPeriod = DefinedPeriodContext.FindByDatabaseIDAndName(databaseID, query.View.DefinedPeriod);
                if (definedPeriod == null)
                {
                    return FetchDefaultPeriod(databaseID);
                }

                return definedPeriod;
            }

            // If the user selected custom then there will be base period settings in the query xml
            // recreate defined period request from those values
            if (query.View.BasePeriod != null)
            {
                // When the base type is "Custom", the real granularity comes from
                // CustomPeriodType; for example, Type "Custom" with CustomPeriodType "Month" looks
                // up the "Month" period type, and First throws if no type has that name.
                var periodType = query.View.BasePeriod.Type == "Custom" ? query.View.BasePeriod.CustomPeriodType : query.View.BasePeriod.Type;
                // The period is built in memory only and is not stored; the Previous* fields stay
                // null when the view has no variance period, through the null-conditional reads.
                var period = new Models.DefinedPeriod
                {
                    Name = "Custom",
                    PeriodTypeID = DatabaseMetadata.PeriodTypes.First(x => (x.Name == periodType)).ID,
                    CurrentStartActual = query.View.BasePeriod.GetStartDateTime(),
                    CurrentEndActual = query.View.BasePeriod.GetEndDateTime(),
                    CurrentStartPeriodName = query.View.BasePeriod.CustomStart,
                    CurrentEndPeriodName = query.View.BasePeriod.CustomEnd,
                    PreviousStartActual = query.View.VariancePeriod?.GetStartDateTime(),
                    PreviousEndActual = query.View.VariancePeriod?.GetEndDateTime(),
                    PreviousStartPeriodName = query.View.VariancePeriod?.CustomStart,
                    PreviousEndPeriodName = query.View.VariancePeriod?.CustomEnd,
                    IsReversed = query.View.BasePeriod.IsReversed
                };
                return period;
            }

            // Reached when the view has no default flag, no ID, no name and no base period.
            return null;
        }

        private IDefinedPeriod FetchDefaultPeriod(int databaseID)
        {
            // Matches on both user and database, so each database a user can open has its own
            // default.
            var userDatabase = UserDatabases.FirstOrDefault(x => ((x.UserID == CurrentUser.ID) && (x.DatabaseID == databaseID)));

            if ((userDatabase == null) || (userDatabase.DefaultPeriodID == null))
            {
                return null;
            }
            // A user row without a DefaultPeriodID has already returned null above, so only a set
            // ID reaches the lookup.
            return DefinedPeriodContext.GetByID(userDatabase.DefaultPeriodID.Value);
        }

        public IDefinedPeriod RetrieveForColumn(QueryXml.Column column, int databaseID)
        {
            var dataPoint = column.DataPointBase;
            Models.DefinedPeriod definedPeriod;

            // For an int, default is 0, so an ID of 0 means no saved period was chosen.
            if (dataPoint.DefinedPeriodID != default)
            {
                // The result is returned as is, so an unknown ID gives null here rather than a
                // default period.
                definedPeriod = DefinedPeriodContext.GetByID(dataPoint.DefinedPeriodID);
            }
            else if (!string.IsNullOrEmpty(column.DataPointBase.DefinedPeriod))
            {
                definedPeriod = DefinedPeriodContext.FindByDatabaseIDAndName(databaseID, dataPoint.DefinedPeriod);
            }
            else
            {
                //creating new defined period here since there is no saved defined period.
                var type = dataPoint.PeriodType;
                var start = dataPoint.MomentStart;
                var end = dataPoint.MomentEnd;
                // Single throws when no period type, or more than one, has this name. The same
                // type ID is reused for both offset period types, so offsets count in the column's
                // own granularity.
                var typeId = DatabaseMetadata.PeriodTypes.Single(x => (x.Name == type)).ID;
                definedPeriod = new Models.DefinedPeriod
                {
                    Name = "Custom",
                    PeriodTypeID = typeId,
                    CurrentStartActual = GetDateTime(start.Year, start.Month, start.Day),
                    CurrentStartIsOffset = start.IsOffset,
                    CurrentStartOffset = start.Offset,
                    CurrentStartOffsetPeriodTypeID = typeId,
                    CurrentStartOffsetType = start.OffsetType,
                    CurrentEndIsOffset = end.IsOffset,
                    CurrentEndOffset = end.Offset,
                    CurrentEndOffsetPeriodTypeID = typeId,
                    CurrentEndOffsetType = end.OffsetType,
                    CurrentEndActual = GetDateTime(end.Year, end.Month, end.Day),
                    IsReversed = false
                };
            }
            return definedPeriod;
        }

        private static DateTime? GetDateTime(int year, int month, int day)
        {
            // A zero in any part means there is no fixed date, and the offset fields carry the
            // position instead; for example, year 0, month 3, day 1 gives null. This also avoids
            // the DateTime constructor, which throws on a zero month or day.
            return ((year == 0) || (month == 0) || (day == 0)) ? (DateTime?)null : new DateTime(year, month, day);
        }
    }
}
