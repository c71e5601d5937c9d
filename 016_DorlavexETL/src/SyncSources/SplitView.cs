namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// A view the server generates over a split item; it has nothing to set but its name.
    /// </summary>
    public class SplitView : SyncItem
    {
        public SplitView(SyncItemId id, SyncItemName name)
            : base(id, name, SyncItemType.SplitView)
        {
        }

        protected override void CopySettingsFrom(SyncItem example)
        {
        }
    }
}
