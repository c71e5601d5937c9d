/*
 * Runs lookups against one source database chosen by ID, and resolves that database's name again
 * each time it opens a connection. GetElementIDAsync finds the ID of a branch, scalar or stream by
 * its name. GetEntityNamesAsync turns dimension-and-code pairs into display names in three steps:
 * it finds the dimension's branch, then the branch's lowest category type, then reads the entity
 * table and name column built from those two IDs. Each call opens and disposes its own connection.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Dorlavex.Master.Connections;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Rebates.CoreServices
{
    internal class SourceDatabaseService : ISourceDatabaseService
    {
        public SourceDatabaseService(int databaseID, IDatabaseNameProvider databaseNameProvider,
                                     IAnyDbConnectionFactory connectionFactory)
        {
            DatabaseID = databaseID;
            DatabaseNameProvider = databaseNameProvider;
            ConnectionFactory = connectionFactory;
        }

        private IAnyDbConnectionFactory ConnectionFactory { get; }
        private int DatabaseID { get; }
        private IDatabaseNameProvider DatabaseNameProvider { get; }

        /// <summary>
        /// The query runs synchronously and its result is wrapped in an already completed
        /// ValueTask. QueryFirst throws when no row matches, so an unknown name raises an exception
        /// instead of returning zero.
        /// </summary>
        public ValueTask<int> GetElementIDAsync(MappingType type, string name)
        {
            var sql = GetEntitySql(type);

            using (var wrappedConnection = CreateSqlConnection())
            {
                return new ValueTask<int>(wrappedConnection.GetUnderlyingConnection()
                                                           .QueryFirst<int>(sql, new { name }));
            }
        }

        public async ValueTask<IDictionary<EntityIdentifier, string>> GetEntityNamesAsync(IEnumerable<EntityIdentifier> entityIdentifiers)
        {
            using (var wrappedConnection = CreateSqlConnection())
            {
                var connection = wrappedConnection.GetUnderlyingConnection();

                // Grouping by dimension means the branch and category lookups run once per
                // dimension, and all codes of one dimension go into a single IN query.
                var groupedEntityIdentifiers = entityIdentifiers.GroupBy(i => i.DimensionName);
                var result = new Dictionary<EntityIdentifier, string>();

                foreach (var entityIdentifiersWithSameDimension in groupedEntityIdentifiers)
                {
                    var dimensionName = entityIdentifiersWithSameDimension.Key;
                    var dimensionId = connection.QueryFirstOrDefault<int>(
                        "SELECT [ID] FROM [Branch] WHERE [Name] = @dimensionName",
                        new { dimensionName });

                    // When no branch has this name, QueryFirstOrDefault returns 0, and every
                    // identifier in the group is left out of the result.
                    if (dimensionId == default)
                    {
                        continue;
                    }

                    // ISNULL(MIN(...), 0) always yields exactly one row, so QueryFirst cannot
                    // throw here; a branch with no category types gives 0 and is skipped.
                    var entityTextCategoryId = connection.QueryFirst<int>(
                        "SELECT ISNULL(MIN([ID]), 0) FROM [CategoryType] WHERE [BranchID] = @dimensionId",
                        new { dimensionId });

                    if (entityTextCategoryId == default)
                    {
                        continue;
                    }

                    // Identifiers cannot be passed as parameters, so they are built from the IDs
                    // and quoted. For example, dimension 7 with category 12 reads column Cat_12
                    // from table Entity_7.
                    var entityNameColumn = $"Cat_{entityTextCategoryId}".QuoteIdentifier();
                    var tableName = $"Entity_{dimensionId}".QuoteIdentifier();
                    var entityCodes = entityIdentifiersWithSameDimension.Select(i => i.EntityCode);

                    // Dapper expands the @entityCodes sequence into one parameter per code inside
                    // the IN list.
                    var queryResult = await connection.QueryAsync(
                        $"SELECT [LinkField] as entityCode, {entityNameColumn} as entityName FROM {tableName} WHERE [LinkField] in @entityCodes",
                        new { entityCodes });

                    // Keys are rebuilt from the group's dimension name and each returned code.
                    // Codes with no matching row are simply absent, and ToDictionary throws if the
                    // table returns the same LinkField twice.
                    var namesByIdentifiers = queryResult.ToDictionary(
                        r => new EntityIdentifier(dimensionName, r.entityCode),
                        r => (string)r.entityName);

                    result.AddRange(namesByIdentifiers);
                }

                return result;
            }
        }

        /// <summary>
        /// Each mapping type maps to its own table; any other value throws InvalidDataException.
        /// </summary>
        private static string GetEntitySql(MappingType type)
        {
            switch (type)
            {
                case MappingType.Branch:
                    return "SELECT ID FROM Branch WHERE Name = @name";
                case MappingType.Scalar:
                    return "SELECT ID FROM Scalar WHERE Name = @name";
                case MappingType.Stream:
                    return "SELECT ID FROM Streams WHERE Name = @name";
                default:
                    throw new InvalidDataException($"Unknown type: {type}");
            }
        }

        private IWrappedSqlConnection CreateSqlConnection()
        {
            return ConnectionFactory.CreateSqlConnection(DatabaseNameProvider.GetName(DatabaseID));
        }
    }
}
