/*
 * Web API endpoints under api/slides create, update, delete and read slides, and list the
 * presentation widgets on one slide. Each action hands its work straight to one of three contexts,
 * which arrive through the constructor and are not changed afterwards. Create and Update look up
 * the slide's presentation before they write anything.
 */
using System.Collections.Generic;
using System.Web.Http;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/slides")]
	public class SlidesController : BaseApiController
	{
		private IPresentationContext PresentationContext { get; }
		private ISlideContext SlideContext { get; }
		private IPresentationWidgetContext PresentationWidgetContext { get; }

		public SlidesController(IPresentationContext presentationContext, ISlideContext slideContext,
			IPresentationWidgetContext presentationWidgetContext)
		{
			this.PresentationContext = presentationContext;
			this.SlideContext = slideContext;
			this.PresentationWidgetContext = presentationWidgetContext;
		}

		[HttpPost]
		[Route("")]
		public Slide Create([FromBody] Slide slide)
		{
			if (slide == null)
			{
				throw new BadRequestException("The request body must contain the Slide");
			}

			// The lookup's result is discarded and the call runs only for its effect, so an
			// exception from it stops the create before SlideContext.Create is reached.
			PresentationContext.GetByID(slide.PresentationID);
			SlideContext.Create(slide);
			// Returns the same instance that was handed to Create, not a fresh read.
			return slide;
		}

		[HttpPut]
		[Route("{slideId}")]
		public Slide Update([FromUri] int slideId, [FromBody] Slide slide)
		{
			if (slide == null)
			{
				throw new BadRequestException("The request body must contain the Slide");
			}

			// The route ID must equal the body's ID. A PUT to api/slides/5 with a body ID of 7 is
			// rejected before anything is read or written.
			if (slideId != slide.ID)
			{
				throw new BadRequestException("Slide IDs do not match");
			}

			PresentationContext.GetByID(slide.PresentationID);
			SlideContext.Update(slide);
			return slide;
		}

		[HttpDelete]
		[Route("{slideId}")]
		public void Delete([FromUri] int slideId)
		{
			SlideContext.Delete(slideId);
		}

		[HttpGet]
		[Route("{slideId}")]
		public Slide Get([FromUri] int slideId)
		{
			return this.SlideContext.GetByID(slideId);
		}

		[HttpGet]
		[Route("{slideId}/presentationWidgets")]
		public IEnumerable<PresentationWidget> GetAllForSlide([FromUri] int slideId)
		{
			return PresentationWidgetContext.GetAllForSlide(slideId);
		}
	}
}
