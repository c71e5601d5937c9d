/*
 * Builds dashboard link templates: the URL of the Dashboard controller's Index action for an id,
 * plus a query-string parameter named by value set to the %% placeholder.
 */
using System.Web.Mvc;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing;

namespace Dorlavex.Models.ProcessedQueryResult
{
    public class DashboardLinkTemplateGenerator : ILinkTemplateGenerator
    {
        public DashboardLinkTemplateGenerator(UrlHelper urlHelper)
        {
            UrlHelper = urlHelper;
        }

        public UrlHelper UrlHelper { get; }

        public string ForIdAndString(int? id, string value)
        {
            return $"{UrlHelper.Action("Index", "Dashboard", new { id })}?{value}=%%";
        }
    }
}
