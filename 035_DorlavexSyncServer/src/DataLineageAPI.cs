using Autofac;
using NLog;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions.DTO;
using System;

namespace Dorlavex.Sync.Server
{
    /// <summary>
    ///     API for looking up data pool items related to each other through data lineage.
    /// </summary>
    public partial class DataLineageAPI : IDataLineageAPI
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const int MAX_RECURSION_DEPTH = 32;

        public DataLineageAPI(
            IDataPool dataPool,
            IIsolatedReadUncommittedSyncSqlConnectionFactory syncSqlConnectionFactory
        )
        {
            DataPool = dataPool;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
        }

        private IDataPool DataPool { get; }
        private IIsolatedReadUncommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }

        /// <summary>
        /// Collects each of <paramref name="sqlNames"/> together with the sql-names dependent on it
        /// (see <see cref="GetAllDependentSqlNamesBestEffort"/>) and looks them up in the data pool.
        /// </summary>
        /// <returns>The data pool items found; names not found are skipped.</returns>
        public IEnumerable<DataPoolItem> GetAllItemsUsedBySqlNamesBestEffort(IEnumerable<string> sqlNames)
        {
            // The set removes duplicates when names overlap between inputs or their dependencies.
            // For example, inputs A and B that both depend on C give {A, B, C}, and C is looked up
            // only once.
            var hashSet = new HashSet<string>();
            foreach (var sqlName in sqlNames)
            {
                // The input name itself is always included, even when it has no dependencies.
                hashSet.Add(sqlName);
                hashSet.UnionWith(GetAllDependentSqlNamesBestEffort(sqlName));
            }
            // The lookup is deferred: DataPool.LookUp runs each time the result is enumerated.
            // Choose drops names the pool does not contain. An empty input gives an empty
            // sequence.
            return   hashSet
                    .Select(sqlName => DataPool.LookUp(sqlName))
                    .Choose();
        }

        /// <summary>
        /// Collects each of <paramref name="sqlNames"/> together with the sql-names depending on it
        /// (see <see cref="GetAllDependingSqlNamesBestEffort"/>) and looks them up in the data pool.
        /// </summary>
        /// <returns>The data pool items found; names not found are skipped.</returns>
        public IEnumerable<DataPoolItem> GetAllItemsUsingSqlNamesBestEffort(IEnumerable<string> sqlNames)
        {
            // Follows the same rules as the dependent-name lookup above, but walks in the opposite
            // direction, collecting names that use the input.
            var hashSet = new HashSet<string>();
            foreach (var sqlName in sqlNames)
            {
                hashSet.Add(sqlName);
                hashSet.UnionWith(GetAllDependingSqlNamesBestEffort(sqlName));
            }
            return   hashSet
                    .Select(sqlName => DataPool.LookUp(sqlName))
                    .Choose();
        }

        /// <summary>
        /// This is a single-name convenience wrapper. Its result matches passing a one-element
        /// sequence.
        /// </summary>
        public IEnumerable<DataPoolItem> GetAllItemsUsingSqlNameBestEffort(string sqlName)
        {
            return GetAllItemsUsingSqlNamesBestEffort(new [] {sqlName});
        }

        /// <summary>
        /// Calls <see cref="GetAllDependingSqlNames(string)"/>, adds <paramref name="sqlName"/> to the names found
        /// and looks them up in the data pool.
        /// </summary>
        public Result<IEnumerable<DataPoolItem>> GetAlltemsUsingSqlName(string sqlName)
        {
            // The name is wrapped in an array so it can be unioned with the depending names. Union
            // also removes a duplicate if the name appears among them.
            var usedSqlNames = new[] { sqlName };
            // A failure from the depth-checked walk propagates unchanged, and in that case no data
            // pool lookup happens.
            var sqlNames = GetAllDependingSqlNames(sqlName)
                            // We actually want all of the dependent names, so we add the used ones to them.
                            .Bind(dependingNames =>
                                Result.Success(dependingNames.Union(usedSqlNames))
                            );
            // As in the best-effort variants, the lookup runs on enumeration and unknown names are
            // skipped.
            return   sqlNames
                    .Map(dependingNames =>
                        dependingNames
                            .Select(dependingName => DataPool.LookUp(dependingName))
                            .Choose()
                    );
        }

        /// <summary>
        ///     <para>Calls <see cref="GetAllDependentSqlNames(string, int, bool)"/>, without failing on the recursion depth.</para>
        /// </summary>
        /// <returns>
        ///     <para>The sql-names dependent on the sql-name.</para>
        /// </returns>
        [System.Obsolete("This will be made private once the public usage has been refactored.")]
        public ISet<string> GetAllDependentSqlNamesBestEffort(string sqlName)
        {
            // The walk starts at depth 0. Passing false means the depth limit does not produce a
            // failure, and the set read from Value is returned directly.
            return GetAllDependentSqlNames(sqlName, 0, false).Value;
        }

        /// <summary>
        ///     <para>Calls <see cref="GetAllDependentSqlNames(string, int, bool)"/>, failing when the recursion depth is exceeded.</para>
        /// </summary>
        /// <returns>
        ///     <para><see cref="Result.IsSuccess"/> true if successful; false otherwise.</para>
        ///     <para>If successful, returns the sql-names dependent on the sql-name.</para>
        /// </returns>
        private Result<ISet<string>> GetAllDependentSqlNames(string sqlName)
        {
            // Passing true makes exceeding the depth limit a failed Result instead of a partial
            // set.
            return GetAllDependentSqlNames(sqlName, 0, true);
        }

        private ISet<string> GetAllDependingSqlNamesBestEffort(string sqlName)
        {
            return GetAllDependingSqlNames(sqlName, 0, false).Value;
        }

        private Result<ISet<string>> GetAllDependingSqlNames(string sqlName)
        {
            return GetAllDependingSqlNames(sqlName, 0, true);
        }
    }
}
