/*
 * Cell comment endpoints that pass work to the injected ICellCommentService. Create resolves the
 * database's name from its id, then passes the cached metadata for that name together with the
 * current user and the posted query. Update and delete take only the comment. An
 * administrator-only action regenerates comments over the whole metadata cache.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.CellComments;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using System.Net.Http;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/databases/{databaseID}/cellcomment")]
    public class CellCommentController : BaseApiController
    {
        private ICellCommentService CellCommentService { get; }

        private IDatabaseRepository DatabaseRepository { get; }

        public CellCommentController(ICellCommentService cellCommentService, IDatabaseRepository databaseRepository)
        {
            CellCommentService = cellCommentService;
            DatabaseRepository = databaseRepository;
        }

        [HttpPost, Route("")]
        public CellCommentDto Create(int databaseID, CellCommentCreateCommand request)
        {
            // The metadata cache is keyed by database name, so the id from the route is first
            // resolved to a name.
            var database = DatabaseRepository.GetByID(databaseID).Name;
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database);

            return CellCommentService.Create(
                AppContext.Master.User,
                databaseID,
                databaseMetadata,
                request.QueryXml,
                request.CellComment);
        }

        [HttpPut, Route("")]
        public CellCommentDto Update(CellCommentDto model)
        {
            // The URL still needs the {databaseID} segment of the route prefix, but this action
            // and Delete ignore its value.
            return CellCommentService.Update(model);
        }

        [HttpDelete, Route("{id}")]
        public void Delete(int id)
        {
            CellCommentService.Delete(id);
        }

        /// <summary>
        /// The ~/ route bypasses the controller prefix, so this path carries no database id.
        /// </summary>
        [HttpGet, Route("~/api/cellComment/regenerate")]
        public IHttpActionResult Regenerate()
        {
            // Non-administrators get 401 Unauthorized and nothing is regenerated.
            if (!AppContext.Master.User.IsAdministrator)
            {
                return Unauthorized();
            }

            CellCommentService.Regenerate(AppContext.Cache.DatabaseMetadataCache);
            return Ok();
        }
    }

    public class CellCommentCreateCommand
    {
        public QueryXml QueryXml { get; set; }

        public CellCommentDto CellComment { get; set; }
    }

    public class CommentDTO
    {
        public string CommentText { get; set; }

        public System.DateTime CreationDateTime { get; set; }

        public int ID { get; set; }

        public string Payload { get; set; }

        /// <summary>
        /// The attribute sends this int through GlobalIdentifierConverter for UserId whenever it is
        /// read from or written to JSON.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Dorlavex.Identity.GlobalIdentifierConverter<Dorlavex.Identity.UserId>))]
        public int UserID { get; set; }
    }
}
