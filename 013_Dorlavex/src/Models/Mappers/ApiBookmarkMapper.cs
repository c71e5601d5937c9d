/*
 * Converts bookmarks between the master model and the API model by copying the same four fields
 * each way. Going to the master model, a missing API ID becomes 0 and a missing LastUpdated
 * becomes the current UTC time.
 */
using Dorlavex.Master.Models;
using Dorlavex.Models.API;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.Mappers
{
    public static class ApiBookmarkMapper
    {
        public static IList<ApiBookmark> MapFromBookmark(IEnumerable<Bookmark> bookmarks)
        {
            // ToList runs every mapping at once, so the returned list is not re-mapped each time
            // it is enumerated.
            return bookmarks.Select(MapFromBookmark).ToList();
        }

        public static ApiBookmark MapFromBookmark(Bookmark bookmark)
        {
            return new ApiBookmark
            {
                EntityId = bookmark.EntityId,
                EntityType = bookmark.EntityType,
                ID = bookmark.ID,
                LastUpdated = bookmark.LastUpdated
            };
        }

        public static Bookmark MapToBookmark(ApiBookmark apiBookmark)
        {
            return new Bookmark
            {
                EntityId = apiBookmark.EntityId,
                EntityType = apiBookmark.EntityType,
                ID = apiBookmark.ID ?? 0,
                LastUpdated = apiBookmark.LastUpdated ?? System.DateTime.UtcNow
            };
        }
    }
}
