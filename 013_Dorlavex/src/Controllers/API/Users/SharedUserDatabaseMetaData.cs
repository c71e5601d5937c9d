/*
 * Builds the API view of a database from its master record and its cached metadata, and decides
 * whether a database passes a type filter. Finance databases also get their statements, fetched
 * through the statements service, each with the dimensions relevant to it.
 * ListUserDatabaseMetadata calls both public methods for each linked database.
 */
using Dorlavex.FS.DatabaseMetadataHelpers;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.Master.Contexts;
using System;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.Identity;
using Dorlavex.Models.API;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Shared.CQS;
using DatabaseMetadata = Dorlavex.Database.Metadata.DatabaseMetadata;
using Shared.Exceptions;
using Dorlavex.FS.Models;

namespace Dorlavex.Controllers.API.Users
{
    internal class SharedUserDatabaseMetaData
    {
        internal static bool ShouldReturnDatabase(ApiUserDatabaseType? desiredType, Dorlavex.Master.Models.Database database)
        {
            // Only a Finance filter removes anything, so no filter or a Default filter keeps every
            // database. Example: filter Finance with a non-finance database gives false, while
            // filter Default with the same database gives true.
            return !desiredType.HasValue || desiredType.Value != ApiUserDatabaseType.Finance || IsDatabaseFinance(database);
        }

        internal static ApiUserDatabaseMetadata ConvertToApiModel(IDatabaseMetadataCache cache, IStatementsService statementsService, Dorlavex.Master.Models.Database database)
        {
            // Metadata is looked up in the cache by database name, not by ID.
            var databaseMetadata = cache.GetOrGenerateValue(database.Name);

            var apiModel = new ApiUserDatabaseMetadata
            {
                Id = database.ID,
                GlobalId = database.GlobalID,
                Dimensions = databaseMetadata.Dimensions.Select(dimension => GetApiDatabaseDimension(dimension)),
                PeriodTypes = databaseMetadata.PeriodTypes.Select(pt =>
                    new ApiDatabasePeriodTypes()
                    {
                        Id = pt.ID,
                        Name = pt.Name,
                    }),
                DisplayName = database.Title,
                MaxDate = databaseMetadata.MaxDate,
                Measures = databaseMetadata.Measures,
                MinDate = databaseMetadata.MinDate,
                Streams = databaseMetadata.Streams,
                Type = IsDatabaseFinance(database) ? ApiUserDatabaseType.Finance : ApiUserDatabaseType.Default,
                IsAvailable = databaseMetadata.IsAvailable,
                IsSuspended = database.IsSuspended,
                LastVerified = database.LastVerified?.UtcDateTime,
                LastPostBuildModified =
                    databaseMetadata.PostBuildModifiedOn != null
                        ? DateTime.SpecifyKind(databaseMetadata.PostBuildModifiedOn.Value, DateTimeKind.Utc)
                        : (DateTime?)null
            };
            
            apiModel.RetainedEarningsCode = databaseMetadata.RetainedEarningsCode;
            // Non-finance databases get a null Statements rather than an empty list.
            apiModel.Statements = IsDatabaseFinance(database) ? GetStatementsForDatabase(statementsService, database.ID, databaseMetadata) : null;

            return apiModel;
        }

        /// <summary>
        /// Each statement's relevant dimensions are computed from its name together with the full
        /// list of the database's statements and the database metadata.
        /// </summary>
        private static IEnumerable<ApiDatabaseStatement> GetStatementsForDatabase(IStatementsService statementsService, int databaseID, DatabaseMetadata databaseMetadata)
        {
            // Results go into a HashSet, so the returned order need not follow the order of the
            // service's result.
            var allStatementsForDatabase = new HashSet<ApiDatabaseStatement>();

            var statements = statementsService.GetStatementsByDatabaseID.Handle(new GetStatementsByDatabaseIDQuery()
            {
                DatabaseID = databaseID
            });

            foreach (var statement in statements)
            {
                allStatementsForDatabase.Add(
                        new ApiDatabaseStatement()
                        {
                            Name = statement.Name,
                            Type = statement.Type,
                            IsDefault = statement.IsDefault,
                            IsEnabled = statement.IsEnabled,
                            IsDeleted = statement.IsDeleted,
                            Id = statement.ID,
                            GlobalId = statement.GlobalID,
                            RelevantDimensions = new ListRelevantDimensionsForStatement().Handle(new ListRelevantDimensionsForStatementQuery()
                            {
                                StatementName = statement.Name,
                                DatabaseMetadata = databaseMetadata,
                                Statements = statements
                            }),
                        }
                    );
            }

            return allStatementsForDatabase;
        }

        /// <summary>
        /// Maps one dimension and maps its properties lazily; Properties is not copied into a list.
        /// </summary>
        private static ApiDatabaseDimension GetApiDatabaseDimension(Dimension dimension) =>
            new ApiDatabaseDimension
            {
                Name = dimension.Name,
                Id = dimension.ID,
                Parent = dimension.Parent,
                ParentID = dimension.ParentID,
                GlobalID = dimension.GlobalID,
                Properties = dimension.Properties.Select(prop =>
                    new ApiDatabaseDimensionProperty
                    {
                        GlobalID = prop.GlobalID,
                        Name = prop.Name,
                        Type = prop.Type,
                        Format = prop.Format
                    }
                )
            };

        /// <summary>
        /// Finance status comes only from the master record's Type, never from the metadata.
        /// </summary>
        private static bool IsDatabaseFinance(Dorlavex.Master.Models.Database database) => database.Type == DatabaseType.Finance;
    }
}
