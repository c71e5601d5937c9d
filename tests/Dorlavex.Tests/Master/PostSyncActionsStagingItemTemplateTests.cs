/*
 * Builds IncrementalByKeyStagingItemTemplate for a fixed source and item with the given key names,
 * checking that distinct keys survive in order, that an empty key list is accepted, and that
 * duplicate keys throw ArgumentException.
 */
using System;
using System.Linq;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// A post-sync action that stages into an item incremental by key: its key columns must be distinct.
    /// </summary>
    public class PostSyncActionsStagingItemTemplateTests
    {
        private static IncrementalByKeyStagingItemTemplate Template(params string[] keys) =>
            new IncrementalByKeyStagingItemTemplate(SyncSourceName.From("Staging"), SyncItemName.From("Orders"),
                keys.Select(SqlColumnName.From).ToList());

        [Theory]
        [InlineData("OrderId", "LineNo")]
        [InlineData()]
        public void DistinctKeysAreKept(params string[] keys)
        {
            Assert.Equal(keys, Template(keys).IncrementalKeyColumns.Select(k => k.Value));
        }

        /// <summary>
        /// 'Id' and 'ID' also collide, so the comparison ignores case.
        /// </summary>
        [Theory]
        [InlineData("OrderId", "OrderId")]
        [InlineData("Id", "ID")]
        public void DuplicateKeysAreRejected(params string[] keys)
        {
            Assert.Throws<ArgumentException>(() => Template(keys));
        }
    }
}
