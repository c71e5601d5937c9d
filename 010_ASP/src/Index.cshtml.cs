namespace ASP
{
    using System.Web.Mvc;
    using System.Web;
    using Shared.Web.Extensions;
    using Newtonsoft.Json;
    using Dorlavex.Database.Metadata;
    using Dorlavex.Extensions;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.Query;
    using Dorlavex.Queries.Models;
    
    /// <summary>
    /// Page class behind the database administration view; its model is the single Database being
    /// administered.
    /// </summary>
    public class _Page_Areas_Administration_Views_Database_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.Master.Database>
    {
        public _Page_Areas_Administration_Views_Database_Index_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                // The explicit cast throws InvalidCastException if the running application
                // instance is not global_asax; a null instance is returned as null.
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
    }
}
