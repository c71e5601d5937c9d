/*
 * Adds four global MVC filters in a fixed order at startup. The security-headers filter gets a
 * delegate, so the feature-flag repository is fetched from the current resolver whenever the
 * delegate runs.
 */
using System.Web.Mvc;
using Dorlavex.Master.Repositories;
using Dorlavex.Security.Filters;
using Shared.Web.ActionFilters;

namespace Dorlavex.App_Start
{
	public static class Filters
	{
		public static void Start()
		{
			GlobalFilters.Filters.Add(new LanguageFilterAttribute());
			GlobalFilters.Filters.Add(new ServerNameFilterAttribute());
			GlobalFilters.Filters.Add(new SubdomainValidationFilterAttribute());
			GlobalFilters.Filters.Add(new SecurityHeadersFilterAttribute(() => DependencyResolver.Current.GetService<IFeatureFlagRepository>()));
		}
	}
}
