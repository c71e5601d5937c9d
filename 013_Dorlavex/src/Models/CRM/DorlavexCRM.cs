using System;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using Dorlavex.Models.Master;
using Shared.Web.Extensions;

namespace Dorlavex.Models.CRM
{
    // DorlavexCRM
    public class DorlavexCRM : DbContext
    {
        public DorlavexCRM()
            : base("name=DorlavexCRM")
        {
        }

        /// <summary>
        /// The model comes from an existing mapping, so building it code-first is refused.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        //--- Static ---
        private static EntityConnectionStringBuilder EntityConnectionString()
        {
            return new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings["DorlavexCRM"].ConnectionString);
        }

        /// <summary>
        /// In the cloud each organisation has its own CRM database, chosen by request subdomain;
        /// localhost and non-cloud setups use the configured connection.
        /// </summary>
        public static SqlConnectionStringBuilder SqlConnectionString()
        {
            if (Cloudy.Is)
            {
                var subdomain = new HttpContextWrapper(HttpContext.Current).Subdomain();
                if (subdomain.ToLower() != "localhost")
                {
                    var org = Cloudy.GetOrganisation(subdomain);
                    if (org == null)
                        throw new Exception("No organisation for subdomain.");
                    return new SqlConnectionStringBuilder(org.CRMConnectionString);
                }
            }

            return new SqlConnectionStringBuilder(EntityConnectionString().ProviderConnectionString);
        }
    }
}
