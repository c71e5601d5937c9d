using System.Collections.Generic;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Looks after the stored part files of a source's items: their versions and their clean-up.
    /// </summary>
    public interface IItemPartStorage
    {
        void DeleteAllFilesForSource(EFSource source);

        void DeletePartsForItemsThatNoLongerExist(EFSource source);

        void OnSyncStart(EFSource source);

        IEnumerable<long> ListVersions(EFItem item);

        void DeleteVersion(EFItem item, long? version);
    }
}
