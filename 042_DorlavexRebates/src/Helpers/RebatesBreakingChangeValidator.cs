/*
 * Decides whether a project design may be saved when it drops elements that rebate mappings still
 * name. ValidateChange compares the old and new Project and collects the dimensions, scalars and
 * streams that disappeared. It looks up matching RBTMapping rows for the database and tries to
 * delete each one. Rows whose delete hits a constraint conflict become a failure message listing
 * their names and kinds. Each database step opens its own connection from the injected factory
 * inside a tracing activity.
 */
using Dapper;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models.Project;
using Shared.Logging.Instrumentation;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Rebates.Helpers
{
    public class RebatesBreakingChangeValidator : IRebatesBreakingChangeValidator
    {
        private const string CLASS_NAME = "RebatesBreakingChangeValidator";

        private readonly IRebatesSqlConnectionFactory _rebatesSqlConnectionFactory;
        private readonly IRebatesBlockDesignerSaveIfCalculationElementRemovedSetting _setting;

        public RebatesBreakingChangeValidator(IRebatesSqlConnectionFactory rebatesSqlConnectionFactory, IRebatesBlockDesignerSaveIfCalculationElementRemovedSetting setting)
        {
            _rebatesSqlConnectionFactory = rebatesSqlConnectionFactory;
            _setting = setting;
        }

        /// <summary>
        /// Returns success at the first check that rules out a conflict: setting off, nothing
        /// deleted, no RBTSetup row for the database, or no mapping rows for the deleted names.
        /// Deleting is a side effect: rows that delete cleanly stay deleted even when others fail
        /// and the result is a failure.
        /// </summary>
        public UnitResult<string> ValidateChange(int databaseId, Project oldVersion, Project newVersion)
        {
            using (Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME))
            {
                if (!_setting.TypedValue)
                    return Success();

                var deletions = GetRelevantDeletedElements(databaseId, oldVersion, newVersion);

                if (!deletions.Any())
                    return Success();

                if (!GetProjectIdsForSourceDatabaseId(databaseId).Any())
                    return Success();

                var mappingsToDelete = GetMappingsForDeletedElements(deletions);

                if (!mappingsToDelete.Any())
                    return Success();

                // Only mappings whose delete hit a constraint conflict come back, and a non-empty
                // list becomes the failure message.
                var failedDeletions = TryDeleteMappings(mappingsToDelete);
                if (!failedDeletions.Any())
                    return Success();

                var failedMessage = GenerateFailedDeletionsString(failedDeletions);

                return UnitResult.Failure("DesignCanNotBeSavedDueToRebatesReferences:" + failedMessage);
            }
        }

        /// <summary>
        /// Builds a comma-separated list such as "Region (Dimension), Sales (Non-calculated
        /// Measure)" from the stored Type codes; a Type other than BRANCH, SCALAR or STREAM throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GenerateFailedDeletionsString(IEnumerable<MappingWithId> failedDeletions)
        {
            return failedDeletions.Select(d => {
                string typeName;
                switch (d.Type)
                {
                    case "BRANCH": typeName = "Dimension"; break;
                    case "SCALAR": typeName = "Non-calculated Measure"; break;
                    case "STREAM": typeName = "Stream"; break;
                    default: throw new ArgumentOutOfRangeException();
                }

                return d.MappedToName + " (" + typeName + ")";
            }).Join(", ");
        }

        /// <summary>
        /// An old element counts as deleted only when no new element shares its Title or its
        /// GlobalID. Null collections are treated as empty, so a null new list reports every old
        /// element. The Title becomes MappedToName.
        /// </summary>
        private static IEnumerable<Mapping> GetDeletedElements(int databaseId, IEnumerable<ITitledDesignElement> oldElements, IEnumerable<ITitledDesignElement> newElements, string mappingType)
        {
            oldElements = oldElements ?? new List<ITitledDesignElement>();
            newElements = newElements ?? new List<ITitledDesignElement>();

            // Example: old {Title "Region", GlobalID A} against new {Title "Area", GlobalID A}
            // matches on GlobalID, so the rename is not reported.
            return oldElements.Where(o => !newElements.Any(n => Equals(n.Title, o.Title) || Equals(n.GlobalID, o.GlobalID)))
                .Select(e => { return new Mapping { DatabaseId = databaseId, Type = mappingType, MappedToName = e.Title }; });
        }

        /// <summary>
        /// Tags each deleted element with the Type code its RBTMapping rows use: BRANCH for
        /// dimensions, SCALAR for scalars, STREAM for streams.
        /// </summary>
        private static IList<Mapping> GetRelevantDeletedElements(int databaseId, Project oldVersion, Project newVersion)
        {
            var deletedDimensions = GetDeletedElements(databaseId, oldVersion.Dimensions, newVersion.Dimensions, "BRANCH");
            var deletedScalars = GetDeletedElements(databaseId, oldVersion.GetScalars(), newVersion.GetScalars(), "SCALAR");
            var deletedStreams = GetDeletedElements(databaseId, oldVersion.Streams, newVersion.Streams, "STREAM");

            // ToList because we don't want the results to be evaluated when SqlConnection dispose.
            return deletedDimensions.Union(deletedScalars).Union(deletedStreams).ToList();
        }

        private static UnitResult<string> Success()
        {
            return UnitResult.Success<string>();
        }

        private SqlConnection CreateSqlConnection()
        {
            return _rebatesSqlConnectionFactory.CreateSqlConnection().GetUnderlyingConnection();
        }

        private IList<MappingWithId> GetMappingsForDeletedElements(IEnumerable<Mapping> deletions)
        {
            using (Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME))
            using (var sqlConnection = CreateSqlConnection())
            {
                var query = @"
                    SELECT [ID], [Type], [MappedToName], [DatabaseId]
                    FROM [RBTMapping]
                    WHERE
                        [DatabaseId] = @DatabaseId AND
                        [Type] = @Type AND
                        [MappedToName] = @MappedToName";

                // Runs one query per deletion, with Dapper binding the Mapping properties to
                // @DatabaseId, @Type and @MappedToName. ToList is needed because SelectMany is
                // lazy and would otherwise run after the connection is disposed.
                return deletions.SelectMany(d => sqlConnection.Query<MappingWithId>(query, d)).ToList();
            }
        }

        private IEnumerable<int> GetProjectIdsForSourceDatabaseId(int databaseId)
        {
            using (Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME))
            using (var conn = CreateSqlConnection())
            {
                const string query = "SELECT [ID] FROM [RBTSetup] WHERE [DatabaseId] = @databaseId";
                return conn.Query<int>(query, new { databaseId = databaseId });
            }
        }

        // return failed deletions
        private IList<MappingWithId> TryDeleteMappings(IEnumerable<MappingWithId> mappingsToDelete)
        {
            using (Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME))
            using (var conn = CreateSqlConnection())
            {
                var result = new List<MappingWithId>();
                foreach (var mapping in mappingsToDelete)
                {
                    // Each mapping is deleted on its own, so one blocked row does not stop the
                    // rest. SQL Server error 547 is a constraint conflict and marks the row as
                    // failed; any other SqlException propagates.
                    try
                    {
                        conn.Execute("DELETE [RBTMapping] WHERE [ID] = @ID", mapping);
                    }
                    catch (SqlException e) when (e.Number == 547)
                    {
                        result.Add(mapping);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Key of an RBTMapping row: database, element kind code and element title; also the
        /// parameter object for the lookup query.
        /// </summary>
        public class Mapping
        {
            public int DatabaseId { get; set; }
            public string MappedToName { get; set; }
            public string Type { get; set; }
        }

        public class MappingWithId : Mapping
        {
            public Guid ID { get; set; }
        }
    }
}
