/*
 * Builds a light page model. The factory keeps a UrlHelper and fills in the entry bundle, title,
 * dynamic logo and home URL from the app context and the current request.
 */
using Dorlavex.Identity;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Dorlavex.ViewModels
{
	public class StandardViewModel2
	{
		public Area Area { get; set; }
		public string DynamicLogo { get; set; }
		public string EntryPointBundle { get; internal set; }
		public string DorlavexURL { get; set; }
		public string Title { get; set; }
		public Dictionary<string, object> KeyValues { get; set; } = new Dictionary<string, object>();
	}

	public class StandardViewModel2Factory
	{
		private UrlHelper urlHelper;

		public StandardViewModel2Factory(UrlHelper urlHelper)
		{
			this.urlHelper = urlHelper;
		}

		public StandardViewModel2 CreateStandardViewModel2(AppContext appContext, string entryPointBundle, string title)
		{
			// Area and KeyValues are not set here, so Area keeps its default value and KeyValues
			// stays an empty dictionary. The home URL is generated with an IgnoreFS route value.
			return new StandardViewModel2
			{
				EntryPointBundle = entryPointBundle,
				Title = title,
				DynamicLogo = appContext.GetDynamicLogo(HttpContext.Current),
				DorlavexURL = urlHelper.Action("Index", "Home", new { IgnoreFS = "" })
			};
		}
	}
}
