using CSharpFunctionalExtensions;

namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// An item whose data is synced in, loaded the way LoadTypeConfig says.
    /// </summary>
    public class SyncItemStandard : SyncItem
    {
        public SyncItemStandard(SyncItemId id, SyncItemName name, ILoadTypeConfig loadTypeConfig, Maybe<ClientMetadata> clientMetadata, Maybe<int> appGeneratedDataId)
            : base(id, name, SyncItemType.Standard)
        {
            LoadTypeConfig = loadTypeConfig;
            ClientMetadata = clientMetadata;
            AppGeneratedDataId = appGeneratedDataId;
        }

        public ILoadTypeConfig LoadTypeConfig { get; private set; }

        public Maybe<ClientMetadata> ClientMetadata { get; private set; }

        /// <summary>
        /// Set for items whose data the application generates.
        /// </summary>
        public Maybe<int> AppGeneratedDataId { get; private set; }

        protected override void CopySettingsFrom(SyncItem example)
        {
            var standard = (SyncItemStandard)example;
            LoadTypeConfig = standard.LoadTypeConfig;
            ClientMetadata = standard.ClientMetadata;
            AppGeneratedDataId = standard.AppGeneratedDataId;
        }
    }
}
