/*
 * Manages the lifecycle of tenant organisations held in the cloud entity store: creating each
 * record and its SQL Server databases, then updating, soft-deleting, restoring, hard-deleting,
 * locking, backing up, rolling back and upgrading it. Many operations start with an authorisation
 * check, either through the organisation authoriser or through Cloud.Authorise. They then load the
 * entity through GetEntityByID, which hides soft-deleted rows unless asked not to, change it, call
 * SaveChanges and write an audit entry. Work inside an organisation's own master database goes
 * through a MasterContext built by the private GetMasterContext, usually as the 'dorlavex' user.
 * DNS steps run only when the optional DNS context has a value. Bulk variants call the single-id
 * method for each id and gather failures into one BulkOperationException carrying pass and fail
 * counts.
 */
using Amazon.Route53;
using CSharpFunctionalExtensions;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Cloud.Constants;
using Dorlavex.Cloud.Contexts.Authorisers;
using Dorlavex.Cloud.Contexts.OrganisationContextHelpers;
using Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Dorlavex.Cloud.Models.Filters;
using Dorlavex.Cloud.Models.Organisations;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.App;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.Installation;
using Dorlavex.Master.Helpers.Installation.DbUsers;
using Dorlavex.Master.Licencing;
using Dorlavex.Master.Models;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Loggers;
using Shared.App;
using Shared.App.Session;
using Shared.EventBus;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Extensions.Validation;
using Shared.Helpers;
using Shared.Helpers.FileSystem;
using Shared.Models;
using Shared.PasswordGenerator;
using Shared.Sql;
using Shared.Validation;
using NLog;
using Database = Shared.Sql.Database;

namespace Dorlavex.Cloud.Contexts
{
	/// <summary>
	/// Entity context for organisations. It relies on its base context for entity lookup, paging,
	/// model and entity mapping, and model creation, and adds the tenant database, DNS, licence and
	/// SQL user steps.
	/// </summary>
	public class OrganisationContext : CloudEntityContext<Models.Organisation, Entities.Organisation>
	{
		/// <summary>
		/// The DNS context and the external configuration are Maybe values. When the DNS context is
		/// empty, every DnsContext.Execute or Map call below does nothing. When the configuration
		/// is empty, IsHubSpotEnabled returns false.
		/// </summary>
		internal OrganisationContext(
			CloudContext cloud,
			ILicenceHelper licenceHelper,
			IUnauthenticatedOrganisationRepository readOnlyOrganisationRepository,
			IOrganisationAuthoriser organisationAuthoriser,
			Maybe<IOrganisationDnsContext> dnsContext,
			Maybe<ExternalConfiguration> configuration)
			: base(cloud, cloud.Entities)
		{
			// Pairs model property names with entity property names for mapping: the model's
			// SqlUsername and SqlPassword correspond to the entity's UserName and Password. Keys
			// compare case-insensitively, so "sqlusername" finds the same entry.
			ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{"SqlUsername", "UserName"},
				{"SqlPassword", "Password"}
			};

			LicenceHelper = licenceHelper;
			UnauthenticatedOrganisationRepository = readOnlyOrganisationRepository;
			OrganisationAuthoriser = organisationAuthoriser;
			DnsContext = dnsContext;
			Configuration = configuration;
		}

		/// <summary>
		/// Optional DNS provider. Create, Update, HardDelete, Validate and the DNS record methods
		/// all check for a value before touching it.
		/// </summary>
		private Maybe<IOrganisationDnsContext> DnsContext { get; }
		private Maybe<ExternalConfiguration> Configuration { get; }

		private ILicenceHelper LicenceHelper { get; }
		private IUnauthenticatedOrganisationRepository UnauthenticatedOrganisationRepository { get; }
		private IOrganisationAuthoriser OrganisationAuthoriser { get; }
		/// <summary>
		/// One static NLog logger shared by every instance, used for the informational and warning
		/// messages around version reads, upgrades and SQL users.
		/// </summary>
		private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Audit fields passed to MapModelToEntity in Update, so that the values a caller sends for
		/// them are not written over the stored ones.
		/// </summary>
		static readonly IEnumerable<string> PROPERTIES_THAT_CANNOT_BE_UPDATED_EXTERNALLY =
			new List<string>
			{
				"CreatedByUserName", "CreatedOn", "ModifiedByUserName", "ModifiedOn"
			};

		/// <summary>
		/// Creates the cloud record first, then the SQL Server databases, then the steps that need
		/// those databases. Validation does not ignore IsBillable here, unlike in Update.
		/// </summary>
		public void Create(Models.Organisation model)
		{
			OrganisationAuthoriser.AuthoriseCreate();
			Validate(model, false);

			// The entity gets a new random OrganisationUUID and IsDeleted false, whatever the
			// model held.
			var entity = new Entities.Organisation();
			MapModelToEntity(model, entity);
			entity.OrganisationUUID = Guid.NewGuid();
			entity.IsDeleted = false;

			// A null LicenceCount becomes 0 because UpdateMasterLicenceKey casts it with (int),
			// and that cast throws on null.
			entity.LicenceCount = entity.LicenceCount ?? 0;
			Cloud.Entities.Organisations.Add(entity);

			// Saving here lets the store assign the ID. ResetDorlavexPassword and the master
			// context lookups below find the organisation by that ID, and the caller's model
			// receives it too.
			Cloud.Entities.SaveChanges();
			model.ID = entity.ID;

			// The handler builds or upgrades the organisation's databases through the SQL server's
			// connection string for the "master" catalog. Its boolean result is not checked here,
			// unlike in Upgrade.
			var createOrUpgradeDatabasesHandler = new CreateOrUpgradeDatabasesHandler(Cloud);
			var createOrUpgradeDatabasesQuery = new CreateOrUpgradeDatabasesQuery
			{
				ConnectionString = entity.SqlServer.ConnectionString("master"),
				Entity = entity
			};

			createOrUpgradeDatabasesHandler.Handle(createOrUpgradeDatabasesQuery);

			// These steps need the new master database to exist. ResetDorlavexPassword and
			// UpdateMasterLicenceKey both open it as the 'dorlavex' user.
			UpdateDorlavexVersion(entity).WaitAndUnwrapException();
			// Generates a new password, saves it on the entity and sets it on the 'dorlavex' user
			// inside the new master database.
			ResetDorlavexPassword(entity.ID);
			UpdateMasterLicenceKey(entity);

			// Links the account whose licence name equals the organisation name to this
			// organisation, creating that account if none exists. The SaveChanges that follows
			// persists the link.
			SetOrganisationIDForAnAccount(entity.Name, entity.ID);
			Cloud.Accounts.UpdateAllHubSpotIDsForOrganisation(entity.ID, entity.HubSpotID);
			Cloud.Entities.SaveChanges();

			// Each of these three helpers catches and logs its own failures, so a problem with
			// default settings or SQL users does not abort a creation that is already saved.
			SetMasterDefaultSettings(entity);
			ConfigureQuerySqlUserForOrganisation(entity);
			ConfigureEtlSqlUserForOrganisation(entity);
			try
			{
				// A DNS failure is logged and not rethrown, so the organisation stays created even
				// without a DNS entry. RepairDnsRecordStatusById can add the record later.
				DnsContext.Execute(dnsContext => dnsContext.CreateDnsEntryAsync(Subdomain.Create(entity.Subdomain)).WaitAndUnwrapException());
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}
			// The "Created" type makes CreateAuditLog include subdomain, licence, database and
			// state fields.
			CreateAuditLog("Created", CreateModelFromEntity(entity));
		}

		/// <summary>
		/// Soft delete stamps DeletedByUserName and DeletedOn and saves. The row stays in the
		/// store, so Restore and HardDelete can still reach it.
		/// </summary>
		public void SoftDelete(int id)
		{
			OrganisationAuthoriser.AuthoriseDelete(id);

			var entity = GetEntityByID(id);
			// Sessions are ended only when a master database name is recorded. Any failure there
			// is swallowed, so an unreachable master database does not block the soft delete.
			if (!string.IsNullOrWhiteSpace(entity.MasterDatabase))
			{
				try
				{
					// Sign out all connected users on this organisation before soft deleting
					SignOutAllSessions(id);
				}
				catch { }
			}

			entity.DeletedByUserName = Cloud.User.Username;
			entity.DeletedOn = DateTime.UtcNow;

			Cloud.Entities.SaveChanges();
			CreateAuditLog("Soft Deleted", CreateModelFromEntity(entity));
		}

		/// <summary>
		/// Authorised through AuthoriseDelete, the same check used for deleting.
		/// </summary>
		public void Restore(int id)
		{
			OrganisationAuthoriser.AuthoriseDelete(id);

			// includeDeleted is needed here: the target is soft-deleted and the default lookup
			// would throw NotFoundException.
			var entity = GetEntityByID(id, includeDeleted: true);
			if (!entity.IsDeleted)
				throw new InvalidOperationException("Cannot restore a non-soft-deleted organisation.");

			entity.DeletedOn = null;
			entity.DeletedByUserName = null;

			Cloud.Entities.SaveChanges();
			// Calls Upgrade with authorise false because AuthoriseDelete has already passed. If
			// the upgrade fails, Upgrade sets IsLocked, so a restored organisation can come back
			// locked.
			Upgrade(id, false);
			CreateAuditLog("Restored", CreateModelFromEntity(entity));
		}

		/// <summary>
		/// Calls Restore(int) for each id in turn.
		/// </summary>
		public void Restore(IEnumerable<int> ids) => ids.ForEach(Restore);

		public Entities.Organisation GetEntityByID(int id) => GetEntityByID(id, includeDeleted: false);
		/// <summary>
		/// Loads through the base lookup, then throws NotFoundException for a soft-deleted
		/// organisation unless includeDeleted is true.
		/// </summary>
		private Entities.Organisation GetEntityByID(int id, bool includeDeleted)
		{
			var entity = base.GetEntityByID(id);
			if (entity.IsDeleted && !includeDeleted)
				throw new NotFoundException(typeof(Entities.Organisation), id.ToString());

			return entity;
		}

		// Hard delete all:
		// - databases and users in SQL Server
		// - DNS records
		public void HardDelete(List<int> ids = null)
		{
			if (ids == null)
			{
				ids = Cloud.Entities.Organisations.Select(o => o.ID).ToList();
			}

			// Bulk pattern: every id is tried, failures are collected, and one exception is thrown
			// at the end. Example: ids {1, 2, 3} where 2 is not soft-deleted gives PassCount 2 and
			// FailCount 1, and a throw listing 2.
			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					HardDelete(id);
					passCount++;
				}
				catch (Exception ex)
				{
					// Exceptions that are not SharedException are also written to the cloud log,
					// but every failure is added to the report. GetEntityIdentifier supplies the
					// name, or the id when no entity is found.
					if (!(ex is SharedException))
					{
						Cloud.LogException(ex, $"Exception hard-deleting organisation: {id}.", "ORGANISATION");
					}
					bulkOperationException.Add(ex, "Organisation", id.ToString(), GetEntityIdentifier(id));
					failCount++;
				}
			}

			bulkOperationException.PassCount = passCount;
			bulkOperationException.FailCount = failCount;

			if (bulkOperationException.Reports.Any())
			{
				throw bulkOperationException;
			}
		}

		/// <summary>
		/// Permanent removal in a fixed order of best-effort steps. Each step has its own try
		/// block, so one failure does not stop the later ones. Only the final Remove, SaveChanges
		/// and audit entry can throw out of this method after the checks at the top.
		/// </summary>
		public void HardDelete(int id)
		{
			OrganisationAuthoriser.AuthoriseDelete(id);

			// Only a soft-deleted organisation can be hard-deleted. The lookup includes deleted
			// rows and the IsDeleted check enforces the rule.
			var entity = GetEntityByID(id, includeDeleted: true);
			if (!entity.IsDeleted)
				throw new InvalidOperationException("Cannot hard-delete an organisation that has not been soft-deleted");

			Models.Organisation model;

			try
			{
				// This first block clears solutions and sources through the organisation's master
				// database, and must run before that database is dropped below.
				using (var masterContext = GetMasterContext(entity, username: "dorlavex"))
				{
					// Each item returned by Sources.GetAll is passed as a source ID to
					// DeleteAllLinkedToSource, which clears the solutions linked to that source.
					foreach (var solution in masterContext.Sources.GetAll())
					{
						masterContext.Solutions.DeleteAllLinkedToSource(solution.ID);
					}

					// The shared user upload source is left out of the delete list.
					var sources = masterContext.Sources.GetAll().Where(source => source.IsTheSharedUserUploadSource == false)
						.Select(source => source.ID).ToList();

					masterContext.Sources.Delete(sources);
				}
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}

			try
			{
				using (var masterContext = GetMasterContext(entity, username: "dorlavex"))
				{
					// The trial database is compared case-insensitively and skipped. If the
					// Trial_Database setting is null, trialDatabase?.ToLower() is null, every name
					// differs from it, and every listed database is dropped.
					var trialDatabase = Cloud.Settings.Trial_Database;

					var sqlConnectionString = entity.SqlServer.ConnectionString("master");

					foreach (var database in masterContext.DatabaseRepository.GetAll())
					{
						if (database.Name.ToLower() != trialDatabase?.ToLower())
						{
							TryDropDatabase(sqlConnectionString, database.Name, entity.Subdomain);

							// The database's build copy is dropped as well. TryDropDatabase checks
							// existence first, so a build database that was never created is
							// skipped quietly.
							var buildName = database.BuildName;

							TryDropDatabase(sqlConnectionString, buildName, entity.Subdomain);
						}
					}

					// Both SQL user deletions read their usernames from the master database's
					// settings, so they run while this context is still open and before the master
					// database is dropped.
					TryDeleteQuerySqlUserLogin(masterContext, sqlConnectionString);

					TryDeleteEtlSqlUserLogin(masterContext, sqlConnectionString);
				}
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}

			try
			{
				// The master, CRM, sync and rebates databases are each dropped in their own block.
				// All four use the server connection for the "master" catalog and pass the target
				// database by name. An empty recorded name skips that database.
				var masterSqlConnectionString = entity.SqlServer.ConnectionString("master");

				if (!string.IsNullOrEmpty(entity.MasterDatabase))
				{
					TryDropDatabase(masterSqlConnectionString, entity.MasterDatabase, entity.Subdomain);
				}
			}
			catch { }

			try
			{
				var crmSqlConnectionString = entity.SqlServer.ConnectionString("master");

				if (!string.IsNullOrEmpty(entity.CRMDatabase))
				{
					TryDropDatabase(crmSqlConnectionString, entity.CRMDatabase, entity.Subdomain);
				}
			}
			catch { }

			try
			{
				var syncSqlConnectionString = entity.SqlServer.ConnectionString("master");

				if (!string.IsNullOrEmpty(entity.SyncDatabase))
				{
					TryDropDatabase(syncSqlConnectionString, entity.SyncDatabase, entity.Subdomain);
				}
			}
			catch { }

			try
			{
				var rebatesSqlConnectionString = entity.SqlServer.ConnectionString("master");

				if (!string.IsNullOrEmpty(entity.RebatesDatabase))
				{
					TryDropDatabase(rebatesSqlConnectionString, entity.RebatesDatabase, entity.Subdomain);
				}
			}
			catch { }

			try
			{
				// Master database access required to get reference to all databases, so drop user after
				SQL.DropUser(entity.SqlServer.ConnectionString("master"), entity.UserName);
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}

			try
			{
				// DnsException is logged as a record that does not exist. Any other DNS failure is
				// logged as an exception. Neither stops the deletion.
				DnsContext.Execute(dnsContext => dnsContext.DeleteDnsEntryAsync(Subdomain.Create(entity.Subdomain)).WaitAndUnwrapException());
			}
			catch (DnsException dnsEx)
			{
				Cloud.LogError($"Couldn't delete DNS record '{dnsEx.RecordName}' as it doesn't exist.", subdomain: entity.Subdomain, exception: dnsEx);
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}

			try
			{
				// Accounts linked to this organisation are marked deleted. Failures are logged
				// only.
				Cloud.Accounts.MarkAllAsDeletedForOrg(entity.ID);
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: entity.Subdomain);
			}

			// The model is built before Remove so the audit entry still carries the organisation's
			// ID, name and subdomain.
			model = CreateModelFromEntity(entity);

			Cloud.Entities.Organisations.Remove(entity);
			Cloud.Entities.SaveChanges();
			CreateAuditLog("Hard Deleted", model);
		}

		/// <summary>
		/// With ids null, every organisation ID is used. Those already soft-deleted fail in
		/// SoftDelete(int), because its lookup excludes deleted rows and throws NotFoundException,
		/// and they are counted as failures.
		/// </summary>
		public void SoftDelete(List<int> ids = null)
		{
			if (ids == null)
			{
				ids = Cloud.Entities.Organisations.Select(o => o.ID).ToList();
			}

			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					SoftDelete(id);
					passCount++;
				}
				catch (Exception ex)
				{
					if (!(ex is SharedException))
					{
						Cloud.LogException(ex, $"Exception soft-deleting organisation: {id}.", "ORGANISATION");
					}
					bulkOperationException.Add(ex, "Organisation", id.ToString(), GetEntityIdentifier(id));
					failCount++;
				}
			}

			bulkOperationException.PassCount = passCount;
			bulkOperationException.FailCount = failCount;

			if (bulkOperationException.Reports.Any())
			{
				throw bulkOperationException;
			}
		}

		/// <summary>
		/// No authorisation check. SingleOrDefault returns null when nothing matches and throws if
		/// more than one row matches. includeDeleted true lets Validate find soft-deleted rows.
		/// </summary>
		public Models.Organisation FindByName(string name, bool includeDeleted = false)
		{
			var org = Cloud.Entities.Organisations
				.SingleOrDefault(o => o.Name == name && (!o.IsDeleted || includeDeleted));
			return org != null ? CreateModelFromEntity(org) : null;
		}

		/// <summary>
		/// Same rules as FindByName, applied to the subdomain.
		/// </summary>
		public Models.Organisation FindBySubdomain(string subdomain, bool includeDeleted = false)
		{
			var org = Cloud.Entities.Organisations
				.SingleOrDefault(o => o.Subdomain == subdomain && (!o.IsDeleted || includeDeleted));
			return org != null ? CreateModelFromEntity(org) : null;
		}

		/// <summary>
		/// Wraps the paged overload with a default PageRequest and returns only its Results, so it
		/// also requires the administration role.
		/// </summary>
		public IEnumerable<Models.Organisation> GetAll(OrganisationsFilter filter = null)
		{
			var pageRequest = new PageRequest();
			return GetAll(pageRequest, filter).Results;
		}

		/// <summary>
		/// Same as GetAll but goes straight to the private overload, with no role check.
		/// </summary>
		public IEnumerable<Models.Organisation> GetAllNoAuth(OrganisationsFilter filter = null)
		{
			var pageRequest = new PageRequest();
			return GetAllNoAuth(pageRequest, filter).Results;
		}

		/// <summary>
		/// Requires the organisations administration role, then delegates to the unauthorised
		/// query.
		/// </summary>
		public PageResponse<Models.Organisation> GetAll(PageRequest request, OrganisationsFilter filter = null)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);
			return GetAllNoAuth(request, filter);
		}

		private PageResponse<Models.Organisation> GetAllNoAuth(PageRequest request, OrganisationsFilter filter = null)
		{
			IQueryable<Entities.Organisation> query = Cloud.Entities.Organisations;

			// A null filter becomes DeletedOnly false. ApplyFilterToQuery always filters on
			// IsDeleted == DeletedOnly, so by default only organisations that are not deleted are
			// returned.
			if (filter == null)
			{
				filter = new OrganisationsFilter
				{
					DeletedOnly = false,
				};
			}

			query = ApplyFilterToQuery(query, filter);

			// Query applies the page request and reports the total through count, which goes into
			// the PageResponse alongside the mapped models.
			var organisations = Query(out var count, query, request);
			return new PageResponse<Models.Organisation>(CreateModelsFromEntities(organisations), count);
		}

		/// <summary>
		/// Unlike GetAll, no role is required. Callers without the administration role see only
		/// organisations in their own groups.
		/// </summary>
		public PageResponse<Models.Organisation> GetAllForCurrentUser(PageRequest request, OrganisationsFilter filter = null)
		{
			IQueryable<Entities.Organisation> query = Cloud.Entities.Organisations;

			// With no filter, only organisations that are not deleted are shown. With a filter,
			// its DeletedOnly flag decides.
			if (filter != null)
				query = ApplyFilterToQuery(query, filter);
			else
				query = query.Where(o => !o.IsDeleted);

			if (!Cloud.IsAuthorised(RoleAndActionConstants.Role.Administration_Organisations))
			{
				// The user's group IDs are read into a list that the query's Contains then tests
				// against. Organisations with a null GroupID never match.
				var groupIDs = Cloud.UserEntity.Groups.Select(g => g.ID).ToList();

				query = query.Where(o => o.GroupID != null && groupIDs.Contains((int)o.GroupID));

				// A non-admin asking for deleted organisations without the delete action gets an
				// always-false predicate. The result is an empty page with a count of 0 rather
				// than an exception.
				if (filter?.DeletedOnly == true && !Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Delete))
				{
					query = query.Where(_ => false);
				}
			}

			var organisations = Query(out var count, query, request);
			return new PageResponse<Models.Organisation>(CreateModelsFromEntities(organisations), count);
		}

		/// <summary>
		/// Goes through GetAll, so the administration role is needed. Organisations with a null
		/// SqlServerID form one group whose key is null.
		/// </summary>
		public IEnumerable<IGrouping<int?, Models.Organisation>> GetAllGroupedBySqlServerId(OrganisationsFilter filter = null)
		{
			return GetAll(filter).GroupBy(organisation => organisation.SqlServerID).ToList();
		}

		public Models.Organisation GetByID(int id, bool includeDeleted = false)
		{
			OrganisationAuthoriser.AuthoriseRead(id);
			var entity = GetEntityByID(id, includeDeleted);
			return CreateModelFromEntity(entity);
		}

		/// <summary>
		/// includeDeleted is true because SoftDelete calls this after the authorisation check but
		/// before stamping the deletion, and the lookup must not fail on rows that are already
		/// flagged.
		/// </summary>
		private void SignOutAllSessions(int id)
		{
			// Use master context as the requesting user may not have access to the organisation
			using (var masterContext = GetMasterContext(id, username: "dorlavex", includeDeleted: true))
			{
				masterContext.Sessions.EndAllSessions();
			}
		}
		public Models.Organisation GetBySubdomain(string subdomain)
		{
			// The organisation is fetched first because the authoriser needs its ID. The read
			// check then runs before any model is returned.
			var entity = UnauthenticatedOrganisationRepository.GetEntityBySubdomain(subdomain);

			OrganisationAuthoriser.AuthoriseRead(entity.ID);

			return CreateModelFromEntity(entity);
		}

		public Models.Organisation GetByName(string name)
		{
			var entity = UnauthenticatedOrganisationRepository.GetEntityByName(name);

			OrganisationAuthoriser.AuthoriseRead(entity.ID);

			return CreateModelFromEntity(entity);
		}

		/// <summary>
		/// Merges the caller's partial details onto the current state, validates the result, then
		/// applies only the parts the caller's roles and actions allow.
		/// </summary>
		public void Update(IOrganisationDetails model)
		{
			OrganisationAuthoriser.AuthoriseWriteWithFullOptions(model.ID);

			var entity = GetEntityByID(model.ID);
			var oldSubdomain = entity.Subdomain;
			var oldHubSpotID = entity.HubSpotID;

			// beforeImage starts as the current entity, then receives the caller's properties
			// through CopyProperties. Properties the caller does not set keep their stored values,
			// so validation always sees a complete organisation. IsBillable messages are ignored.
			var beforeImage = new Models.Organisation();
			MapEntityToModel(entity, beforeImage);
			beforeImage.CopyProperties(model);
			Validate(beforeImage, ignoreIsBillable: true);

			bool nameChanged = beforeImage.Name != entity.Name;
			bool groupChanged = beforeImage.GroupID != entity.GroupID;
			bool subdomainChanged = beforeImage.Subdomain != entity.Subdomain;
			// True whenever any of the six licence values differs from the stored one, whatever
			// the caller's permissions. The name describes when it is checked against permissions,
			// not what it measures.
			bool togglingLicenceAtributesWithoutAdminPermission = IsAtLeastOneLicenceValBeingUpdated(entity, beforeImage);

			// Old licence values are captured before mapping because they are needed for the
			// licence audit entry at the end.
			var oldLicenceCount = entity.LicenceCount;
			var oldLicenceViewerCount = entity.LicenceViewerCount;
			var oldLicenceCRMCount = entity.LicenceCRMCount;
			var oldLicenceRebatesCount = entity.LicenceRebatesCount;
			var oldLicenceFinancialStatements = entity.LicenceFinancialStatements;
			var oldLicenceBudgetingAndForecasting = entity.LicenceBudgetingAndForecasting;

			// Administrators get every property mapped except the audit fields. Other callers go
			// through the per-action checks below.
			if (Cloud.IsAuthorised(RoleAndActionConstants.Role.Administration_Organisations))
			{
				MapModelToEntity(beforeImage, entity, OrganisationContext.PROPERTIES_THAT_CANNOT_BE_UPDATED_EXTERNALLY);
			}
			else
			{
				// A non-admin without Organisation_Licence who changes any licence value, or
				// without Organisation_Update_Group who changes the group, is rejected before
				// anything is written.
				if (!Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Licence) && togglingLicenceAtributesWithoutAdminPermission)
				{
					throw new NotAuthorisedException();
				}

				if (!Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Update_Group) && groupChanged)
				{
					throw new NotAuthorisedException();
				}

				// With Organisation_Update the whole merged model is mapped. Without it, a caller
				// holding only Organisation_Licence gets just the six licence values applied, and
				// the name, subdomain and other fields stay unchanged.
				if (Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Update))
				{
					MapModelToEntity(beforeImage, entity, OrganisationContext.PROPERTIES_THAT_CANNOT_BE_UPDATED_EXTERNALLY);
				}

				if (Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Licence))
				{
					entity.LicenceCount = beforeImage.LicenceCount;
					entity.LicenceViewerCount = beforeImage.LicenceViewerCount;
					entity.LicenceCRMCount = beforeImage.LicenceCRMCount;
					entity.LicenceRebatesCount = beforeImage.LicenceRebatesCount;
					entity.LicenceFinancialStatements = beforeImage.LicenceFinancialStatements;
					entity.LicenceBudgetingAndForecasting = beforeImage.LicenceBudgetingAndForecasting;
				}

				if (Cloud.IsAuthorised(RoleAndActionConstants.Action.Organisation_Update_Group))
				{
					entity.GroupID = beforeImage.GroupID;
				}
			}

			// LicenceCount is forced to 0 when null so that the (int) cast in
			// UpdateMasterLicenceKey cannot throw.
			entity.LicenceCount = entity.LicenceCount ?? 0;
			// Relinks the account named after the possibly renamed organisation, creating that
			// account if needed, and SaveChanges persists it together with the entity.
			SetOrganisationIDForAnAccount(entity.Name, entity.ID);
			Cloud.Entities.SaveChanges();

			if (oldHubSpotID != entity.HubSpotID)
			{
				Cloud.Accounts.UpdateAllHubSpotIDsForOrganisation(entity.ID, entity.HubSpotID);
			}

			// The licence key is generated from the name and the licence values, so it is
			// regenerated when either changes.
			if (nameChanged || togglingLicenceAtributesWithoutAdminPermission)
			{
				UpdateMasterLicenceKey(entity);
			}

			// The second test is false when the new subdomain was not actually written to the
			// entity, for example when a non-admin lacks Organisation_Update. The DNS update moves
			// the record from the old subdomain to the caller's value.
			if (subdomainChanged && entity.Subdomain != oldSubdomain)
			{
				try
				{
					DnsContext.Execute(dnsContext => dnsContext.UpdateDnsEntryAsync(Subdomain.Create(oldSubdomain), Subdomain.Create(model.Subdomain)).WaitAndUnwrapException());
				}
				catch (Exception ex)
				{
					Cloud.LogException(ex, subdomain: entity.Subdomain);
				}
			}

			// Refreshes the stored version from the master database, then writes the "Updated"
			// audit entry from the saved entity.
			UpdateDorlavexVersion(entity).WaitAndUnwrapException();
			CreateAuditLog("Updated", CreateModelFromEntity(entity));
			// The licence audit entry takes its "now" values from the merged beforeImage.
			if (togglingLicenceAtributesWithoutAdminPermission)
			{
				CreateLicenceAuditLog(beforeImage, oldLicenceCount, oldLicenceViewerCount, oldLicenceCRMCount, oldLicenceRebatesCount, oldLicenceFinancialStatements, oldLicenceBudgetingAndForecasting);
			}
		}

		/// <summary>
		/// Builds a map from organisation ID to that organisation's database names and model, then
		/// attaches the user databases of linked accounts. There is no authorisation check.
		/// </summary>
		public Dictionary<int, DatabasesMap> GetDatabaseLookupForAllOrganisations()
		{
			var dict = new Dictionary<int, DatabasesMap>();
			var list = Query(out _, Cloud.Entities.Organisations, new PageRequest()).ToList();

			foreach (var entity in list)
			{
				// A HashSet removes duplicate names, so two null database names collapse into a
				// single null entry.
				var master = new HashSet<string> {entity.MasterDatabase, entity.SyncDatabase, entity.CRMDatabase, entity.RebatesDatabase};

				dict.Add(entity.ID, new DatabasesMap(master, CreateModelFromEntity(entity)));
			}

			var accounts = Cloud.Accounts.GetAll();

			// Databases are read for every account. Only accounts whose OrganisationID is a key in
			// the map are attached, and when several accounts share an organisation the last one
			// processed sets UserDatabases.
			foreach (var account in accounts)
			{
				var databases = Cloud.Databases.GetAllForAccount(account.ID);

				if (account.OrganisationID.HasValue)
				{
					if (dict.TryGetValue(account.OrganisationID.Value, out var databasesMap))
					{
						databasesMap.UserDatabases = databases;
					}
				}
			}

			return dict;
		}

		/// <summary>
		/// Narrows the query step by step. Each clause is ANDed with the others, and a zero ID or a
		/// null value means that criterion is not applied.
		/// </summary>
		private static IQueryable<Entities.Organisation> ApplyFilterToQuery(IQueryable<Entities.Organisation> query, OrganisationsFilter filter)
		{
			if (filter.GroupID != 0)
			{
				query = query.Where(o => o.GroupID != null && o.GroupID.Value == filter.GroupID);
			}

			if (filter.RegionID != 0)
			{
				query = query.Where(o => o.RegionID != null && o.RegionID.Value == filter.RegionID);
			}

			if (filter.ServerID != 0)
			{
				query = query.Where(o => o.SqlServerID != null && o.SqlServerID.Value == filter.ServerID);
			}

			// The search is lowercased and matches substrings of the name or subdomain. The UUID
			// is compared with hyphens removed from both sides, so "AB-12" matches a UUID whose
			// text contains "ab12". The last clause needs an exact lowercased match.
			if (!string.IsNullOrWhiteSpace(filter.Search))
			{
				var searchLowered = filter.Search.ToLower();

				query = query.Where(o =>
					o.Name.ToLower().Contains(searchLowered) ||
					o.Subdomain.ToLower().Contains(searchLowered) ||
					o.OrganisationUUID.ToString().Replace("-", "").Contains(searchLowered.Replace("-", "")) ||
					o.HubSpotID.ToLower() == searchLowered
				);
			}

			// Rows with a null UpgradeSuccessful match neither the true filter nor the false one.
			if (filter.UpgradeSuccessful != null)
			{
				query = filter.UpgradeSuccessful.Value
					? query.Where(o => o.UpgradeSuccessful != null && (bool)o.UpgradeSuccessful)
					: query.Where(o => o.UpgradeSuccessful != null && !(bool)o.UpgradeSuccessful);
			}

			// Unset selects rows with a null IsBillable. Any other enum value leaves the query
			// unchanged.
			if (filter.IsBillable.HasValue)
			{
				query = filter.IsBillable.Value switch
				{
					BillableState.Unset => query.Where(o => o.IsBillable == null),
					BillableState.Billable => query.Where(o => o.IsBillable == true),
					BillableState.NonBillable => query.Where(o => o.IsBillable == false),
					_ => query
				};
			}

			// Always applied. DeletedOnly false returns only rows that are not deleted, and true
			// returns only deleted ones.
			query = query.Where(org => org.IsDeleted == filter.DeletedOnly);

			if (filter.IsLocked != null)
			{
				query = query.Where(org => org.IsLocked == filter.IsLocked.Value);
			}

			// Each selected product adds its own condition. Selecting CRM and Rebates returns only
			// organisations with a positive count for both.
			if (filter.Products.Contains(Products.BudgetingAndForecasting))
			{
				query = query.Where(org => org.LicenceBudgetingAndForecasting);
			}

			if (filter.Products.Contains(Products.FinancialStatements))
			{
				query = query.Where(org => org.LicenceFinancialStatements);
			}

			if (filter.Products.Contains(Products.CRM))
			{
				query = query.Where(org => org.LicenceCRMCount != null && org.LicenceCRMCount > 0);
			}

			if (filter.Products.Contains(Products.Rebates))
			{
				query = query.Where(org => org.LicenceRebatesCount != null && org.LicenceRebatesCount > 0);
			}

			return query;
		}

		/// <summary>
		/// Does not check for an existing account itself. SetOrganisationIDForAnAccount calls it
		/// only after its lookup finds none, then re-reads the entity by licence name so the caller
		/// gets the stored account.
		/// </summary>
		private Entities.Account CreateAndReturnNewAccountIfDoesNotExist(string licenceName)
		{
			var utcNow = DateTime.UtcNow;
			var accountModel = new Models.Account
			{
				LicenceName = licenceName,
				CreatedOn = utcNow,
				ModifiedOn = utcNow,
				IsMT = true
			};

			Cloud.Accounts.Create(accountModel);
			return Cloud.Accounts.FindEntityByLicenceName(licenceName);
		}

		/// <summary>
		/// Only sets OrganisationID on the account entity. The caller's later SaveChanges persists
		/// it.
		/// </summary>
		private void SetOrganisationIDForAnAccount(string licenceName, int organisationID)
		{
			var account = Cloud.Accounts.FindEntityByLicenceName(licenceName)
			             ?? CreateAndReturnNewAccountIfDoesNotExist(licenceName);
			account.OrganisationID = organisationID;
		}

		/// <summary>
		/// GetByID adds a read check and excludes deleted organisations. The record is deleted only
		/// when its status is Ok. Delete errors are logged, and with no DNS context the task
		/// completes without doing anything.
		/// </summary>
		public async Task DeleteDnsRecordById(int id)
		{
			OrganisationAuthoriser.AuthoriseDelete(id);

			await DnsContext.Execute(async dnsContext =>
			{
				var organisation = GetByID(id);
				var dnsRecordStatus = await dnsContext.GetDnsRecordStatusForOrganisation(organisation);
				if (dnsRecordStatus != DnsRecordStatus.Ok)
				{
					return;
				}

				try
				{
					await dnsContext.DeleteDnsEntryAsync(Subdomain.Create(organisation.Subdomain));
				}
				catch (Exception ex)
				{
					Cloud.LogException(ex, subdomain: organisation.Subdomain);
				}
			});
		}

		/// <summary>
		/// Any status other than Unset is returned unchanged. For Unset, the entry is created and
		/// the status read again. A failure gives Unchecked, as does a missing DNS context through
		/// GetValueOrDefault.
		/// </summary>
		public async Task<DnsRecordStatus> RepairDnsRecordStatusById(int id)
		{
			OrganisationAuthoriser.AuthoriseCreate();

			var dnsStatus = await DnsContext.Map(async dnsContext =>
			{
				var dnsRecordStatus = await dnsContext.GetDnsRecordStatusForOrganisation(GetByID(id));
				if (dnsRecordStatus != DnsRecordStatus.Unset)
				{
					return dnsRecordStatus;
				}

				var organisation = GetByID(id);
				try
				{
					await dnsContext.CreateDnsEntryAsync(Subdomain.Create(organisation.Subdomain));
					return await dnsContext.GetDnsRecordStatusForOrganisation(GetByID(id));
				}
				catch (Exception ex)
				{
					Cloud.LogException(ex, subdomain: organisation.Subdomain);
					return DnsRecordStatus.Unchecked;
				}
			});

			return dnsStatus.GetValueOrDefault(DnsRecordStatus.Unchecked);
		}

		/// <summary>
		/// Backs up the four databases in parallel and stores the combined result in
		/// BackupSuccessful. The outcome is logged as an audit entry, not thrown.
		/// </summary>
		public void Backup(int id)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);
			var entity = GetEntityByID(id);
			var sqlConnectionString = entity.SqlServer.ConnectionString("master");

			var success = BackupDatabases(sqlConnectionString, entity);

			entity.BackupSuccessful = success;
			Cloud.Entities.SaveChanges();

			var successText = success ? "passed" : "failed";
			Cloud.LogAudit($"Organisation {entity.Name} ({entity.Subdomain}) backup {successText}.", "BACKUP", entity.Subdomain);
		}

		public void ClearAllBackupUpgradeRollback()
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			// One UPDATE clears the three flags on every organisation row, deleted ones included,
			// and records a single audit line instead of one per organisation.
			const string clearAllBackupUpgradeRollbackSql = @"UPDATE [Organisation] SET [BackupSuccessful] = NULL, [RollbackSuccessful] = NULL, [UpgradeSuccessful] = NULL;";

			Cloud.SqlConnection.Run(clearAllBackupUpgradeRollbackSql);
			Cloud.LogAudit("All organisations success tags cleared.", "ORGANISATION");
		}

		public void ClearAllBackupUpgradeRollback(IEnumerable<int> ids)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			// IDs with no matching row are ignored. No audit entry is written for this list form.
			var entitesToUpdate = Cloud.Entities.Organisations.Where(organisation => ids.Contains(organisation.ID)).ToList();

			foreach (var organisation in entitesToUpdate)
			{
				organisation.BackupSuccessful = null;
				organisation.RollbackSuccessful = null;
				organisation.UpgradeSuccessful = null;
			}

			Cloud.Entities.SaveChanges();
		}

		public void ClearBackupUpgradeRollback(int id)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			// The cleared flags are saved through Update, so Update's authorisation, validation
			// and follow-up steps apply as well.
			var organisation = GetByID(id);
			organisation.BackupSuccessful = null;
			organisation.RollbackSuccessful = null;
			organisation.UpgradeSuccessful = null;
			Update(organisation);
		}

		/// <summary>
		/// Compares both sides lowercased, and deleted organisations count too, so "Acme" and
		/// "ACME" collide even when one of them is deleted.
		/// </summary>
		public bool DoesNameExist(string name)
		{
			return Cloud.Entities.Organisations.Any(o => o.Name.ToLower() == name.ToLower());
		}

		public bool DoesSubdomainExist(string subdomain)
		{
			return Cloud.Entities.Organisations.Any(o => o.Subdomain.ToLower() == subdomain.ToLower());
		}

		/// <summary>
		/// Builds a master context for the organisation with this ID. The caller owns the returned
		/// context and disposes it, as every caller here does with using.
		/// </summary>
		public MasterContext GetMasterContext(int id, string username = null, bool includeDeleted = false)
		{
			var entity = GetEntityByID(id, includeDeleted);
			return GetMasterContext(entity, username);
		}

		/// <summary>
		/// A blank result, which GetDorlavexVersionAsync also returns on any error, leaves the
		/// stored version untouched. An unchanged version skips the save.
		/// </summary>
		private async Task UpdateDorlavexVersion(Entities.Organisation entity)
		{
			var dorlavexVersion = await GetDorlavexVersionAsync(entity);
			if (dorlavexVersion == entity.Version || string.IsNullOrWhiteSpace(dorlavexVersion))
			{
				return;
			}

			entity.Version = dorlavexVersion;
			await Cloud.Entities.SaveChangesAsync();
		}

		/// <summary>
		/// Returns an empty string for a null entity, a missing connection string, a missing
		/// setting row or any exception. Only a found value is returned, padded.
		/// </summary>
		private async Task<string> GetDorlavexVersionAsync(Entities.Organisation org)
		{
			try
			{
				if (org == null || string.IsNullOrEmpty(org.MasterConnectionString))
				{
					return string.Empty;
				}

				using (var conn = new SqlConnection(org.MasterConnectionString))
				{
					var cancellationTokenSource = new CancellationTokenSource();
					// A token cancelled after 10000 milliseconds bounds both opening the
					// connection and running the query.
					cancellationTokenSource.CancelAfter(10000);
					var cancellationToken = cancellationTokenSource.Token;

					await conn.OpenAsync(cancellationToken);
					// Reads the global Version setting, the row with no user and no database.
					var command = new SqlCommand("select [Value] from [dbo].[Setting] where [Name] = 'Version' and [UserID] is null and [DatabaseID] is null", conn);

					var dorlavexVersion = await command.ExecuteScalarAsync(cancellationToken);
					if (dorlavexVersion == null)
					{
						return string.Empty;
					}

					return GetPaddedVersionString((string)dorlavexVersion);
				}
			}
			catch (Exception ex)
			{
				Logger.Warn("Could not fetch Dorlavex version for Organisation with ID {organisation.id}.", org?.ID);
				Cloud.LogError($"Could not fetch Dorlavex version for Organisation with ID {org?.ID}.", "ORGANISATION", exception: ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Left-pads each dot-separated part to at least two digits: "5.3.12" becomes "05.03.12".
		/// Parts already two or more digits long are unchanged.
		/// </summary>
		private static string GetPaddedVersionString(string versionString)
		{
			return versionString.Split('.').Select(s => s.PadLeft(2, '0')).Join(".");
		}

		public void Lock(int id)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);
			var entity = GetEntityByID(id);
			entity.IsLocked = true;
			Cloud.Entities.SaveChanges();
			CreateAuditLog("Locked", CreateModelFromEntity(entity));
		}

		/// <summary>
		/// With ids null, one raw UPDATE locks every row and writes a single audit line. With a
		/// list, Lock(int) runs per id, so deleted organisations fail with NotFoundException and
		/// are reported.
		/// </summary>
		public void Lock(IEnumerable<int> ids = null)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			if (ids == null)
			{
				const string lockOrgSql = @"UPDATE [Organisation] SET [IsLocked] = 1;";
				Cloud.SqlConnection.Run(lockOrgSql);

				Cloud.LogAudit("All organisations locked.");
				return;
			}

			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					Lock(id);
					passCount++;
				}
				catch (Exception ex)
				{
					if (!(ex is SharedException))
					{
						Cloud.LogException(ex, $"Exception locking organisation: {id}.", "ORGANISATION");
					}
					bulkOperationException.Add(ex, "Organisation", id.ToString(), GetEntityIdentifier(id));
					failCount++;
				}
			}

			bulkOperationException.PassCount = passCount;
			bulkOperationException.FailCount = failCount;

			if (bulkOperationException.Reports.Any())
			{
				throw bulkOperationException;
			}
		}

		/// <summary>
		///     Reset the 'dorlavex' user password on the master database
		/// </summary>
		/// <param name="id">Organisation identifier</param>
		public string ResetDorlavexPassword(int id)
		{
			// Works only on an organisation that is not deleted. There is no authorisation check;
			// Create calls this internally.
			var entity = GetEntityByID(id);

			var password = PasswordGenerator.Build()
				.MinLength(CloudConstants.GENERATED_DORLAVEX_PASSWORD_LENGTH)
				.CustomerFacing(true)
				.UseSpecialCharacters(true)
				.Generate();

			// The new password is saved on the cloud record before the master database user is
			// changed.
			entity.DorlavexPassword = password;

			Cloud.Entities.SaveChanges();

			using (var masterContext = GetMasterContext(id, username: "dorlavex", includeDeleted: false))
			{
				// SetPassword runs through a context opened as 'dorlavex' and changes that user's
				// own password.
				masterContext.Users.SetPassword("dorlavex", password);
			}

			return password;
		}

		/// <summary>
		/// Restores all four databases in parallel. Success clears IsLocked and failure sets it,
		/// and the result is recorded in RollbackSuccessful.
		/// </summary>
		public void Rollback(int id)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);
			var entity = GetEntityByID(id);
			var sqlConnectionString = entity.SqlServer.ConnectionString("master");

			var success = RestoreDatabases(sqlConnectionString, entity);

			entity.RollbackSuccessful = success;
			entity.IsLocked = !success;
			Cloud.Entities.SaveChanges();

			var successText = success ? "passed" : "failed";
			Cloud.LogAudit($"Organisation {entity.Name} ({entity.Subdomain}) rollback {successText}.", "ROLLBACK", entity.Subdomain);
		}

		public void SetMarketingPanelValues(List<int> ids, string imageURL, string targetURL)
		{
			var messages = new List<Message>();

			// Blank URLs pass validation and are written as given. A non-blank URL must be an
			// absolute http or https URL. Any invalid URL throws before any organisation is
			// touched.
			if (!string.IsNullOrWhiteSpace(imageURL) && !IsValidUrl(imageURL))
			{
				messages.Add(new Message("imageURL", "INVALID_URL"));
			}

			if (!string.IsNullOrWhiteSpace(targetURL) && !IsValidUrl(targetURL))
			{
				messages.Add(new Message("targetURL", "INVALID_URL"));
			}

			if (messages.Any())
			{
				throw new NotValidException(new Report(nameof(Entities.Organisation), "", messages));
			}

			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					// Each id gets its own write check and lookup, so an unauthorised or deleted
					// organisation becomes a reported failure while the others proceed.
					OrganisationAuthoriser.AuthoriseWrite(id);
					var entity = GetEntityByID(id);

					using (var masterContext = GetMasterContext(entity, username: "dorlavex"))
					{
						masterContext.SystemSettingsRepository.Marketing_Panel_Image_URL = imageURL;
						masterContext.SystemSettingsRepository.Marketing_Panel_Target_URL = targetURL;
					}

					CreateMarketingPanelAuditLog(CreateModelFromEntity(entity), imageURL, targetURL);

					passCount++;
				}
				catch (Exception ex)
				{
					if (!(ex is SharedException))
					{
						Cloud.LogException(ex, $"Exception setting the marketing panel values for organisation: {id}.", "ORGANISATION");
					}

					bulkOperationException.Add(ex, "Organisation", id.ToString(), GetEntityIdentifier(id));
					failCount++;
				}
			}

			bulkOperationException.PassCount = passCount;
			bulkOperationException.FailCount = failCount;

			if (bulkOperationException.Reports.Any())
			{
				throw bulkOperationException;
			}
		}

		/// <summary>
		/// Drops the database only if it exists. Errors are logged rather than thrown, so
		/// HardDelete keeps going after a failed drop.
		/// </summary>
		public void TryDropDatabase(string sqlConnectionString, string databaseName, string subdomain)
		{
			try
			{
				if (Database.Exists(sqlConnectionString, databaseName))
				{
					Database.Drop(sqlConnectionString, databaseName, timeout: 300);
				}
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, subdomain: subdomain);
			}

		}

		public void Unlock(int id)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			var entity = GetEntityByID(id);
			entity.IsLocked = false;
			Cloud.Entities.SaveChanges();
			CreateAuditLog("Unlocked", CreateModelFromEntity(entity));
		}

		/// <summary>
		/// With ids null, one raw UPDATE unlocks every row. Otherwise Unlock(int) runs per id with
		/// the usual bulk reporting.
		/// </summary>
		public void Unlock(List<int> ids = null)
		{
			Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);

			if (ids == null)
			{
				const string lockOrgSql = @"UPDATE [Organisation] SET [IsLocked] = 0;";
				Cloud.SqlConnection.Run(lockOrgSql);

				Cloud.LogAudit("All organisations unlocked.");
				return;
			}

			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					Unlock(id);
					passCount++;
				}
				catch (Exception ex)
				{
					if (!(ex is SharedException))
					{
						Cloud.LogException(ex, $"Exception unlocking organisation: {id}.", "ORGANISATION");
					}
					bulkOperationException.Add(ex, "Organisation", id.ToString(), GetEntityIdentifier(id));
					failCount++;
				}
			}

			bulkOperationException.PassCount = passCount;
			bulkOperationException.FailCount = failCount;

			if (bulkOperationException.Reports.Any())
			{
				throw bulkOperationException;
			}
		}

		/// <summary>
		/// Generates a key from the name and the licence values and stores it in the master
		/// database's licence settings together with those same values. The (int) cast throws if
		/// LicenceCount is null, which is why Create and Update set it to 0 first.
		/// </summary>
		public void UpdateMasterLicenceKey(Entities.Organisation entity)
		{
			using (var masterContext = GetMasterContext(entity.ID, username: "dorlavex"))
			{
				var licenceKey = LicenceHelper.GenerateLicenceKey(
					entity.Name,
					(int)entity.LicenceCount,
					entity.LicenceViewerCount,
					entity.LicenceCRMCount,
					entity.LicenceRebatesCount,
					entity.LicenceFinancialStatements,
					entity.LicenceBudgetingAndForecasting);

				masterContext.LicenceSettings.SetLicenceKey(
					licenceKey,
					entity.Name,
					(int)entity.LicenceCount,
					entity.LicenceViewerCount,
					entity.LicenceCRMCount,
					entity.LicenceRebatesCount,
					entity.LicenceFinancialStatements,
					entity.LicenceBudgetingAndForecasting);
			}
		}

		/// <summary>
		/// authorise false skips the role check for internal callers such as Restore. The
		/// organisation must not be deleted.
		/// </summary>
		public bool Upgrade(int id, bool authorise = true)
		{
			var stopwatch = Stopwatch.StartNew();
			if (authorise)
			{
				Cloud.Authorise(RoleAndActionConstants.Role.Administration_Organisations);
			}

			var entity = GetEntityByID(id);

			var connectionString = entity.SqlServer.ConnectionString("master");

			var createOrUpgradeDatabasesHandler = new CreateOrUpgradeDatabasesHandler(Cloud);
			var createOrUpgradeDatabasesQuery = new CreateOrUpgradeDatabasesQuery
			{
				ConnectionString = connectionString,
				Entity = entity
			};
			// The handler's boolean drives both flags: a failed upgrade locks the organisation and
			// a successful one unlocks it.
			var success = createOrUpgradeDatabasesHandler.Handle(createOrUpgradeDatabasesQuery);

			entity.UpgradeSuccessful = success;
			entity.IsLocked = !success;

			if (success)
			{
				// On success, the licence counts held in the master database are copied back into
				// the cloud record. This context uses no explicit username.
				using (var masterContext = GetMasterContext(id))
				{
					// Only the four counts come from the master database. The two licence flags
					// stay as read from the entity, so they never trigger a change on their own
					// here.
					var organisationModel = CreateModelFromEntity(entity);
					organisationModel.LicenceCount = masterContext.LicenceSettings.Licence_Count;
					organisationModel.LicenceViewerCount = masterContext.LicenceSettings.Licence_Viewer_Count;
					organisationModel.LicenceCRMCount = masterContext.LicenceSettings.Licence_CRM_Count;
					organisationModel.LicenceRebatesCount = masterContext.LicenceSettings.Licence_Rebates_Count;

					UpdateLicenceWithAudit(entity, organisationModel);
				}
			}

			// The save happens even after a failed upgrade, so the lock and the failure flag
			// persist. The version refresh and the SQL user configuration also run in both cases.
			Cloud.Entities.SaveChanges();
			UpdateDorlavexVersion(entity).WaitAndUnwrapException();

			ConfigureQuerySqlUserForOrganisation(entity);
			ConfigureEtlSqlUserForOrganisation(entity);

			var successText = success ? "passed" : "failed";

			Logger.Info("Organisation {organisation.name} with id {orgainsation.id} upgraded in {Elapsed}. Status: {UpgradeStatus}", entity.Name, id, stopwatch.Elapsed, successText);
			Cloud.LogAudit($"Organisation {entity.Name} ({entity.Subdomain}) upgrade {successText}.", "UPGRADE", entity.Subdomain);

			return success;
		}

		/// <summary>
		/// Nullable counts use lifted comparison, so a stored null against an updated 0 counts as a
		/// change.
		/// </summary>
		private static bool IsAtLeastOneLicenceValBeingUpdated(Entities.Organisation existing, Models.Organisation updated)
		{
			return existing.LicenceCount != updated.LicenceCount ||
			       existing.LicenceViewerCount != updated.LicenceViewerCount ||
			       existing.LicenceCRMCount != updated.LicenceCRMCount ||
			       existing.LicenceRebatesCount != updated.LicenceRebatesCount ||
			       existing.LicenceFinancialStatements != updated.LicenceFinancialStatements ||
			       existing.LicenceBudgetingAndForecasting != updated.LicenceBudgetingAndForecasting;
		}

		/// <summary>
		/// Builds the organisation identity from its UUID, subdomain and four connection strings.
		/// The username goes through ExplicitUsernameProvider and may be null.
		/// </summary>
		private MasterContext GetMasterContext(Entities.Organisation entity, string username = null)
		{
			var subdomain = Subdomain.Create(entity.Subdomain);
			var organisation = new CloudOrganisation(OrganisationID.Create(entity.OrganisationUUID), subdomain,
				new ConnectionStrings(entity.MasterConnectionString, entity.SyncConnectionString, entity.RebatesConnectionString, entity.CRMConnectionString));

			var masterContext = new MasterContext(
				organisation,
				new ExplicitUsernameProvider(username));

			var syncFilesLocationSetting = new CloudSyncFilesLocationSetting(Cloud.Settings);
			// The sync files location provider is created only on first use. It captures
			// masterContext, so it reads that context's SystemSettingsRepository.
			masterContext.LazySyncFilesLocationProvider = new Lazy<ISyncFilesLocationProvider>(() =>
				new CloudSyncFilesLocationProvider(syncFilesLocationSetting, masterContext.SystemSettingsRepository,
					subdomain, new DirectoryCreator())
			);

			return masterContext;
		}

		private void CreateAuditLog(string type, Models.Organisation model)
		{
			var builder = new StringBuilder();

			builder.AppendLine($"Organisation {type}:");
			builder.AppendLine($"ID: {model.ID}");
			builder.AppendLine($"Name: {model.Name}");

			// Only "Created" and "Updated" entries list the full details. The other types record
			// the ID and name only.
			if (type == "Created" || type == "Updated")
			{
				builder.AppendLine($"Subdomain: {model.Subdomain}");
				builder.AppendLine($"Full Licence Count: {model.LicenceCount}");
				builder.AppendLine($"Viewer Licence Count: {model.LicenceViewerCount}");
				builder.AppendLine($"CRM Licence Count: {model.LicenceCRMCount}");
				builder.AppendLine($"Rebates Licence Count: {model.LicenceRebatesCount}");
				builder.AppendLine($"FinancialStatements Licence: {model.LicenceFinancialStatements}");
				builder.AppendLine($"Budgeting & Forecasting Licence: {model.LicenceBudgetingAndForecasting}");
				builder.AppendLine($"Master: {model.MasterDatabase}");
				builder.AppendLine($"CRM: {model.CRMDatabase}");
				builder.AppendLine($"Sync: {model.SyncDatabase}");
				builder.AppendLine($"Rebates: {model.RebatesDatabase}");
				builder.AppendLine($"Is Disabled: {model.IsDisabled}");
				builder.AppendLine($"Is Frozen: {model.IsFrozen}");
				builder.AppendLine($"Is Locked: {model.IsLocked}");
			}

			Cloud.LogAudit(builder.ToString(), "ORGANISATION", model.Subdomain);
		}
		/// <summary>
		/// Writes each licence value as a was/now pair. The old values are passed in because the
		/// entity has usually been changed by the time this runs.
		/// </summary>
		private void CreateLicenceAuditLog(Models.Organisation model, int? oldLicenceCount, int? oldLicenceViewerCount, int? oldLicenceCRMCount, int? oldLicenceRebatesCount, bool oldLicenceFinancialStatements, bool oldLicenceBudgetingAndForecasting)
		{
			var builder = new StringBuilder();

			builder.AppendLine($"Organisation Licence Updated:");
			builder.AppendLine($"ID: {model.ID}");
			builder.AppendLine($"Name: {model.Name}");

			builder.AppendLine($"Full Licence Count was: {oldLicenceCount}");
			builder.AppendLine($"Full Licence Count now: {model.LicenceCount}");
			builder.AppendLine($"Viewer Licence Count was: {oldLicenceViewerCount}");
			builder.AppendLine($"Viewer Licence Count now: {model.LicenceViewerCount}");
			builder.AppendLine($"CRM Licence Count was: {oldLicenceCRMCount}");
			builder.AppendLine($"CRM Licence Count now: {model.LicenceCRMCount}");
			builder.AppendLine($"Rebates Licence Count was: {oldLicenceRebatesCount}");
			builder.AppendLine($"Rebates Licence Count now: {model.LicenceRebatesCount}");
			builder.AppendLine($"FinancialStatements Licence was: {oldLicenceFinancialStatements}");
			builder.AppendLine($"FinancialStatements Licence now: {model.LicenceFinancialStatements}");
			builder.AppendLine($"Budgeting & Forecasting Licence was: {oldLicenceBudgetingAndForecasting}");
			builder.AppendLine($"Budgeting & Forecasting Licence now: {model.LicenceBudgetingAndForecasting}");

			Cloud.LogAudit(builder.ToString(), "LICENCE", model.Subdomain);
		}

		private void CreateMarketingPanelAuditLog(Models.Organisation model, string imageURL, string targetURL)
		{
			var builder = new StringBuilder();

			builder.AppendLine($"Organisation Marketing Panel Values Updated:");
			builder.AppendLine($"ID: {model.ID}");
			builder.AppendLine($"Name: {model.Name}");
			builder.AppendLine($"Image URL: {imageURL}");
			builder.AppendLine($"Target URL: {targetURL}");

			Cloud.LogAudit(builder.ToString(), "ORGANISATION", model.Subdomain);
		}

		/// <summary>
		/// Gives the bulk reports a readable label: the organisation name, or the id as text when
		/// no entity is found.
		/// </summary>
		private string GetEntityIdentifier(int id)
		{
			var entity = FindEntityByID(id);
			return entity?.Name ?? id.ToString();
		}

		/// <summary>
		/// Writes each cloud default setting into the organisation's master database as a global
		/// value, with "Default_" removed case-insensitively. For example, "Default_Currency" would
		/// be stored as "Currency". An error is logged, and settings already written stay in place.
		/// </summary>
		private void SetMasterDefaultSettings(Entities.Organisation entity)
		{
			// Used to copy default settings where the organisation's values are non-existent/using master defaults
			try
			{
				using (var masterContext = GetMasterContext(entity, username: "dorlavex"))
				{
					foreach (var setting in Cloud.Settings.GetDefaultSettings())
					{
						var settingName = setting.Name.ReplaceInsensitive("Default_", "");
						masterContext.BaseSettings.SetGlobalValue(settingName, setting.Value);
					}
				}
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception copying default settings.", subdomain: entity.Subdomain);
			}
		}

		/// <summary>
		/// Skips with a logged error when the master database cannot be reached. Otherwise it
		/// assembles the admin connection factory, the credential store backed by master settings,
		/// the user builder and the server facade, then creates or updates the query user. Any
		/// error is logged.
		/// </summary>
		private void ConfigureQuerySqlUserForOrganisation(Entities.Organisation organisation)
		{
			var connectionString = organisation.MasterConnectionString;
			var databaseName = organisation.MasterDatabase;

			if (!SqlHelpers.CanConnectToDatabase(connectionString, databaseName))
			{
				Cloud.UnifiedLoggerProvider.Create(Logger)
					.LogError("ORGANISATION", $"Failed to configure query SQL user for {organisation.Subdomain}",
						new DatabaseAccessException(organisation.MasterDatabase));
				return;
			}

			try
			{
				Logger.Info("Configuring the query SQL user for {organisation}", organisation.Subdomain);
				// Goes through the public ID-based GetMasterContext, which reloads the
				// organisation and excludes deleted ones.
				using (var masterContext = Cloud.Organisations.GetMasterContext(organisation.ID,
					username: "dorlavex"))
				{
					var subdomain = masterContext.Organisation.Subdomain.GetValueOrThrow();
					var dbConnectionFactory =
						new SqlServerAdminDbConnectionFactory(organisation.SqlServer);
					var credentialStore = new OrgSettingBasedCredentialStore(subdomain, masterContext.BaseSettings);
					var dbUserBuilder = new CloudDbUserBuilderFactory(subdomain, Cloud.Settings, masterContext.BaseSettings);
					var dbServer = new SqlServerFacade(dbConnectionFactory, new SqlServerLoginService(dbConnectionFactory),
						new MultiDatabaseUserSetUpService(dbConnectionFactory));

					new QueryUserInstallationService(organisation, credentialStore, masterContext.DatabaseRepository,
						dbUserBuilder, dbServer).CreateOrUpdateQueryUser();

					Logger.Info("Configured the query SQL user for {organisation}", organisation.Subdomain);
				}
			}
			catch (Exception ex)
			{
				Cloud.LogError(
					$"Failed to configure query SQL user for {organisation.Subdomain}",
					"ORGANISATION",
					organisation.Subdomain,
					ex);
			}
		}

		/// <summary>
		/// Same precheck and assembly as the query user, ending with the ETL user installation.
		/// Every failure is logged rather than thrown.
		/// </summary>
		private void ConfigureEtlSqlUserForOrganisation(Entities.Organisation organisation)
		{
			var connectionString = organisation.MasterConnectionString;
			var databaseName = organisation.MasterDatabase;

			if (!SqlHelpers.CanConnectToDatabase(connectionString, databaseName))
			{
				Cloud.LogError(
					$"Creating or updating the ETL SQL user for {organisation.Subdomain} failed",
					"ORGANISATION",
					organisation.Subdomain,
					new DatabaseAccessException(organisation.MasterDatabase));
				return;
			}

			try
			{
				Logger.Info("Creating or updating the ETL SQL user for {subdomain}", organisation.Subdomain);
				using (var masterContext = Cloud.Organisations.GetMasterContext(organisation.ID,
					username: "dorlavex"))
				{
					var subdomain = masterContext.Organisation.Subdomain.GetValueOrThrow();
					var dbConnectionFactory =
						new SqlServerAdminDbConnectionFactory(organisation.SqlServer);
					var credentialStore = new OrgSettingBasedCredentialStore(subdomain, masterContext.BaseSettings);
					var dbUserBuilder =
						new CloudDbUserBuilderFactory(subdomain, Cloud.Settings, masterContext.BaseSettings);
					var dbServer = new SqlServerFacade(dbConnectionFactory, new SqlServerLoginService(dbConnectionFactory),
						new MultiDatabaseUserSetUpService(dbConnectionFactory));

					var databases = masterContext.DatabaseRepository.GetAll();

					new EtlNextGenUserInstallationService(organisation, credentialStore,
						dbUserBuilder, dbServer).CreateOrUpdateEtlNextGenUser();

					Logger.Info("The ETL SQL user for {subdomain} was successfully created or updated",
						organisation.Subdomain);
				}
			}
			catch (Exception ex)
			{
				Cloud.LogError(
					$"Creating or updating the ETL SQL user for {organisation.Subdomain} failed",
					"ORGANISATION",
					organisation.Subdomain,
					ex);
			}
		}

		/// <summary>
		/// The username comes from the master database's settings, and a blank value means there is
		/// nothing to drop. Reading the subdomain happens outside the try block, so a missing
		/// subdomain throws to HardDelete, which logs it.
		/// </summary>
		private void TryDeleteEtlSqlUserLogin(MasterContext masterContext, string sqlConnectionString)
		{
			var subdomain =
				masterContext.Organisation.Subdomain.GetValueOrThrow().Value;
			var username = masterContext.SystemSettingsRepository.EtlSqlUserUsername;
			if (string.IsNullOrWhiteSpace(username))
			{
				return;
			}

			Logger.Info("Deleting the ETL SQL user {Username} for {subdomain}", username, subdomain);
			try
			{
				SQL.DropUser(sqlConnectionString, username);

				Logger.Info("The ETL SQL user {Username} for {subdomain} was successfully deleted", username, subdomain);
			}
			catch (Exception ex)
			{
				Cloud.LogError(
					$"Deleting the ETL SQL user {username} for {subdomain} failed",
					"ORGANISATION",
					subdomain,
					ex);
			}
		}

		/// <summary>
		/// Drops the query user only when its username is recorded in master settings. A drop
		/// failure is logged with the subdomain.
		/// </summary>
		private void TryDeleteQuerySqlUserLogin(MasterContext masterContext, string sqlConnectionString)
		{
			var sqlUsername = masterContext.SystemSettingsRepository.QuerySqlUser_Username;
			var subdomain = masterContext.Organisation.Subdomain_;

			if (!string.IsNullOrWhiteSpace(sqlUsername))
			{
				Logger.Info("Deleting login {sqlUsername} for {organisation}", sqlUsername, subdomain);
				try
				{
					SQL.DropUser(sqlConnectionString, sqlUsername);
					Logger.Info("Deleted login {sqlUsername}", sqlUsername);
				}
				catch (Exception ex)
				{
					Cloud.LogError(
						$"Failed to delete login {sqlUsername} for {subdomain}",
						"ORGANISATION",
						subdomain: subdomain,
						exception: ex);
				}
			}
		}

		/// <summary>
		/// Compares all six licence values but copies only the four counts onto the entity, then
		/// logs a licence audit entry with the values captured beforehand.
		/// </summary>
		private void UpdateLicenceWithAudit(Entities.Organisation existing, Models.Organisation updated)
		{
			var oldLicenceCount = existing.LicenceCount;
			var oldLicenceViewerCount = existing.LicenceViewerCount;
			var oldLicenceCRMCount = existing.LicenceCRMCount;
			var oldLicenceRebatesCount = existing.LicenceRebatesCount;
			var oldLicenceFinancialStatements = existing.LicenceFinancialStatements;
			var oldLicenceBudgetingAndForecasting = existing.LicenceBudgetingAndForecasting;

			if (IsAtLeastOneLicenceValBeingUpdated(existing, updated))
			{
				existing.LicenceCount = updated.LicenceCount;
				existing.LicenceViewerCount = updated.LicenceViewerCount;
				existing.LicenceCRMCount = updated.LicenceCRMCount;
				existing.LicenceRebatesCount = updated.LicenceRebatesCount;

				CreateLicenceAuditLog(updated, oldLicenceCount, oldLicenceViewerCount, oldLicenceCRMCount, oldLicenceRebatesCount, oldLicenceFinancialStatements, oldLicenceBudgetingAndForecasting);
			}
		}

		/// <summary>
		/// Each backup helper returns true when its database name is blank, since there is nothing
		/// to back up, or when the backup succeeds. It returns false after logging any exception.
		/// </summary>
		private bool BackupCRMDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.CRMDatabase))
				{
					Database.Backup(sqlConnectionString, entity.CRMDatabase, timeout: 600);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception backing up CRM database.", "BACKUP", entity.Subdomain);
				return false;
			}
		}

		/// <summary>
		/// The four backups run as separate tasks. Each helper catches its own exceptions, so
		/// WaitAll returns normally and the result is true only if all four returned true.
		/// </summary>
		private bool BackupDatabases(string sqlConnectionString, Entities.Organisation entity)
		{
			var masterTask = Task.Factory.StartNew(() => BackupMasterDatabase(sqlConnectionString, entity));
			var crmTask = Task.Factory.StartNew(() => BackupCRMDatabase(sqlConnectionString, entity));
			var syncTask = Task.Factory.StartNew(() => BackupSyncDatabase(sqlConnectionString, entity));
			var rebatesTask = Task.Factory.StartNew(() => BackupRebatesDatabase(sqlConnectionString, entity));

			Task.WaitAll(masterTask, crmTask, syncTask, rebatesTask);

			return masterTask.Result && crmTask.Result && syncTask.Result && rebatesTask.Result;
		}

		private bool BackupMasterDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.MasterDatabase))
				{
					Database.Backup(sqlConnectionString, entity.MasterDatabase, timeout: 600);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception backing up master database.", "BACKUP", entity.Subdomain);
				return false;
			}
		}

		private bool BackupRebatesDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.RebatesDatabase))
				{
					Database.Backup(sqlConnectionString, entity.RebatesDatabase, timeout: 600);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception backing up rebates database.", "BACKUP", entity.Subdomain);
				return false;
			}
		}

		private bool BackupSyncDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.SyncDatabase))
				{
					Database.Backup(sqlConnectionString, entity.SyncDatabase, timeout: 600);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception backing up sync database.", "BACKUP", entity.Subdomain);
				return false;
			}
		}

		/// <summary>
		/// Each restore helper follows the backup pattern with a longer timeout of 900 and
		/// "ROLLBACK" log entries.
		/// </summary>
		private bool RestoreCRMDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.CRMDatabase))
				{
					Database.Restore(sqlConnectionString, entity.CRMDatabase, timeout: 900);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception restoring CRM database.", "ROLLBACK", entity.Subdomain);
				return false;
			}
		}

		/// <summary>
		/// Runs the four restores in parallel on the same entity, which they only read, and returns
		/// the AND of their results.
		/// </summary>
		private bool RestoreDatabases(string sqlConnectionString, Entities.Organisation entity)
		{
			var masterTask = Task.Factory.StartNew(() => RestoreMasterDatabase(sqlConnectionString, entity));
			var crmTask = Task.Factory.StartNew(() => RestoreCRMDatabase(sqlConnectionString, entity));
			var syncTask = Task.Factory.StartNew(() => RestoreSyncDatabase(sqlConnectionString, entity));
			var rebatesTask = Task.Factory.StartNew(() => RestoreRebatesDatabase(sqlConnectionString, entity));

			Task.WaitAll(masterTask, crmTask, syncTask, rebatesTask);

			return masterTask.Result && crmTask.Result && syncTask.Result && rebatesTask.Result;
		}

		private bool RestoreMasterDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.MasterDatabase))
				{
					Database.Restore(sqlConnectionString, entity.MasterDatabase, timeout: 900);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception restoring master database.", "ROLLBACK", entity.Subdomain);
				return false;
			}
		}

		private bool RestoreRebatesDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.RebatesDatabase))
				{
					Database.Restore(sqlConnectionString, entity.RebatesDatabase, timeout: 900);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception restoring rebates database.", "ROLLBACK", entity.Subdomain);
				return false;
			}
		}

		private bool RestoreSyncDatabase(string sqlConnectionString, Entities.Organisation entity)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(entity.SyncDatabase))
				{
					Database.Restore(sqlConnectionString, entity.SyncDatabase, timeout: 900);
				}

				return true;
			}
			catch (Exception ex)
			{
				Cloud.LogException(ex, "Exception restoring sync database.", "ROLLBACK", entity.Subdomain);
				return false;
			}
		}

		private static bool IsValidUrl(string url)
		{
			Uri uriResult;
			return Uri.TryCreate(url, UriKind.Absolute, out uriResult)
			       && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Gathers every message before throwing a single NotValidException, so the caller sees all
		/// the problems at once.
		/// </summary>
		private void Validate(Models.Organisation model, bool ignoreIsBillable = false)
		{
			var messages = ValidateModel(model);

			if (ignoreIsBillable)
			{
				messages.RemoveAll(message => message.Property == nameof(Models.Organisation.IsBillable));
			}

			// The NOT_UNIQUE messages are copied into a separate list because the loop adds to
			// messages. Enumerating messages itself while adding would throw.
			var notUniqueMessages = messages.Where(message => message.Value == "NOT_UNIQUE").ToList();

			foreach (var message in notUniqueMessages)
			{
				// Only Name and Subdomain are looked up, including deleted rows. When the clash is
				// with a soft-deleted organisation, an extra SOFTDELETED_ORG_ALREADY_EXISTS
				// message is added and the NOT_UNIQUE message stays.
				var existingOrganisation = message.Property switch
				{
					nameof(Models.Organisation.Name) => FindByName(model.Name, true),
					nameof(Models.Organisation.Subdomain) => FindBySubdomain(model.Subdomain, true),
					_ => null
				};

				if (existingOrganisation != null && existingOrganisation.IsDeleted)
				{
					messages.Add(new Message(message.Property, "SOFTDELETED_ORG_ALREADY_EXISTS"));
					continue;
				}
			}

			messages.AddRange(ValidateLicenceCounts(model));

			// SQL server checks run only when a server is chosen. A null result from the handler
			// adds nothing.
			if (model.SqlServerID != null)
			{
				var sqlServer = Cloud.SqlServers.FindEntityByID(model.SqlServerID.Value);

				var sqlServerMessages = new GenerateMessagesRegardingSQLServer().Handle(new GenerateMessagesRegardingSQLServerQuery
				{
					SqlServer = sqlServer,
					Organisation = model
				});

				if (sqlServerMessages != null)
				{
					messages.AddRange(sqlServerMessages);
				}
			}

			// The external DNS check runs only when the subdomain has no other message yet, and
			// .Result blocks until it completes.
			if (DnsContext.HasValue
			    && messages.All(msg => msg.Property != nameof(model.Subdomain)))
			{
				var subdomain = Subdomain.Create(model.Subdomain);
				if (DnsContext.Value.CheckDnsEntryExistsElsewhereAsync(subdomain).Result)
				{
					messages.Add(new Message(nameof(model.Subdomain), "NOT_GLOBALLY_UNIQUE"));
				}
			}

			if (messages.Any())
			{
				throw new NotValidException(new Report(nameof(Models.Organisation), model.ID.ToString(), messages));
			}
		}

		/// <summary>
		/// Null counts are validated as 0. A new organisation, with ID 0, is checked through
		/// LicenceHelper against 0. An existing one is checked through its own master database's
		/// licence settings.
		/// </summary>
		private List<Message> ValidateLicenceCounts(Models.Organisation model)
		{
			var licenceCountMessages = new LicenceCountMessages();

			var fullCount = model.LicenceCount.GetValueOrDefault();
			var viewerCount = model.LicenceViewerCount.GetValueOrDefault();
			var crmCount = model.LicenceCRMCount.GetValueOrDefault();
			var rebatesCount = model.LicenceRebatesCount.GetValueOrDefault();

			if (model.ID == 0)
			{
				licenceCountMessages.FullCount = LicenceHelper.ValidateFullLicenceCountString(fullCount.ToString(), 0);
				licenceCountMessages.ViewerCount = LicenceHelper.ValidateViewerLicenceCountString(viewerCount.ToString(), 0);
				licenceCountMessages.CRMCount = LicenceHelper.ValidateCRMLicenceCountString(crmCount.ToString(), 0);
				licenceCountMessages.RebatesCount = LicenceHelper.ValidateRebatesLicenceCountString(rebatesCount.ToString(), 0);
			}
			else
			{
				using (var masterContext = GetMasterContext(model.ID))
				{
					licenceCountMessages.FullCount = masterContext.LicenceSettings.ValidateFullLicenceCountString(fullCount.ToString());
					licenceCountMessages.ViewerCount = masterContext.LicenceSettings.ValidateViewerLicenceCountString(viewerCount.ToString());
					licenceCountMessages.CRMCount = masterContext.LicenceSettings.ValidateCRMLicenceCountString(crmCount.ToString());
					licenceCountMessages.RebatesCount = masterContext.LicenceSettings.ValidateRebatesLicenceCountString(rebatesCount.ToString());
				}
			}

			var licenceCountValidationMessagesHandler = new ConvertMessageStringToMessageForLicenceCount();
			var licenceCountValidationMessagesQuery = new GenerateValidationMessageForLicenceCountQuery
			{
				LicenceCountMessages = licenceCountMessages
			};
			var licenceCountValidationMessages = licenceCountValidationMessagesHandler.Handle(licenceCountValidationMessagesQuery);
			return licenceCountValidationMessages;
		}

		/// <summary>
		/// True only when configuration is present and its HubId is non-empty. Absent configuration
		/// gives false.
		/// </summary>
		private bool IsHubSpotEnabled()
		{
			return Configuration.Map(config => !string.IsNullOrEmpty(config.HubId)).GetValueOrDefault(false);
		}

		/// <summary>
		/// The validator receives the organisations set and the flag from IsHubSpotEnabled, and
		/// returns its messages as a list that Validate then extends.
		/// </summary>
		private List<Message> ValidateModel(Models.Organisation organisation)
		{
			var validator = new Models.Organisations.ContextValidator(Cloud.Entities.Organisations, IsHubSpotEnabled());
			return validator.ValidateAndReturnMessages(organisation);
		}
	}
}
