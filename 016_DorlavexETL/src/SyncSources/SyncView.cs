namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// An item that is a SQL view over the source's other items.
    /// </summary>
    public class SyncView : SyncItem
    {
        public SyncView(SyncItemId id, SyncItemName name, SyncViewSql sql)
            : base(id, name, SyncItemType.View)
        {
            Sql = sql;
        }

        public SyncViewSql Sql { get; private set; }

        protected override void CopySettingsFrom(SyncItem example)
        {
            Sql = ((SyncView)example).Sql;
        }
    }
}
