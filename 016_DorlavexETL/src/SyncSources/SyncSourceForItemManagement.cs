/*
 * Pairs one sync source id with the collection of its sync items, both set once at construction.
 */
namespace Dorlavex.ETL.SyncSources
{
    public class SyncSourceForItemManagement
    {
        public SyncSourceForItemManagement(SyncSourceId id, SyncItemCollection syncItemCollection)
        {
            Id = id;
            Items = syncItemCollection;
        }

        public SyncSourceId Id { get; }
        public SyncItemCollection Items { get; }
    }
}
