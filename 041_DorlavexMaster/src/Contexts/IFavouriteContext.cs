/*
 * Declares favourite operations: create, update, delete with optional share handling, paged,
 * per-user and per-folder listings, lookups by id, external id or owner and name, owner and query
 * access, sharing with users and folders, and external link removal.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a favourite context
    /// </summary>
    public interface IFavouriteContext
    {
        void AuthoriseAdministrativeRead();
        bool CheckUniqueNameInFolders( Favourite model, IEnumerable<int> folderIDs );
        void Create( Favourite model );
        /// <summary>
        /// userToDeleteForId uses default, which for int? is null, and deleteShareIfNotTheOwner
        /// defaults to false, so a plain Delete(id) passes neither.
        /// </summary>
        void Delete( int id, bool deleteShareIfNotTheOwner = false, int? userToDeleteForId = default );
        void Delete( List<int> ids );
        void RemoveShare( int id );
        /// <summary>
        /// Here the owner is a required UserId, while database, folder, search and sharing filters
        /// are optional and default to 0, null or false.
        /// </summary>
        PageResponse<Favourite> GetAll(PageRequest request, UserId ownerID, int databaseID = 0, int folderID = 0, string search = null, bool includeSharedFolders = false, bool includeSharedUsers = false );
        IEnumerable<Favourite> GetAllForUser( UserId userID );
        Favourite GetByExternalID( string externalID );
        Favourite GetByID( int id, bool includeSharedUsers = true, bool includeSharedFolders = true );
        Favourite GetFavouriteForOwnerAndName( int ownerID, string favouriteName );
        IEnumerable<Favourite> GetFavouritesInFolder( int folderID );
        IEnumerable<Favourite> GetFavouritesWithExternalLinksForOwnerAndDatabase( UserId ownerID, int databaseID );
        Dictionary<int, System.DateTime> GetLastOpenedDateForFavourite();

        User GetOwner( int id );
        QueryXml GetQueryXml( int id );
        bool IsAlert( int id );
        /// <summary>
        /// Compares an incoming QueryXml against a given Favourite and returns a bool.
        /// </summary>
        bool IsFavouriteQueryMatchPersistedFavourite( QueryXml incomingQuery, Favourite favourite );
        void RemoveExternalLink( int id );
        void RemoveExternalLinks(List<int> ids = null);
        void SetSharedFolders( int favouriteID, IEnumerable<Folder> folders );
        void SetSharedUsers( int favouriteID, IEnumerable<User> users );
        void Update( Favourite model );
        void UpdateSharing( Favourite model );

        /// <summary>
        /// Marked obsolete, so every use is flagged, and the attribute's message points callers to
        /// the id-based RemoveExternalLinks.
        /// </summary>
        [System.Obsolete("Use the version of this method which takes in ids and checks for the correct permissions")]
        void WithoutAuth_RemoveExternalLinks(IEnumerable<Favourite> favourites);
    }
}
