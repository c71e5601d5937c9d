/*
 * Web API endpoints manage presentations and list their slides, optionally with each slide's
 * widgets attached. Create and Update stamp audit fields from the current user and the UTC clock
 * before calling the presentation context, so client-supplied values for those fields are
 * overwritten. Create also makes the caller the owner. Slide listing reads from the slide context
 * and, when asked, pulls widgets for each slide from the widget context.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/presentations")]
    public class PresentationsController : BaseApiController
    {
        public PresentationsController(IPresentationContext presentationContext, ISlideContext slideContext, IPresentationWidgetContext presentationWidgetContext)
        {
            PresentationContext = presentationContext;
            SlideContext = slideContext;
            PresentationWidgetContext = presentationWidgetContext;
        }

        private IPresentationContext PresentationContext { get; }
        private ISlideContext SlideContext { get; }
        private IPresentationWidgetContext PresentationWidgetContext { get; }

        [HttpPost]
        [Route("")]
        public Presentation Create([FromBody] Presentation presentation)
        {
            if (presentation == null) throw new BadRequestException("The request body must contain the Presentation");

            // The owner and the last modifier are both set to the authenticated user, whatever the
            // body said.
            presentation.OwnerID = AppContext.Master.User.ID;
            presentation.ModifiedByID = AppContext.Master.User.ID;
            presentation.ModifiedOn = DateTime.UtcNow;

            PresentationContext.Create(presentation);

            return presentation;
        }

        [HttpPut]
        [Route("{presentationId}")]
        public Presentation Update([FromUri] int presentationId, [FromBody] Presentation presentation)
        {
            if (presentation == null) throw new BadRequestException("The request body must contain the Presentation");
            // The route ID and body ID must agree; for example, a PUT to api/presentations/3 with
            // ID 4 is rejected before anything is saved.
            if (presentationId != presentation.ID) throw new BadRequestException("Presentation ID does not match");

            // Only the modifier and the time are stamped here; OwnerID is left as it arrives in
            // the body.
            presentation.ModifiedByID = AppContext.Master.User.ID;
            presentation.ModifiedOn = DateTime.UtcNow;

            PresentationContext.Update(presentation);

            return presentation;
        }

        [HttpGet]
        [Route("user")]
        public IEnumerable<Presentation> Get()
        {
            // Returns only the current user's presentations; the literal "user" segment is a
            // separate route from the presentation ID route.
            return PresentationContext.GetAllForUser(AppContext.Master.User.ID);
        }

        [HttpGet]
        [Route("{presentationId}")]
        public Presentation Get([FromUri] int presentationId)
        {
            return PresentationContext.GetByID(presentationId);
        }

        [HttpGet]
        [Route("{presentationId}/slides")]
        public IEnumerable<Slide> GetAllForPresentation([FromUri] int presentationId, [FromUri] bool includeWidgets = false)
        {
            var slides = SlideContext.GetAllForPresentation(presentationId);

            // Without widgets, slides come back in the order the context returns them; with
            // widgets, they are sorted by Position first.
            if (includeWidgets)
            {
                // Select is deferred, so GetAllForSlide runs once per slide only when the result
                // is enumerated, which is after this method returns rather than inside it.
                slides = slides.OrderBy(s => s.Position)
                    .Select(s =>
                    {
                        var widgets = PresentationWidgetContext.GetAllForSlide(s.ID);

                        // Use ApiSlide to add the widgets to a slide
                        var apiSlide = new ApiSlide();
                        apiSlide.CopyProperties(s);

                        apiSlide.Widgets = widgets;

                        return apiSlide;
                    });
            }

            return slides;
        }

        [HttpDelete]
        [Route("{presentationId}")]
        public void Delete([FromUri] int presentationId)
        {
            PresentationContext.Delete(presentationId);
        }
    }
}
