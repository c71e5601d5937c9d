/*
 * Builds the Entity Framework 6 context for a CRM database: the static constructor switches off
 * database initialisation, the instance constructor turns either kind of connection string into a
 * SqlConnection the context owns, and OnModelCreating hands the model builder to Map. Map names
 * each table, renames the columns whose property names differ, and declares the foreign keys and
 * their cascade rules.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// The Entity Framework context over a CRM database, mapped code first onto the tables that
    /// Sql/DorlavexCRM.sql creates. The database is created and upgraded by that script
    /// (CRMContext.CreateOrUpdateCRMDatabase), never by Entity Framework.
    /// </summary>
    public class CRMEntities : DbContext
    {
        /// <summary>
        /// Runs once before the first context is made; with a null initializer EF also skips
        /// checking the model against the database, so a mismatch only shows when a query reaches a
        /// missing table or column.
        /// </summary>
        static CRMEntities()
        {
            Database.SetInitializer<CRMEntities>(null);
        }

        /// <summary>
        /// Takes either a plain SQL Server connection string or an entity connection string
        /// (metadata=...;provider=...;provider connection string=...), of which only the provider
        /// connection string is used: the model is built from the classes, not from metadata.
        /// </summary>
        public CRMEntities(string connectionString)
            : base(CreateConnection(connectionString), true)
        {
        }

        /// <summary>
        /// Lookup types such as EFActivity_Status and EFContact_JobTitle have no set here, yet stay
        /// in the model because Map registers them.
        /// </summary>
        public DbSet<EFActivity> EFActivities { get; set; }
        public DbSet<EFActivity_Type> EFActivity_Types { get; set; }
        public DbSet<EFAttachment> EFAttachments { get; set; }
        public DbSet<EFAttendee> EFAttendees { get; set; }
        public DbSet<EFCampaign> EFCampaigns { get; set; }
        public DbSet<EFContact> EFContacts { get; set; }
        public DbSet<EFCustomField> EFCustomFields { get; set; }
        public DbSet<EFCustomisation> EFCustomisations { get; set; }
        public DbSet<EFLogUpdate> EFLogUpdates { get; set; }
        public DbSet<EFMappedItem> EFMappedItems { get; set; }
        public DbSet<EFPropertyMapping> EFPropertyMappings { get; set; }
        public DbSet<EFUpdate> EFUpdates { get; set; }
        public DbSet<EFUserMapping> EFUserMappings { get; set; }

        /// <summary>
        /// A string not starting with "metadata=" (leading whitespace ignored, any case) passes
        /// through unchanged, e.g. "Server=x;Database=y"; a null one reaches SqlConnection as it
        /// is.
        /// </summary>
        private static DbConnection CreateConnection(string connectionString)
        {
            if (connectionString != null && connectionString.TrimStart().StartsWith("metadata=", System.StringComparison.OrdinalIgnoreCase))
            {
                connectionString = new EntityConnectionStringBuilder(connectionString).ProviderConnectionString;
            }

            // The base constructor is told the context owns this connection, so disposing the
            // context disposes it as well.
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// EF6 builds the model once per context type and caches it, so Map runs on the first use,
        /// not on every new context.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Map(modelBuilder);
        }

        /// <summary>
        /// Table names, renamed columns and relationships of the CRM database.
        /// </summary>
        internal static void Map(DbModelBuilder modelBuilder)
        {
            // Without explicit names EF would look for pluralised class names, e.g. EFActivity in
            // a table called EFActivities.
            modelBuilder.Entity<EFActivity>().ToTable("Activity", "dbo");
            modelBuilder.Entity<EFActivity_CallType>().ToTable("Activity_CallType", "dbo");
            modelBuilder.Entity<EFActivity_Status>().ToTable("Activity_Status", "dbo");
            modelBuilder.Entity<EFActivity_Type>().ToTable("Activity_Type", "dbo");
            modelBuilder.Entity<EFAttachment>().ToTable("Attachment", "dbo");
            modelBuilder.Entity<EFAttendee>().ToTable("Attendee", "dbo");
            modelBuilder.Entity<EFCampaign>().ToTable("Campaign", "dbo");
            modelBuilder.Entity<EFContact>().ToTable("Contact", "dbo");
            modelBuilder.Entity<EFContact_ContactMethod>().ToTable("Contact_ContactMethod", "dbo");
            modelBuilder.Entity<EFContact_JobTitle>().ToTable("Contact_JobTitle", "dbo");
            modelBuilder.Entity<EFContact_PaymentStatus>().ToTable("Contact_PaymentStatus", "dbo");
            modelBuilder.Entity<EFLogUpdate>().ToTable("LogUpdate", "dbo");
            modelBuilder.Entity<EFMappedItem>().ToTable("MappedItem", "dbo");
            modelBuilder.Entity<EFPropertyMapping>().ToTable("PropertyMapping", "dbo");
            modelBuilder.Entity<EFUpdate>().ToTable("Update", "dbo");
            modelBuilder.Entity<EFUserMapping>().ToTable("UserMapping", "dbo");

            // The custom table and column definitions keep the names the custom view SQL reads.
            var customisation = modelBuilder.Entity<EFCustomisation>().ToTable("CustomTable", "dbo");
            // Only the custom table and column types rename columns; the other entities keep
            // property names as column names.
            customisation.Property(c => c.Name).HasColumnName("Title");

            var customField = modelBuilder.Entity<EFCustomField>().ToTable("CustomColumn", "dbo");
            customField.Property(f => f.Name).HasColumnName("Title");
            customField.Property(f => f.CustomisationID).HasColumnName("TableID");
            // A required key: every field must belong to a customisation, and removing a
            // customisation through EF removes its fields too.
            customField.HasRequired(f => f.Customisation)
                .WithMany(c => c.CustomFields)
                .HasForeignKey(f => f.CustomisationID)
                .WillCascadeOnDelete(true);

            var contact = modelBuilder.Entity<EFContact>();
            // Self-reference without cascade: removing an account does not remove its contacts
            // through this relationship.
            contact.HasOptional(c => c.Parent)
                .WithMany(c => c.Children)
                .HasForeignKey(c => c.ParentID)
                .WillCascadeOnDelete(false);
            // No navigation back to the contact, so EFActivity only has ParentID; removing a
            // contact through EF removes its activities, whereas AccountContext.SetIsDeleted only
            // flags them.
            contact.HasMany(c => c.Activities)
                .WithOptional()
                .HasForeignKey(a => a.ParentID)
                .WillCascadeOnDelete(true);
            // Attendees are not removed with their contact.
            contact.HasMany(c => c.Attendees)
                .WithOptional()
                .HasForeignKey(a => a.ContactID)
                .WillCascadeOnDelete(false);

            // Log entries are removed with their update.
            modelBuilder.Entity<EFLogUpdate>()
                .HasRequired(l => l.Update)
                .WithMany(u => u.LogUpdates)
                .HasForeignKey(l => l.UpdateID)
                .WillCascadeOnDelete(true);

            // Property mappings are removed with their mapped item.
            modelBuilder.Entity<EFPropertyMapping>()
                .HasRequired(p => p.MappedItem)
                .WithMany(m => m.PropertyMappings)
                .HasForeignKey(p => p.MappedItemID)
                .WillCascadeOnDelete(true);
        }
    }
}
