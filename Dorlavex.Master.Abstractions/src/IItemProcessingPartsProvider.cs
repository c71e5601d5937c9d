using System.Collections.Generic;
using System.IO;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Reads the stored parts of an item's uploaded version (null: the current one) for processing.
    /// </summary>
    public interface IItemProcessingPartsProvider
    {
        Maybe<IItemPartsMetadata> GetItemPartsMetadata(IItemEntity item, long? version);

        Maybe<IReadOnlyList<IColumnContract>> GetColumnDefinitions(IItemEntity item, long? version);

        Stream GetPart(IItemEntity item, long? version, int partIndex);

        IList<ItemPartMetadata> ListParts(IItemEntity item, long? version);
    }
}
