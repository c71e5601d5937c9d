/*
 * When a sync item was created, copies each row's value from the column named "~~" plus
 * PropertyToMap into the Mapping column, editing the caller's DataTable in place.
 */
using System.Data;
using System.Linq;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateMappingsFromTopLevelDimension
{
    public class UpdateMappingsFromTopLevelDimension : ICommandHandler<UpdateMappingsFromTopLevelDimensionCommand>
    {
        public void Handle(UpdateMappingsFromTopLevelDimensionCommand command)
        {
            // For PropertyToMap Region the source column is ~~Region; if that column is absent,
            // nothing changes.
            string propertyToMap = $"~~{command.PropertyToMap}";

            if (command.WasSyncItemCreated && command.DataTable.Columns.Contains(propertyToMap))
            {
                foreach (DataRow row in command.DataTable.Rows)
                {
                    row["Mapping"] = row[propertyToMap];
                }
            }
        }
    }
}
