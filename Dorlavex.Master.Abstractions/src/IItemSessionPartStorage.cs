using System.Collections.Generic;
using System.IO;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The part files of one item's open upload session: storing, listing and removing them.
    /// </summary>
    public interface IItemSessionPartStorage
    {
        void Prepare();

        bool DoesFileExistForPart(int partIndex);

        void StorePart(int partIndex, Stream stream, FileType fileType);

        void StoreSessionColumns(IEnumerable<ColumnDto> sessionColumns);

        IList<ItemPartMetadata> ListParts();

        void DeletePart(int partIndex);

        void DeleteParts();

        void SyncUploadEnd();
    }
}
