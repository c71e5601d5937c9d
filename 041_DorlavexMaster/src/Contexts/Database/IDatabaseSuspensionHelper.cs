using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts.Database {
    public interface IDatabaseSuspensionHelper {
        /// <summary>
        /// Determines whether or not a source db is currently being used by a source file.
        /// We presume that if we are building a database, there isn't already a source file syncing on it.
        /// </summary>
        bool DatabaseShouldBeSuspended(EFDatabase database, DatabaseBuildRequestType requestType, bool isRebatesSource);

    }
}
