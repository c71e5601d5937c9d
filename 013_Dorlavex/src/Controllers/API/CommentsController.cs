/*
 * Serves the comment endpoints for dashboards and favourites: reading, editing and deleting one
 * comment, paging through a parent's comments newest first, and posting new ones. Three
 * controllers share the static helpers on CommentsController. ProcessCommentsRequest does the
 * paging, and the two mapping methods convert between the stored Comment and the CommentDTO sent
 * over the wire. Every action first calls AuthoriseByProfileSettings with "Comments". The list
 * actions then call AddMoreLinkHeader with the lowest returned ID when another page exists, and
 * AddEnumerableHeaders with the total count.
 */
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Models.Master;
using Dorlavex.Models.Swagger;
using Shared.Logging;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/comments")]
    public class CommentsController : LegacyBaseApiController
    {
        /// <summary>
        /// The DTO's ID is not copied. The post actions overwrite CreatedByID with the signed-in
        /// user afterwards, so only CreatedOn, Text and Payload from the client survive.
        /// </summary>
        public static Comment CommentDtoToEntity(CommentDTO model)
        {
            var commentEntity = new Comment
            {
                CreatedByID = model.UserID,
                CreatedOn = model.CreationDateTime,
                Text = model.CommentText,
                Payload = model.Payload,
            };

            return commentEntity;
        }

        public static CommentDTO CommentEntityToDto(Comment commentEntity) => new CommentDTO
        {
            ID = commentEntity.ID,
            UserID = commentEntity.CreatedByID,
            CreationDateTime = commentEntity.CreatedOn,
            CommentText = commentEntity.Text,
            Payload = commentEntity.Payload,
        };

        /// <summary>
        /// Uses the favourite when favouriteId has a value, otherwise the dashboard. Comments are
        /// sorted newest first by CreatedOn, but the cursor is an ID: beforeId keeps only IDs below
        /// it, and the caller gets back the lowest ID on the page to pass as the next beforeId. For
        /// example, with perPage 2 and IDs 9, 7, 5, the first call returns 9 and 7 with
        /// minimumIdReturned 7, and the next call with beforeId 7 returns 5.
        /// </summary>
        public static void ProcessCommentsRequest(DorlavexMaster master, int? dashboardId, int? favouriteId, int beforeId, int perPage, out IEnumerable<Comment> commentsToReturn, out bool isAnotherPage, out int minimumIdReturned, out int allCommentsCount)
        {
            var commentsInOrder = favouriteId.HasValue ?
                master.Favourites.Find(favouriteId).Comments.OrderByDescending(c => c.CreatedOn) :
                master.Dashboards.Find(dashboardId).Comments.OrderByDescending(c => c.CreatedOn);
            // A beforeId of zero or less means start from the newest comment.
            var allCommentsFixButResourceIntensive = 
                beforeId <= 0 ? commentsInOrder : commentsInOrder.Where(c => c.ID < beforeId);
            
            commentsToReturn = allCommentsFixButResourceIntensive.Take(perPage);
            // Counts everything left after the cursor, not just the page. With 3 left and perPage
            // 2, 3 > 2 gives true; with exactly 2 left it gives false, so no further link is sent.
            isAnotherPage = allCommentsFixButResourceIntensive.Count() > commentsToReturn.Count();

            // An empty page reports -1.
            minimumIdReturned = commentsToReturn.Any() ? commentsToReturn.Min(c => c.ID) : -1;
            // The total ignores beforeId, so it stays the same for every page of one parent.
            allCommentsCount = commentsInOrder.Count();
        }

        [HttpDelete]
        [Route("{id}")]
        public void Delete(int id)
        {
            AuthoriseByProfileSettings("Comments");

            var existingComment = master.Comments.Find(id);

            // The parents are read before the comment is removed, so the remaining count can still
            // be taken from them after saving.
            var dashboard = existingComment.Dashboard;
            var favourite = existingComment.Favourite;

            master.Comments.Remove(existingComment);
            master.SaveChanges();

            // Stays 0 when the comment had no parent. If both parents are set, the favourite's
            // count is the one sent.
            int commentCount = 0;
            if (dashboard != null)
            {
                commentCount = dashboard.Comments.Count;
            }

            if (favourite != null)
            {
                commentCount = favourite.Comments.Count;
            }
            AddEnumerableHeaders(commentCount);
        }


        [HttpGet]
        [Route("{id}")]
        public CommentDTO Get(int id)
        {
            AuthoriseByProfileSettings("Comments");

            var commentEntity = master.Comments.Find(id);
            // An unknown ID ends the request with 404 before any mapping.
            if (commentEntity == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.CommentDoesNotExist);
            }

            return CommentEntityToDto(commentEntity);
        }

        [HttpGet]
        public IEnumerable<CommentDTO> GetComments(int dashboardId = 0, int favouriteId = 0, int beforeId = 0, int perPage = 20)
        {
            AuthoriseByProfileSettings("Comments");

            var messages = new HashSet<string>();
            // Exactly one parent must be given. Both zero or both positive is rejected with 400,
            // and the messages are joined with "|".
            if (favouriteId == 0 && dashboardId == 0)
            {
                messages.Add("favouriteId or dashboardId must be provided");
            }
            else if (favouriteId > 0 && dashboardId > 0)
            {
                messages.Add("favouriteId and dashboardId cannot both be provided");
            }

            if (messages.Any())
            {
                ThrowExceptionWithMessage(HttpStatusCode.BadRequest, String.Join("|", messages));
            }

            IEnumerable<Comment> returnedComments;
            bool isAnotherPage;
            int minimumIdReturned, allCommentsCount;
            // A zero favouriteId becomes null, so the helper falls back to dashboardId.
            ProcessCommentsRequest(master, dashboardId, favouriteId > 0 ? favouriteId : (int?)null, beforeId, perPage,
                out returnedComments,
                out isAnotherPage,
                out minimumIdReturned,
                out allCommentsCount);
            if (isAnotherPage)
            {
                AddMoreLinkHeader(minimumIdReturned);
            }
            AddEnumerableHeaders(allCommentsCount);

            // Select is lazy, so each entity is mapped only when the result is enumerated.
            return returnedComments.Select(c => CommentEntityToDto(c));
        }

        [HttpPut]
        [Route("{id}")]
        public CommentDTO Put(int id, [FromBody]CommentDTO model)
        {
            AuthoriseByProfileSettings("Comments");

            // Requests whose content type is not JSON are turned away before the comment is looked
            // up.
            AllowedContentType("application/json");

            var commentEntity = master.Comments.Find(id);
            if (commentEntity == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.CommentDoesNotExist);
            }
            // Only the text and payload change; the creator and creation time stay as stored.
            commentEntity.Text = model.CommentText;
            commentEntity.Payload = model.Payload;
            master.SaveChanges();

            return CommentEntityToDto(commentEntity);
        }
    }

    /// <summary>
    /// Serves the same paging under api/favourites, with the route ID used as the favourite.
    /// </summary>
    [RoutePrefix("api/favourites")]
    public class LegacyFavouritesController : LegacyBaseApiController
    {
        [HttpGet]
        [Route("{id}/comments")]
        [LegacyExceptionFilter]
        public IEnumerable<CommentDTO> GetComments(int id, [FromUri]int beforeId = 0, [FromUri]int perPage = 20)
        {
            AuthoriseByProfileSettings("Comments");

            IEnumerable<Comment> returnedComments;
            bool isAnotherPage;
            int minimumIdReturned, allCommentsCount;
            // Passing null as dashboardId and the route ID as favouriteId selects the favourite
            // branch of the helper.
            CommentsController.ProcessCommentsRequest(master, null, id, beforeId, perPage,
                out returnedComments,
                out isAnotherPage,
                out minimumIdReturned,
                out allCommentsCount);
            if (isAnotherPage)
            {
                AddMoreLinkHeader(minimumIdReturned);
            }
            AddEnumerableHeaders(allCommentsCount);

            return returnedComments.Select(c => CommentsController.CommentEntityToDto(c));
        }

        [Route("{id}/comments")]
        [LegacyExceptionFilter]
        public CommentDTO PostComment(int id, [FromBody]CommentDTO model)
        {
            AuthoriseByProfileSettings("Comments");

            AllowedContentType("application/json");

            var commentEntity = CommentsController.CommentDtoToEntity(model);
            // The creator is always the signed-in user, whatever UserID the client sent.
            commentEntity.CreatedByID = master.User.ID;
            var favourite = master.Favourites.Find(id);
            // The entity is built before this check, but it is only added to master once the
            // favourite exists.
            if (favourite == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, "favourite does not exist");
            }
            commentEntity.Favourite = favourite;

            master.Comments.Add(commentEntity);
            master.SaveChanges();
            // Runs after saving, so the count includes the new comment.
            AddEnumerableHeaders(favourite.Comments.Count);

            return CommentsController.CommentEntityToDto(commentEntity);
        }
    }

    /// <summary>
    /// Serves the same paging and posting under api/dashboards, with the route ID used as the
    /// dashboard.
    /// </summary>
    [RoutePrefix("api/dashboards")]
    public class LegacyDashboardsController : LegacyBaseApiController
    {
        [HttpGet]
        [Route("{id}/comments")]
        [LegacyExceptionFilter]
        public IEnumerable<CommentDTO> GetComments(int id, [FromUri]int beforeId = 0, [FromUri]int perPage = 20)
        {
            AuthoriseByProfileSettings("Comments");

            IEnumerable<Comment> commentsToReturn;
            bool isAnotherPage;
            int minimumIdReturned, allCommentsCount;
            // Passing null as favouriteId makes the helper use the dashboard.
            CommentsController.ProcessCommentsRequest(master, id, null, beforeId, perPage, 
                out commentsToReturn, 
                out isAnotherPage, 
                out minimumIdReturned,
                out allCommentsCount);
            if (isAnotherPage)
            {
                AddMoreLinkHeader(minimumIdReturned);
            }
            AddEnumerableHeaders(allCommentsCount);

            return commentsToReturn.Select(c => CommentsController.CommentEntityToDto(c));
        }

        [Route("{id}/comments")]
        [LegacyExceptionFilter]
        public CommentDTO PostComment(int id, [FromBody]CommentDTO model)
        {
            AuthoriseByProfileSettings("Comments");

            AllowedContentType("application/json");

            var commentEntity = CommentsController.CommentDtoToEntity(model);
            // As with favourites, the signed-in user replaces the UserID from the DTO.
            commentEntity.CreatedByID = master.User.ID;
            var dashboard = master.Dashboards.Find(id);
            if (dashboard == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, "dashboard does not exist");
            }
            commentEntity.Dashboard = dashboard;

            master.Comments.Add(commentEntity);
            master.SaveChanges();
            // The header carries the dashboard's comment count after the new comment is saved.
            AddEnumerableHeaders(dashboard.Comments.Count);

            return CommentsController.CommentEntityToDto(commentEntity);
        }
    }
}
