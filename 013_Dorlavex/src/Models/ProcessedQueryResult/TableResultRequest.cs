/*
 * Carries everything one table-result conversion needs: the query and its result, the database,
 * the user context, request options and shared services. Services and QueryFlags are fixed at
 * construction. The AppContext constructor derives the flags from the licence settings and the
 * feature flag repository, while the other constructor lets callers supply both. A null UrlHelper
 * marks a request outside the normal web flow.
 */
using System.Web.Mvc;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Dorlavex.Query;

namespace Dorlavex.Models.ProcessedQueryResult
{
    public class TableResultRequest
    {
        public TableResultRequest(AppContext appContext)
        {
            this.Services = ServicesContainer.FromAppContext(appContext);
            QueryFlags = QueryContext.GetQueryFlags(appContext.Master.LicenceSettings, appContext.Master.FeatureFlagRepository);
        }

        public TableResultRequest(ServicesContainer services, IQueryFlags flags)
        {
            this.Services = services;
            QueryFlags = flags;
        }

        public int? DashboardLinkID { get; set; }
        public string DashboardLinkName { get; set; }
        public Models.Master.Database Database { get; set; }
        public DorlavexMaster Master { get; set; }
        public bool PopulateRawValues { get; set; }
        public bool IsExport { get; set; }
        public Query.QueryResult QueryResult { get; set; }
        public QueryXml QueryXml { get; set; }
        public ServicesContainer Services { get; }
        public TableRequest TableRequest { get; set; }
        public UrlHelper UrlHelper { get; set; }
        public IQueryFlags QueryFlags { get; }
    }
}
