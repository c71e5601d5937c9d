/*
 * Web API endpoints that list, create and delete bookmarks through the injected bookmark context.
 * Each create and delete is logged with the request's AppContext.
 */
using Dorlavex.Database;
using Dorlavex.Loggers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Shared.Exceptions;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/bookmarks")]
    public class BookmarksController : BaseApiController
    {
        public BookmarksController(IBookmarkContext bookmarkContext)
        {
            this.BookmarkContext = bookmarkContext;
        }

        private IBookmarkContext BookmarkContext { get; }

        [HttpGet, Route("")]
        public IEnumerable<ApiBookmark> GetBookmarksForCurrentUser()
        {
            return ApiBookmarkMapper.MapFromBookmark(this.BookmarkContext.GetAllBookmarks());
        }

        [HttpDelete, Route("{bookmarkId}")]
        public void DeleteBookmark([FromUri]int bookmarkId)
        {
            var entityTypeDeleted = string.Empty;
            // The callback records the deleted bookmark's entity type for the log entry. If the
            // context never invokes it, the log receives an empty string.
            this.BookmarkContext.Delete(bookmarkId, entityType => entityTypeDeleted = entityType);
            DorlavexLogger.BookmarkDeleted(this.AppContext, this, this.BookmarkContext, entityTypeDeleted);
        }

        [HttpPost, Route("")]
        public ApiBookmark AddBookmark([FromBody]ApiBookmark apiBookmark)
        {
            if (apiBookmark == null)
            {
                throw new BadRequestException("The request body must contain the ApiBookmark to add");
            }

            var bookmark = ApiBookmarkMapper.MapToBookmark(apiBookmark);
            // Any user id sent in the body is overwritten with the current user's id before
            // saving.
            bookmark.UserId = this.AppContext.Master.User.ID;
            this.BookmarkContext.Create(bookmark);
            DorlavexLogger.BookmarkCreated(this.AppContext, this, this.BookmarkContext, apiBookmark.EntityType);
            // The stored bookmark is read back by entity id and type, so the response reflects
            // what the context persisted rather than the posted body.
            return ApiBookmarkMapper.MapFromBookmark(this.BookmarkContext.GetBookmark(apiBookmark.EntityId, apiBookmark.EntityType));
        }
    }
}
