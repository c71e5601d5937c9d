/*
 * Web API endpoints create, read, update and delete presentation widgets, handing storage to the
 * widget context. Create and Update both run ValidateRequestAndModel first. They then stamp
 * ModifiedOn with the current UTC time before saving, and return the same object. Get and Delete
 * pass the route ID straight through without validation. Validation looks up the database a widget
 * points at in the database repository, and looks up its SlideID in the slide context.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using System;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/presentationWidgets")]
    public class PresentationWidgetsController : BaseApiController
    {
        public PresentationWidgetsController(IPresentationWidgetContext presentationWidgetWidgetContext, ISlideContext slideContext, IDatabaseRepository databaseRepository)
        {
            PresentationWidgetContext = presentationWidgetWidgetContext;
            SlideContext = slideContext;
            DatabaseRepository = databaseRepository;
        }

        private IPresentationWidgetContext PresentationWidgetContext { get; }
        private ISlideContext SlideContext { get; }
        private IDatabaseRepository DatabaseRepository { get; }

        [HttpPost]
        [Route("")]
        public PresentationWidget Create([FromBody] PresentationWidget presentationWidget)
        {
            // No id is passed, so the check that the route ID matches the body ID is skipped for
            // creation.
            ValidateRequestAndModel(presentationWidget);

            // Set on the server, so any ModifiedOn sent by the client is overwritten.
            presentationWidget.ModifiedOn = DateTime.UtcNow;

            PresentationWidgetContext.Create(presentationWidget);

            return presentationWidget;
        }

        [HttpGet]
        [Route("{presentationWidgetId}")]
        public PresentationWidget Get([FromUri] int presentationWidgetId)
        {
            return PresentationWidgetContext.GetByID(presentationWidgetId);
        }

        [HttpPut]
        [Route("{presentationWidgetId}")]
        public PresentationWidget Update([FromUri] int presentationWidgetId, [FromBody] PresentationWidget presentationWidget)
        {
            // Passing the route id makes validation reject a mismatched body; for example, a PUT
            // to api/presentationWidgets/5 with body ID 7 gives BadRequest.
            ValidateRequestAndModel(presentationWidget, presentationWidgetId);

            presentationWidget.ModifiedOn = DateTime.UtcNow;

            PresentationWidgetContext.Update(presentationWidget);

            return presentationWidget;
        }

        [HttpDelete]
        [Route("{presentationWidgetId}")]
        public void Delete([FromUri] int presentationWidgetId)
        {
            PresentationWidgetContext.Delete(presentationWidgetId);
        }

        private void ValidateRequestAndModel(PresentationWidget presentationWidget, int? id = null)
        {
            if (presentationWidget == null) throw new BadRequestException("The request body must contain the PresentationWidget");
            if (id != null && id != presentationWidget.ID) throw new BadRequestException("PresentationWidget IDs do not match");

            // A null DatabaseID skips the lookup; a set DatabaseID must resolve in the repository,
            // or the request fails with NotFound.
            if (presentationWidget.DatabaseID != null && DatabaseRepository.GetByID(presentationWidget.DatabaseID.Value) == null)
                throw new NotFoundException("DATABASE_NOT_FOUND");

            SlideContext.GetByID(presentationWidget.SlideID);
        }
    }
}
