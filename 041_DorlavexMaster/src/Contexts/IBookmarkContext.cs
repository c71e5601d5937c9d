/*
 * Declares bookmark storage: create, delete by id, cleanup keyed by an entity type and id string,
 * optionally narrowed to user ids, and lookups.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IBookmarkContext
    {
        void Create( Bookmark model );
        /// <summary>
        /// The deletedEntityTypeCaptor callback takes a string and defaults to null, so callers may
        /// omit it.
        /// </summary>
        void Delete( int id, System.Action<string> deletedEntityTypeCaptor = null );
        void CleanupBookmarksForEntity( string entityType, string entityId );
        void CleanupBookmarksForEntityAndUsers( string entityType, string entityId, IEnumerable<int> userIds );
        IEnumerable<Bookmark> GetAllBookmarks();
        Bookmark GetBookmark( string entityId, string entityType );
    }
}
