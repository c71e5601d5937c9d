using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Shared.Validation;

namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// The rules one column definition must meet before it is saved against an item.
    /// </summary>
    public static class ColumnContractValidationExtensions
    {
        public static IEnumerable<Message> GetValidationMessages(this IColumnContract column)
        {
            if (string.IsNullOrWhiteSpace(column.Name))
            {
                yield return new Message("Name", "REQUIRED");
            }

            if (!ValidationHelpers.ValidateColumnType(column.Type))
            {
                yield return new Message("Type", $"INVALID:{column.Name}");
            }
        }
    }
}
