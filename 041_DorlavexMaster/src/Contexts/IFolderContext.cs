/*
 * Declares folder operations: create, delete, lookups by id or name, and listings of all folders,
 * a user's folders, a user's postable folders, and folders attached to one or every dashboard or
 * favourite.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Dorlavex.Identity;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a folder context
    /// </summary>
    public interface IFolderContext
    {
        void Create( Folder model );
        void Delete( int id );
        IEnumerable<Folder> GetAll( );
        IEnumerable<Folder> GetAllPostableForUser(UserId userID);
        IEnumerable<Folder> GetAllForDashboard( int dashboardID );
        IEnumerable<Folder> GetAllForDashboards();
        IEnumerable<Folder> GetAllForFavourite( int favouriteID );
        IEnumerable<Folder> GetAllForFavourites();
        IEnumerable<Folder> GetAllForUser(UserId userID);
        Folder GetByID( int id );
        Folder GetByName( string folderName );
    }
}
