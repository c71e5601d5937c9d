/*
 * Acts as the per-user entry point to CRM data: it holds the user and connection string, checks
 * access when constructed, and lazily builds one Entity Framework context, one plain SqlConnection
 * and a set of feature contexts that each receive this instance. The feature contexts therefore
 * share the same Entities and SqlConnection, and none of them is created until its property is
 * first read. Authorisation helpers throw NotAuthorisedException or NotAuthenticatedException
 * rather than returning flags. A static method installs or updates the database schema from an
 * embedded script. Dispose closes only the connections that were actually opened.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Contexts;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using System.Data.Entity.Core.EntityClient;
using System.Resources;
using System.Data.SqlClient;
using System.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using SqlExtensions = Shared.Extensions.SqlExtensions;

namespace Dorlavex.CRM
{
    /// <summary>
    /// Provides context and handles security for CRM data and related functions.
    /// </summary>
    public class CRMContext : IDisposable
    {
        /// <summary>
        /// Entity Framework metadata and provider part of the connection string; the server and
        /// database part is filled in from ConnectionString in CreateCRMEntities.
        /// </summary>
        private const string CRM_ENTITY_CONNECTION_STRING = "metadata=res://*/Entities.CRMEntities.csdl|res://*/Entities.CRMEntities.ssdl|res://*/Entities.CRMEntities.msl;provider=System.Data.SqlClient";

        /// <summary>
        /// Evaluates the caller-supplied lazy list on first read; later reads return the same
        /// cached sequence.
        /// </summary>
        public IEnumerable<CRMOwner> Owners => LazyOwners.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CRMContext"/> class.
        /// </summary>
        public CRMContext(string crmConnectionString, CRMUser user, Lazy<IEnumerable<CRMOwner>> lazyOwners, bool skipInitialAuth = false)
        {
            ConnectionString = crmConnectionString;
            User = user;

            // Authorisation runs before any lazy field is assigned, so a rejected user gets no
            // usable instance. A null user without skipInitialAuth also ends in
            // NotAuthorisedException, because the null dereferences inside both checks are
            // swallowed by AuthoriseAccessOrAdmin's catch blocks.
            if (!skipInitialAuth)
            {
                AuthoriseAccessOrAdmin();
            }

            // Lazy<T> created this way uses ExecutionAndPublication, so concurrent first reads
            // build only one instance; an exception thrown by the factory is cached and rethrown
            // on every later read.
            LazyEntities = new Lazy<CRMEntities>(CreateCRMEntities);
            LazySqlConnection = new Lazy<SqlConnection>(CreateSqlConnection);
            LazyOwners = lazyOwners;
            // Each feature context gets this instance, so it reaches the shared Entities,
            // SqlConnection and User through it.
            LazyAccounts = new Lazy<AccountContext>(() => new AccountContext(this));
            LazyAttachments = new Lazy<AttachmentContext>(() => new AttachmentContext(this));
            LazyAttendees = new Lazy<AttendeeContext>(() => new AttendeeContext(this));
            LazyActivities = new Lazy<ActivityContext>(() => new ActivityContext(this));
            LazyActivityCallTypes = new Lazy<ActivityCallTypeContext>(() => new ActivityCallTypeContext(this));
            LazyActivityStatuses = new Lazy<ActivityStatusContext>(() => new ActivityStatusContext(this));
            LazyActivityTypes = new Lazy<ActivityTypeContext>(() => new ActivityTypeContext(this));
            LazyCampaigns = new Lazy<CampaignContext>(() => new CampaignContext(this));
            LazyContacts = new Lazy<ContactContext>(() => new ContactContext(this));
            LazyContactMethods = new Lazy<ContactMethodContext>(() => new ContactMethodContext(this));
            LazyCustomFields = new Lazy<CustomFieldContext>(() => new CustomFieldContext(this));
            LazyCustomisations = new Lazy<CustomisationContext>(() => new CustomisationContext(this));
            LazyDeleted = new Lazy<DeletedContext>(() => new DeletedContext(this));
            LazyEFContactHelper = new Lazy<EFContactHelper>(() => new EFContactHelper(this));
            LazyLogUpdates = new Lazy<LogUpdateContext>(() => new LogUpdateContext(this));
            LazyLeads = new Lazy<LeadContext>(() => new LeadContext(this));
            LazyPaymentStatuses = new Lazy<PaymentStatusContext>(() => new PaymentStatusContext(this));
            LazyJobTitles = new Lazy<JobTitleContext>(() => new JobTitleContext(this));
            LazyUpdates = new Lazy<UpdateContext>(() => new UpdateContext(this));
            LazyUserMappings = new Lazy<UserMappingContext>(() => new UserMappingContext(this));
            LazyMappedItems = new Lazy<MappedItemContext>(() => new MappedItemContext(this));
            LazyPropertyMappings = new Lazy<PropertyMappingContext>(() => new PropertyMappingContext(this));
        }

        /// <summary>
        /// Feature contexts and the owners list are not disposed here; only the two
        /// connection-holding objects are.
        /// </summary>
        public void Dispose()
        {
            // Checking IsValueCreated avoids opening a connection merely to dispose it.
            if (LazySqlConnection.IsValueCreated)
            {
                LazySqlConnection.Value?.Dispose();
            }

            if (LazyEntities.IsValueCreated)
            {
                LazyEntities.Value?.Dispose();
            }
        }

        #region Private

        public Lazy<IEnumerable<CRMOwner>> LazyOwners { get; }
        private Lazy<CRMEntities> LazyEntities { get; }
        private Lazy<SqlConnection> LazySqlConnection { get; }
        /// <summary>
        /// Set only in the constructor; both connection factories read it.
        /// </summary>
        internal string ConnectionString { get; private set; }

        internal CRMEntities Entities => LazyEntities.Value;
        internal SqlConnection SqlConnection => LazySqlConnection.Value;

        #endregion

        #region Create lazy EF context

        /// <summary>
        /// Opens the underlying connection eagerly, so a bad server or credentials surface on the
        /// first read of Entities instead of at the first query.
        /// </summary>
        private CRMEntities CreateCRMEntities()
        {
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new Exception("Invalid CRM connection string.");
            }

            var connectionStringBuilder = new EntityConnectionStringBuilder(CRM_ENTITY_CONNECTION_STRING)
            {
                ProviderConnectionString = this.ConnectionString
            };

            CRMEntities entities = new CRMEntities(connectionStringBuilder.ConnectionString);
            entities.Database.Connection.Open();

            return entities;
        }

        #endregion

        #region Create lazy SqlConnection

        /// <summary>
        /// Opens a second connection to the same database, separate from the one inside Entities.
        /// Unlike CreateCRMEntities, it does not reject a blank connection string before use.
        /// </summary>
        private SqlConnection CreateSqlConnection()
        {
            SqlConnection sqlConnection = new SqlConnection(this.ConnectionString);
            sqlConnection.Open();
            return sqlConnection;
        }

        #endregion

        #region Contexts

        public AccountContext Accounts => LazyAccounts.Value;
        public ActivityContext Activities => LazyActivities.Value;
        public ActivityCallTypeContext ActivityCallTypes => LazyActivityCallTypes.Value;
        public ActivityStatusContext ActivityStatuses => LazyActivityStatuses.Value;
        public ActivityTypeContext ActivityTypes => LazyActivityTypes.Value;
        public AttachmentContext Attachments => LazyAttachments.Value;
        public AttendeeContext Attendees => LazyAttendees.Value;
        public CampaignContext Campaigns => LazyCampaigns.Value;
        public ContactMethodContext ContactMethods => LazyContactMethods.Value;
        public ContactContext Contacts => LazyContacts.Value;
        public CustomFieldContext CustomFields => LazyCustomFields.Value;
        public CustomisationContext Customisations => LazyCustomisations.Value;
        public DeletedContext Deleted => LazyDeleted.Value;
        public EFContactHelper EFContactHelper => LazyEFContactHelper.Value;
        public JobTitleContext JobTitles => LazyJobTitles.Value;
        public LeadContext Leads => LazyLeads.Value;
        public LogUpdateContext LogUpdates => LazyLogUpdates.Value;
        public MappedItemContext MappedItems => LazyMappedItems.Value;
        public PaymentStatusContext PaymentStatuses => LazyPaymentStatuses.Value;
        public PropertyMappingContext PropertyMappings => LazyPropertyMappings.Value;
        public UpdateContext Updates => LazyUpdates.Value;
        public UserMappingContext UserMappings => LazyUserMappings.Value;

        private Lazy<AccountContext> LazyAccounts { get; }
        private Lazy<ActivityContext> LazyActivities { get; }
        private Lazy<ActivityCallTypeContext> LazyActivityCallTypes { get; }
        private Lazy<ActivityStatusContext> LazyActivityStatuses { get; }
        private Lazy<ActivityTypeContext> LazyActivityTypes { get; }
        private Lazy<AttachmentContext> LazyAttachments { get; }
        private Lazy<AttendeeContext> LazyAttendees { get; }
        private Lazy<CampaignContext> LazyCampaigns { get; }
        private Lazy<ContactMethodContext> LazyContactMethods { get; }
        private Lazy<ContactContext> LazyContacts { get; }
        private Lazy<CustomFieldContext> LazyCustomFields { get; }
        private Lazy<CustomisationContext> LazyCustomisations { get; }
        private Lazy<DeletedContext> LazyDeleted { get; }
        private Lazy<EFContactHelper> LazyEFContactHelper { get; }
        private Lazy<JobTitleContext> LazyJobTitles { get; }
        private Lazy<LeadContext> LazyLeads { get; }
        private Lazy<LogUpdateContext> LazyLogUpdates { get; }
        private Lazy<MappedItemContext> LazyMappedItems { get; }
        private Lazy<PaymentStatusContext> LazyPaymentStatuses { get; }
        private Lazy<PropertyMappingContext> LazyPropertyMappings { get; }
        private Lazy<UpdateContext> LazyUpdates { get; }
        private Lazy<UserMappingContext> LazyUserMappings { get; }

        #endregion

        #region SQL

        /// <summary>
        /// Static and runs no authorisation check; it uses its own connection, which the using
        /// block disposes after the script completes or throws.
        /// </summary>
        public static void CreateOrUpdateCRMDatabase(string sqlConnectionString, string crmDatabaseName, string masterDatabaseName)
        {
            using (var sqlConnection = new SqlConnection(sqlConnectionString))
            {
                sqlConnection.Open();
                // The script is written against fixed database names. Both are swapped by plain
                // text replacement, so every occurrence of either name in the script changes,
                // including those inside comments or strings. The replacement order matters:
                // replacing "DorlavexCRM" first cannot affect "DorlavexMaster", since neither name
                // contains the other.
                string sql = Sql.DorlavexCRM
                    .Replace("DorlavexCRM", crmDatabaseName)
                    .Replace("DorlavexMaster", masterDatabaseName);

                // The third argument, 300, is passed through unchanged to the shared script
                // helper.
                SqlExtensions.Script(sqlConnection, sql, 300);
            }
        }

        #endregion

        #region Authorisation

        /// <summary>
        /// Gets the current user as set in this context.
        /// </summary>
        internal CRMUser User { get; private set; }

        /// <summary>
        /// Throws an exception if the current user is not authorized to access CRM.
        /// </summary>
        public void AuthoriseAccess()
        {
            // Both conditions are required: the DorlavexCRM profile setting must be true and the
            // user must hold a CRM licence. Super users are not exempt here.
            if (!IsAuthorised("DorlavexCRM")) throw new NotAuthorisedException();

            if (!User.CRMLicence) throw new NotAuthorisedException();
        }

        /// <summary>
        /// Throws an exception if the current user is not authorized to administer CRM.
        /// </summary>
        public void AuthoriseAdministrator()
        {
            // A super user passes without any profile settings; otherwise both administration
            // settings must be true.
            if (User.IsSuperUser) return;

            if (IsAuthorised("Administration") && IsAuthorised("Administration_DorlavexCRM")) return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Reassigns records tied to a deleted user. Contacts and campaigns the user owned become
        /// unowned and are stamped as modified now by the current user. Owned activities, and every
        /// created-by or modified-by reference across contacts, activities, campaigns and
        /// attachments, move to superUserID.
        /// </summary>
        public void TransferEntitiesFromDeletedUserToCurrentUserOrSuperUser(int deletedUserID, int superUserID)
        {
            // ToList materialises each query before the loop mutates tracked entities, so changes
            // in one loop are visible to later loops through Entity Framework's identity map.
            foreach (var item in Entities.EFContacts.Where(c => c.OwnerID.HasValue && c.OwnerID.Value == deletedUserID).ToList())
            {
                item.OwnerID = null;
                item.ModifiedByID = User.ID;
                item.ModifiedOn = DateTime.UtcNow;
            }

            foreach (var item in Entities.EFContacts.Where(c => c.CreatedByID == deletedUserID).ToList())
            {
                item.CreatedByID = superUserID;
            }

            // The database filter sees stored values, but the returned objects are the tracked
            // instances already changed above. Example: a contact owned and last modified by user
            // 7, with current user 3 and super user 1, gets ModifiedByID 3 in the owner loop. The
            // database query still returns it, but the in-memory filter drops it, so it keeps 3
            // instead of becoming 1.
            foreach (var item in Entities.EFContacts.Where(c => c.ModifiedByID == deletedUserID).ToList().Where(c => c.ModifiedByID == deletedUserID))
            {
                item.ModifiedByID = superUserID;
            }

            // Activities are reassigned rather than cleared, and their modified stamp is left
            // untouched.
            foreach (var item in Entities.EFActivities.Where(a => a.OwnerID == deletedUserID).ToList())
            {
                item.OwnerID = superUserID;
            }

            foreach (var item in Entities.EFActivities.Where(a => a.CreatedByID == deletedUserID).ToList())
            {
                item.CreatedByID = superUserID;
            }

            foreach (var item in Entities.EFActivities.Where(a => a.ModifiedByID == deletedUserID).ToList())
            {
                item.ModifiedByID = superUserID;
            }

            foreach (var item in Entities.EFCampaigns.Where(c => c.OwnerID.HasValue && c.OwnerID.Value == deletedUserID).ToList())
            {
                item.OwnerID = null;
                item.ModifiedByID = User.ID;
                item.ModifiedOn = DateTime.UtcNow;
            }

            foreach (var item in Entities.EFCampaigns.Where(c => c.CreatedByID == deletedUserID).ToList())
            {
                item.CreatedByID = superUserID;
            }

            foreach (var item in Entities.EFCampaigns.Where(c => c.ModifiedByID == deletedUserID).ToList().Where(c => c.ModifiedByID == deletedUserID))
            {
                item.ModifiedByID = superUserID;
            }

            foreach (var item in Entities.EFAttachments.Where(a => a.CreatedByID == deletedUserID).ToList())
            {
                item.CreatedByID = superUserID;
            }

            foreach (var item in Entities.EFAttachments.Where(a => a.ModifiedByID == deletedUserID).ToList())
            {
                item.ModifiedByID = superUserID;
            }

            // A single SaveChanges writes every change together; if any earlier step throws,
            // nothing reaches the database.
            Entities.SaveChanges();
        }

        /// <summary>
        /// Checks in order: user present, general CRM access, then the specific setting. Each step
        /// must pass for the next to run.
        /// </summary>
        internal void Authorise(string profileSetting)
        {
            if (User == null) throw new NotAuthenticatedException();
            AuthoriseAccess();
            if (!IsAuthorised(profileSetting)) throw new NotAuthorisedException();
        }

        /// <summary>
        /// Returns true if the User for this context is authorised for the given profile setting.
        /// </summary>
        /// <param name="profileSetting">The profile setting.</param>
        protected bool IsAuthorised(string profileSetting)
        {
            // Keys are compared case-insensitively and the value must be true. A user with no
            // settings, or only false ones, is refused.
            return User.ProfileSettings.Any(kv => kv.Key.ToLower() == profileSetting.ToLower() && kv.Value);
        }

        /// <summary>Throws an exception if the current user is neither authorised access nor admin.</summary>
        private void AuthoriseAccessOrAdmin()
        {
            var authorisedAccess = true;
            var authorisedAdmin = true;

            try
            {
                AuthoriseAccess();
            }
            catch
            {
                authorisedAccess = false;
            }

            try
            {
                AuthoriseAdministrator();
            }
            catch
            {
                authorisedAdmin = false;
            }

            if (!authorisedAccess && !authorisedAdmin) throw new NotAuthorisedException();

        }

        #endregion
    }
}
