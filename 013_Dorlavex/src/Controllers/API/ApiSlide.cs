/*
 * Extends Slide with a list of presentation widgets that starts empty rather than null.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API
{
	public class ApiSlide : Slide
	{
		public IEnumerable<PresentationWidget> Widgets { get; set; } = new List<PresentationWidget>();
	}
}
