/*
 * Declares dashboard operations: create, clone from an existing dashboard id, update, single and
 * bulk delete, filtered or paged listing, sharing with users and folders, external link removal,
 * and name uniqueness checks within folders.
 */
using System.Collections.Generic;
using Shared.Helpers;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a dashboard context
    /// </summary>
    public interface IDashboardContext
    {
        void AuthoriseAdministrativeRead();
        /// <summary>
        /// Reports its result as a bool, whereas ValidateUniqueNameInFolders takes the same
        /// arguments and returns nothing.
        /// </summary>
        bool CheckUniqueNameInFolders( Dashboard model, IEnumerable<int> folderIDs );
        void Clone( int originalDashboardID, Dashboard model );
        void Create( Dashboard model );
        void Delete( int id );
        void Delete( List<int> ids );

        /// <summary>
        /// Gets all the dashboards filtered by searching for <paramref name="search"/> text in the name of the report (not case sensitive)
        /// </summary>
        IEnumerable<Dashboard> GetAll(string search = null, int folderID = 0, int ownerID = 0, bool includeSharedFolders = false, bool includeSharedUsers = false );
        /// <summary>
        /// Paged form of the listing above, taking the same optional filters plus a PageRequest and
        /// returning a PageResponse.
        /// </summary>
        PageResponse<Dashboard> GetAll( PageRequest request, string search = null, int folderID = 0, int ownerID = 0, bool includeSharedFolders = false, bool includeSharedUsers = false );
        /// <summary>
        /// Both sharing flags default to true here, unlike the listing methods, where they default
        /// to false.
        /// </summary>
        Dashboard GetByID( int id, bool includeSharedUsers = true, bool includeSharedFolders = true );
        Dictionary<int, System.DateTime> GetLastOpenedDateForDashboard();
        void RemoveExternalLink( int id );
        void RemoveExternalLinks(List<int> ids = null );
        void SetSharedFolders( int dashboardID, IEnumerable<Folder> folders );
        void SetSharedUsers( int dashboardID, IEnumerable<User> users );
        void Update( Dashboard model );
        void UpdateSharing( Dashboard model );

        void ValidateUniqueNameInFolders( Dashboard model, IEnumerable<int> folderIDs );
    }
}
