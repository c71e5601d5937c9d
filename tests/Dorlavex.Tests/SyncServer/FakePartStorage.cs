/*
 * Stands in for item part storage and its factory in handler tests: versions come from a list the
 * test fills, and deletions and sync starts are recorded for assertions.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Tests.SyncServer
{
    /// <summary>
    /// Part storage over a list of versions, recording what the handlers ask of it.
    /// </summary>
    internal class FakePartStorage : IItemPartStorage, IItemStorageFactory
    {
        public List<long> Versions { get; } = new List<long>();
        public List<long?> Deleted { get; } = new List<long?>();
        public List<EFSource> SyncStarts { get; } = new List<EFSource>();

        /// <summary>
        /// A copy is returned, so a handler that deletes while enumerating does not change the list
        /// it is iterating.
        /// </summary>
        public IEnumerable<long> ListVersions(EFItem item) => Versions.ToList();
        /// <summary>
        /// A null version is recorded as null, so tests can tell it from a real version.
        /// </summary>
        public void DeleteVersion(EFItem item, long? version) => Deleted.Add(version);
        public void OnSyncStart(EFSource source) => SyncStarts.Add(source);
        public void DeleteAllFilesForSource(EFSource source) { }
        public void DeletePartsForItemsThatNoLongerExist(EFSource source) { }

        /// <summary>
        /// The factory returns this same object, so the recorded calls of any storage it creates
        /// land in these lists.
        /// </summary>
        public IItemPartStorage CreatePartStorage() => this;
        /// <summary>
        /// Session storage and processing providers are not supported; a handler that asks for them
        /// makes the test throw.
        /// </summary>
        public IItemSessionPartStorage CreateSessionPartStorage(int itemID) => throw new System.NotSupportedException();
        public IItemSessionPartStorage CreateSessionPartStorage(IItemEntity item) => throw new System.NotSupportedException();
        public IItemProcessingPartsProvider CreateProcessingPartsProvider() => throw new System.NotSupportedException();
    }
}
