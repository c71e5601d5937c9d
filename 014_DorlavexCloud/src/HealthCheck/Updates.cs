/*
 * Applies reports from customer installations to the cloud store through CloudContext. Each
 * Process method takes one request model and resolves the owning account from its LicenceName with
 * a GetOrCreate lookup, so a report does not need its account to exist first. It then creates or
 * updates builds, contacts, dashboards, usage rows, databases or metrics under that account.
 * Account updates go through a query object and a handler that merge the request into the stored
 * account while keeping its DebtorID. The remaining classes are the request shapes these methods
 * read.
 */
using FluentValidation;
using FluentValidation.Results;
using Dorlavex.Cloud.Models;
using Shared;
using Shared.CQS;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using static System.FormattableString;

namespace Dorlavex.Cloud.HealthCheck
{
    /// <summary>
    /// The methods share no state and work only through the CloudContext passed in. Most list-based
    /// methods return before touching the account when their list is null, but an empty non-null
    /// list still resolves, and may create, the account.
    /// </summary>
    public static class Helper
    {
        public static void ProcessAccountRequest(CloudContext cloud, AccountRequestModel request)
        {
            // The handler merges the request into the account found by LicenceName, or into a new
            // one when none is found, and CreateOrUpdate saves the result either way.
            var handler = new CreateOrUpdateModel();

            var model = handler.Handle(new ModifyAccountRequestModelQuery
            {
                Model = cloud.Accounts.FindByLicenceName(request.LicenceName),
                Request = request
            });

            cloud.Accounts.CreateOrUpdate(model);
        }

        public static void ProcessBuildRequest(CloudContext cloud, BuildRequestModel request)
        {
            // The account is resolved first because the database lookup needs its ID. A build for
            // an unknown database name creates that database.
            var accountID = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);
            var databaseID = cloud.Databases.GetOrCreateIDByName(request.DatabaseName, accountID);

            var build = new Build()
            {
                DatabaseID = databaseID
            };

            // CopyProperties runs after DatabaseID is set, and the request carries no DatabaseID,
            // so the resolved ID stays.
            build.CopyProperties(request);

            // Builds are always inserted and never matched, so each report adds one row.
            cloud.Builds.Create(build);
        }

        public static void ProcessContactRequest(CloudContext cloud, ContactRequestModel request)
        {
            // This returns before the account is resolved, so a report with no user list creates
            // no account.
            if (request.Users == null) return;

            var accountID = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);

            foreach (var user in request.Users)
            {
                // Contacts are keyed by account plus OrgUserID, so the same OrgUserID in two
                // accounts gives two contacts.
                var contact = cloud.Contacts.FindByUserIDInAccount(accountID, user.OrgUserID) ?? new Contact(accountID, user.OrgUserID);

                // Every field is overwritten from the report, including with null values for the
                // nullable licence flags and strings, so the latest report replaces the stored
                // details.
                contact.OrgUserID = user.OrgUserID;
                contact.Profile = user.Profile;
                contact.Language = user.Language;
                contact.Timezone = user.Timezone;
                contact.DorlavexLicence = user.DorlavexLicence;
                contact.CRMLicence = user.CRMLicence;
                contact.RebatesLicence = user.RebatesLicence;
                contact.NotifyBuildFailures = user.NotifyBuildFailures;
                contact.NotifySyncFailures = user.NotifySyncFailures;

                cloud.Contacts.CreateOrUpdate(contact);
            }
        }

        public static void ProcessDashboardRequest(CloudContext cloud, DashboardRequestModel request)
        {
            if (request.Dashboards == null) return;
            var accountId = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);

            foreach (var model in request.Dashboards)
            {
                // A fresh Dashboard is built on every pass from the account ID and the reported ID
                // and handed to CreateOrUpdate; it is not loaded first.
                var dashboard = new Dashboard(accountId, model.ID)
                {
                    Name = model.Name,
                    IsExternal = model.IsExternal
                };

                // Without an owner, OwnerContactID keeps its default value.
                if (model.Owner != null)
                {
                    var contact = cloud.Contacts.FindByUserIDInAccount(accountId, model.Owner.OrgUserID);

                    // An unknown owner is stored with only its Profile. Language, timezone,
                    // licence and notification fields stay unset until a contact report fills
                    // them, and an existing contact is not changed here.
                    if (contact == null)
                    {
                        contact = new Contact(accountId, model.Owner.OrgUserID)
                        {
                            Profile = model.Owner.Profile
                        };
                        // The contact is saved before its ID is read into OwnerContactID, so the
                        // dashboard refers to a stored row.
                        cloud.Contacts.Create(contact);
                    }

                    dashboard.OwnerContactID = contact.ID;
                }

                cloud.Dashboards.CreateOrUpdate(dashboard);
            }
        }

        public static void ProcessDashboardUsageRequest(CloudContext cloud, DashboardUsageRequestModel request)
        {
            if (request.Usage == null) return;
            var accountId = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);

            foreach (var model in request.Usage)
            {
                // OrgUserID 0 means the usage has no user: contactId stays null and no contact is
                // created.
                int? contactId = null;
                if (model.OrgUserID != 0)
                {
                    contactId = cloud.Contacts.GetOrCreateIDByUserIDInAccount(accountId, model.OrgUserID);
                }

                var dashboard = new Dashboard
                {
                    PerAccountID = model.DashboardID,
                    Name = model.DashboardName,
                    AccountID = accountId
                };
                // The instance that GetOrCreate returns replaces the local one, so its ID is the
                // one used. A usage for a dashboard that has not been reported yet creates that
                // dashboard with this name.
                dashboard = cloud.Dashboards.GetOrCreate(dashboard);

                // A usage row is identified by moment, contact (possibly null) and dashboard, and
                // Count is taken as reported.
                var usage = new DashboardUsage(model.Moment, contactId, dashboard.ID)
                {
                    Count = model.Count
                };

                cloud.DashboardUsages.CreateOrUpdate(usage);
            }
        }

        public static void ProcessDatabaseRequest(CloudContext cloud, DatabaseRequestModel request)
        {
            if (request.Databases == null) return;
            var accountId = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);

            foreach (var model in request.Databases)
            {
                // Databases are matched by name within the account, and an unknown name creates a
                // new Database.
                var database = cloud.Databases.FindByNameInAccount(model.Name, accountId) ?? new Database(accountId, model.Name);

                database.CopyProperties(model);
                // DatabaseModel.Size is a decimal, so it is set explicitly after the property
                // copy. Convert.ToInt32 rounds to the nearest integer and sends halves to the even
                // neighbour: 2.5 gives 2 and 3.5 gives 4. Above Int32.MaxValue it throws
                // OverflowException, which stops the loop for the remaining databases.
                database.Size = Convert.ToInt32(model.Size);

                cloud.Databases.CreateOrUpdate(database);
            }
        }

        public static void ProcessDatabaseUsageRequest(CloudContext cloud, DatabaseUsageRequestModel request)
        {
            if (request.Usage == null) return;

            var accountID = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);
            foreach (var model in request.Usage)
            {
                // Unlike dashboard usage and metrics, OrgUserID 0 gets no special case here and
                // goes to the contact lookup like any other ID.
                var contactID = cloud.Contacts.GetOrCreateIDByUserIDInAccount(accountID, model.OrgUserID);
                // A usage for an unknown database name creates that database.
                var databaseID = cloud.Databases.GetOrCreateIDByName(model.DatabaseName, accountID);

                // An existing row for the same moment, contact and database is updated, so
                // resending a report overwrites its counts instead of adding a second row.
                var usage = cloud.DatabaseUsages.FindByMomentContactDatabase(model.Moment, contactID, databaseID) ?? new DatabaseUsage(model.Moment, contactID, databaseID);

                usage.Count = model.Count;
                usage.GeocodeCount = model.GeocodeCount;
                usage.MapCount = model.MapCount;

                cloud.DatabaseUsages.CreateOrUpdate(usage);
            }
        }

        public static void ProcessMetricsRequest(CloudContext cloud, MetricsRequestModel request)
        {
            if (request.Metrics == null) return;

            var accountID = cloud.Accounts.GetOrCreateIDByLicenceName(request.LicenceName);
            foreach (var model in request.Metrics)
            {
                // Each metric is inserted with Create, so metrics are appended and a repeated
                // report adds them again.
                var metric = new Metric(accountID, model.Name);

                metric.CopyProperties(model);

                // AccountID is set again after CopyProperties, so the resolved account is the one
                // stored, whatever the copy did.
                metric.AccountID = accountID;

                // OrgUserID 0 leaves ContactID unset.
                if (model.OrgUserID != 0)
                {
                    var contactID = cloud.Contacts.GetOrCreateIDByUserIDInAccount(accountID, model.OrgUserID);

                    metric.ContactID = contactID;
                }

                cloud.Metrics.Create(metric);
            }
        }
    }

    /// <summary>
    /// Carries the incoming request and the stored account for its licence name, or null when none
    /// exists, to CreateOrUpdateModel.
    /// </summary>
    internal class ModifyAccountRequestModelQuery : IQuery<Account>
    {
        internal Account Model { get; set; }

        internal AccountRequestModel Request { get; set; }
    }

    internal class CreateOrUpdateModel : IQueryHandler<ModifyAccountRequestModelQuery, Account>
    {
        /// <summary>
        /// When an account exists, this returns that same instance modified in place, so the
        /// caller's CreateOrUpdate saves the changes to it.
        /// </summary>
        public Account Handle(ModifyAccountRequestModelQuery query)
        {
            var model = query.Model;
            // DebtorID is read before the copy and written back after it. An existing account
            // therefore keeps its DebtorID, and a new account ends with null even if the request
            // carries one.
            string debtorID = model?.DebtorID;
            if (model == null)
            {
                model = new Account(query.Request.LicenceName);
            }

            model.CopyProperties(query.Request);
            model.DebtorID = debtorID; // cmd request does not provide the debtorID

            return model;
        }
    }

    /// <summary>
    /// An account-level report: LicenceName finds the account and the other fields are merged into
    /// it by CreateOrUpdateModel.
    /// </summary>
    public class AccountRequestModel : IAccountSpecific
    {
        public string DebtorID { get; set; }

        public bool HasSyncScripts { get; set; }

        public bool? IsCRMConfigured { get; set; }

        public bool? IsLDAPConfigured { get; set; }

        public bool IsMT { get; set; }
        public bool? IsRebatesConfigured { get; set; }

        public bool LicenceBudgetingAndForecasting { get; set; }

        public int LicenceCount { get; set; }

        public int? LicenceCRMCount { get; set; }

        public bool LicenceFinancialStatements { get; set; }

        public string LicenceKey { get; set; }

        public string LicenceName { get; set; }

        public int? LicenceRebatesCount { get; set; }

        public int? LicenceViewerCount { get; set; }

        public string SQLServerEdition { get; set; }

        public string SQLServerInstanceName { get; set; }

        public string SQLServerName { get; set; }
        public string SQLServerVersion { get; set; }
        public int? UsedCRMLicences { get; set; }
        public int? UsedFullLicences { get; set; }
        public int? UsedRebatesLicences { get; set; }
        public int? UsedViewerLicences { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// One build result: LicenceName and DatabaseName locate the account and database, and the
    /// other fields are copied onto a new Build.
    /// </summary>
    public class BuildRequestModel : IAccountSpecific
    {
        public string DatabaseName { get; set; }

        public DateTime End { get; set; }
        public string Error { get; set; }
        public DateTime? FirstStreamMaxDate { get; set; }

        public bool HasDataWarnings { get; set; }

        public bool HasError { get; set; }

        public string LicenceName { get; set; }
        public int Size { get; set; }
        public DateTime Start { get; set; }
        public int Time { get; set; }
    }

    /// <summary>
    /// One user of an installation. OrgUserID identifies the user inside its account, and where
    /// usage and metrics reports check for it, 0 means no user.
    /// </summary>
    public class ContactModel
    {
        public bool? CRMLicence { get; set; }
        public string Language { get; set; }

        public bool NotifyBuildFailures { get; set; }

        public bool NotifySyncFailures { get; set; }

        public string DorlavexLicence { get; set; }

        public string Profile { get; set; }

        public bool? RebatesLicence { get; set; }

        public string Timezone { get; set; }

        public int OrgUserID { get; set; }
    }

    public class ContactRequestModel : IAccountSpecific
    {
        public string LicenceName { get; set; }

        public List<ContactModel> Users { get; set; }
    }

    public class DashboardModel
    {
        /// <summary>
        /// Passed with the account ID when the stored Dashboard is built.
        /// </summary>
        public int ID { get; set; }

        public bool IsExternal { get; set; }

        public string Name { get; set; }

        public ContactModel Owner { get; set; }
    }

    public class DashboardRequestModel : IAccountSpecific
    {
        public List<DashboardModel> Dashboards { get; set; }

        public string LicenceName { get; set; }
    }

    /// <summary>
    /// DashboardID is stored as the dashboard's PerAccountID and DashboardName as its Name.
    /// </summary>
    public class DashboardUsageModel : UsageModel
    {
        public int DashboardID { get; set; }
        public string DashboardName { get; set; }
    }

    public class DashboardUsageRequestModel : IAccountSpecific
    {
        public string LicenceName { get; set; }

        public List<DashboardUsageModel> Usage { get; set; }
    }

    public class DatabaseModel
    {
        public string DatabaseType { get; set; }
        public DateTime? FirstStreamMaxDate { get; set; }
        public string IndexType { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsVacuum { get; set; }
        public DateTime? LastBuilt { get; set; }
        public DateTime? MaxDate { get; set; }
        public DateTime? MinDate { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This is a decimal here but stored as an int; the conversion is done in
        /// ProcessDatabaseRequest.
        /// </summary>
        public decimal Size { get; set; }
        public string SwapMethod { get; set; }
        public string Title { get; set; }
        public int TransactionCount { get; set; }
        public string Version { get; set; }
    }

    public class DatabaseRequestModel : IAccountSpecific
    {
        public List<DatabaseModel> Databases { get; set; }

        public string LicenceName { get; set; }
    }

    public class DatabaseUsageModel : UsageModel
    {
        public string DatabaseName { get; set; }

        public int GeocodeCount { get; set; }

        public int MapCount { get; set; }
    }

    public class DatabaseUsageRequestModel : IAccountSpecific
    {
        public string LicenceName { get; set; }

        public List<DatabaseUsageModel> Usage { get; set; }
    }

    public class MetricModel
    {
        public int Count { get; set; }

        public string Detail { get; set; }

        public string Group { get; set; }

        public DateTime Moment { get; set; }

        public string Name { get; set; }

        public string Product { get; set; }
        /// <summary>
        /// 0 means the metric is not tied to a contact.
        /// </summary>
        public int OrgUserID { get; set; }
    }

    public class MetricsContext
    {
        public string LicenceName { get; set; }

        public int OrgUserID { get; set; }

        public DateTime SendTime { get; set; }
    }

    public class MetricsRequestModel : IAccountSpecific
    {
        public string LicenceName { get; set; }

        public List<MetricModel> Metrics { get; set; }
    }

    /// <summary>
    /// Fields shared by dashboard and database usage entries. Moment and OrgUserID, together with
    /// the dashboard or database, pick the row that a count belongs to.
    /// </summary>
    public abstract class UsageModel
    {
        public int Count { get; set; }

        public DateTime Moment { get; set; }

        public int OrgUserID { get; set; }
    }
}
