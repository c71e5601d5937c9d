using Dorlavex.Master.Abstractions.AppGeneratedItems;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    /// <summary>
    /// An update carries no name: an item's name is set when it is created.
    /// </summary>
    public class UpdateAppGeneratedItemRequest
    {
        public UpdateAppGeneratedItemRequest(AppGeneratedDataId appGeneratedDataId, ColumnDefinitionCollection columnDefinitions)
        {
            AppGeneratedDataId = appGeneratedDataId;
            ColumnDefinitions = columnDefinitions;
        }

        public AppGeneratedDataId AppGeneratedDataId { get; }

        public ColumnDefinitionCollection ColumnDefinitions { get; }
    }
}
