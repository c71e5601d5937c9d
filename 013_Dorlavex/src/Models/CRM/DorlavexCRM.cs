using System;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using Dorlavex.CRM.Entities;
using Dorlavex.Models.Master;
using Shared.Web.Extensions;

namespace Dorlavex.Models.CRM
{
    /// <summary>
    /// The request's context over the CRM pick-list tables (the CRM database is created by its own
    /// script, never by Entity Framework).
    /// </summary>
    public class DorlavexCRM : DbContext
    {
        static DorlavexCRM()
        {
            System.Data.Entity.Database.SetInitializer<DorlavexCRM>(null);
        }

        public DorlavexCRM(string sqlConnectionString)
            : base(new SqlConnection(sqlConnectionString), true)
        {
        }

        public virtual DbSet<EFContact> Contacts { get; set; }
        public virtual DbSet<EFActivity_CallType> CallTypes { get; set; }
        public virtual DbSet<EFContact_ContactMethod> ContactMethods { get; set; }
        public virtual DbSet<EFContact_JobTitle> JobTitles { get; set; }
        public virtual DbSet<EFContact_PaymentStatus> PaymentStatus { get; set; }
        public virtual DbSet<EFActivity_Status> Status { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Only the contact rows themselves are read here; their relationships are mapped by
            // 040's CRMEntities.
            var contact = modelBuilder.Entity<EFContact>().ToTable("Contact", "dbo");
            contact.Ignore(c => c.Parent);
            contact.Ignore(c => c.Children);
            contact.Ignore(c => c.Activities);
            contact.Ignore(c => c.Attendees);
            modelBuilder.Entity<EFActivity_CallType>().ToTable("Activity_CallType", "dbo");
            modelBuilder.Entity<EFActivity_Status>().ToTable("Activity_Status", "dbo");
            modelBuilder.Entity<EFContact_ContactMethod>().ToTable("Contact_ContactMethod", "dbo");
            modelBuilder.Entity<EFContact_JobTitle>().ToTable("Contact_JobTitle", "dbo");
            modelBuilder.Entity<EFContact_PaymentStatus>().ToTable("Contact_PaymentStatus", "dbo");
        }

        /// <summary>
        /// One context is shared per request through HttpContext.Items; BaseController disposes it
        /// at the end of the request.
        /// </summary>
        public static DorlavexCRM Instance(HttpContextBase httpContext)
        {
            if (httpContext.Items.Contains("DorlavexCRM"))
                return (DorlavexCRM)httpContext.Items["DorlavexCRM"];

            var context = new DorlavexCRM(SqlConnectionString().ToString());
            httpContext.Items["DorlavexCRM"] = context;
            return context;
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
