/*
 * Manages saved query favourites in the master database: reading them, creating, updating and
 * deleting them, sharing them with folders and users, and managing their external IDs and expiry
 * dates. Each public change first asks the favourite authoriser or the requestor for rights, then
 * maps the model onto the Entity Framework entity, writes external-ID changes to the audit log and
 * saves. Create, Update and UpdateSharing start a master transaction before their first save and
 * commit it only after SetSharedFolders and SetSharedUsers, which save on their own, have run.
 * Bulk deletes and external-link removals collect per-item failures into one
 * BulkOperationException. A favourite's Description is stored as the notes inside its query XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Handlers;
using Dorlavex.Master.Handlers.DeleteFavourite;
using Dorlavex.Master.Handlers.RemoveShare;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Dorlavex.Identity;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using Shared.Validation;
using Favourite = Dorlavex.Master.Models.Favourite;
using Folder = Dorlavex.Master.Models.Folder;
using User = Dorlavex.Master.Models.User;

namespace Dorlavex.Master.Contexts
{
	public partial class FavouriteContext : EntityContext<Favourite, Entities.Favourite>, IInternalFavouriteContext, IEntityTypeContext<Favourite, Entities.Favourite>, IUserPurgeable, IFavouriteContext
	{
		internal FavouriteContext(
			IMasterEntities masterEntities,
			IFavouriteAuthoriser favouriteAuthoriser,
			IQueryXmlHelpers queryXmlHelpers,
			IInternalLogAuditContext auditLogger,
			IBookmarkContext bookmarkContext,
			IMasterDbContextTransactionManager masterDbContextTransactionManager,
			IUnauthenticatedUserContext unauthenticatedUserContext,
			IDateTimeProvider dateTimeProvider,
			IAuthorisationRequestor applicationUser,
			IApplicationErrorLogger logErrorLogger,
			IMasterSqlConnectionCache masterSqlConnectionCache,
			ICommandHandler<DeleteFavouriteCommand> deleteFavouriteCommandHandler,
			ICommandHandler<RemoveShareCommand> removeShareCommandHandler,
			IUserFavouriteContext userFavouriteContext
		) : base(masterEntities)
		{
			MasterEntities = masterEntities;
			FavouriteAuthoriser = favouriteAuthoriser;
			QueryXmlHelpers = queryXmlHelpers;
			AuditLogger = auditLogger;
			BookmarkContext = bookmarkContext;
			MasterDbContextTransactionManager = masterDbContextTransactionManager;
			UnauthenticatedUserContext = unauthenticatedUserContext;
			DateTimeProvider = dateTimeProvider;
			ApplicationUser = applicationUser;
			LogErrorLogger = logErrorLogger;
			MasterSqlConnectionCache = masterSqlConnectionCache;
			DeleteFavouriteCommandHandler = deleteFavouriteCommandHandler;
			RemoveShareCommandHandler = removeShareCommandHandler;
			UserFavouriteContext = userFavouriteContext;
		}

		/// <summary>
		/// Get-only properties set once by the constructor and never replaced afterwards.
		/// </summary>
		private IInternalLogAuditContext AuditLogger { get; }
		private IBookmarkContext BookmarkContext { get; }
		private IMasterDbContextTransactionManager MasterDbContextTransactionManager { get; }
		private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }
		private IDateTimeProvider DateTimeProvider { get; }
		private IAuthorisationRequestor ApplicationUser { get; }
		private IApplicationErrorLogger LogErrorLogger { get; }
		private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
		private ICommandHandler<DeleteFavouriteCommand> DeleteFavouriteCommandHandler { get; }
		private ICommandHandler<RemoveShareCommand> RemoveShareCommandHandler { get; }
		private IMasterEntities MasterEntities { get; }
		private IFavouriteAuthoriser FavouriteAuthoriser { get; }
		private IQueryXmlHelpers QueryXmlHelpers { get; }
		private IUserFavouriteContext UserFavouriteContext { get; }

		public void AuthoriseAdministrativeRead()
		{
			// Checks the same right name that lets SetSharedExternalUsers accept external users.
			ApplicationUser.Authorise("Administration_Favourites");
		}

		public void Create(Favourite model)
		{
			// Authorisation runs before the transaction starts, so a refusal leaves no transaction
			// open. A null existing entity marks this as a new favourite.
			FavouriteAuthoriser.AuthoriseCreate();
			FavouriteAuthoriser.AuthoriseSetOwner(model);
			FavouriteAuthoriser.AuthoriseSetExternalID(model, null);

			MasterDbContextTransactionManager.StartMasterDbContextTransaction();

			// ModifiedOn is stamped before Validate, so validation sees the final model.
			model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
			Validate(model);

			var entity = new Entities.Favourite();

			MapModelToEntity(model, entity);
			MasterEntities.Favourites.Add(entity);

			// Audit entries for a new favourite record null as the old value and are written only
			// for values that are actually set.
			if (!string.IsNullOrWhiteSpace(entity.ExternalID))
			{
				AuditLogger.LogExternalIDUpdated(entity, null, entity.ExternalID, ApplicationUser);
			}
			if (entity.ExternalIDExpiresOn != null)
			{
				AuditLogger.LogExternalIDExpiresOnUpdated(entity, null, entity.ExternalIDExpiresOn, ApplicationUser);
			}

			// This save is needed so the database assigns entity.ID before the share methods look
			// the favourite up by ID.
			MasterEntities.SaveChanges();

			model.ID = entity.ID;

			// A null list leaves sharing untouched. An empty list goes through SetSharedFolders,
			// which removes every folder that is not listed.
			if (model.SharedFolders != null)
			{
				SetSharedFolders(model.ID, model.SharedFolders);
			}

			if (model.SharedUsers != null)
			{
				SetSharedUsers(model.ID, model.SharedUsers);
			}

			// The commit is reached only if validation, the save and both share calls all succeed.
			MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
		}

		public void Delete(int id, bool deleteShareIfNotTheOwner = false, int? userToDeleteForId = null)
		{
			var entity = GetEntityByID(id);

			// Rights are checked against the loaded entity; the handler then performs the audited
			// delete, and the changes it stages are saved here.
			FavouriteAuthoriser.AuthoriseDelete(entity);
			DeleteFavouriteCommandHandler.Handle(new DeleteFavouriteCommand()
			{
				FavouriteID = id,
				WithAudit = true,
				DeleteShareIfNotTheOwner = deleteShareIfNotTheOwner,
				UserToDeleteForId = userToDeleteForId,
			});

			MasterEntities.SaveChanges();
		}

		public void RemoveShare(int id)
		{
			// Hands the share removal to the command handler and saves whatever it staged.
			RemoveShareCommandHandler.Handle(new RemoveShareCommand()
			{
				FavouriteID = id,
			});

			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// Each id is deleted and saved on its own, so the deletes that succeed before a failure
		/// stay saved. For example, with ids [1,2,3] where 2 fails, the method throws with
		/// PassCount 2 and FailCount 1. An empty list returns without throwing.
		/// </summary>
		public void Delete(List<int> ids)
		{
			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					Delete(id);
					passCount++;
				}
				catch (Exception e)
				{
					// SharedExceptions are reported only in the bulk result; any other exception
					// is also written to the error log.
					if (!(e is SharedException)) { LogErrorLogger.LogException(e, "EXCEPTION"); }
					// Each report names the favourite, falling back to its id when it cannot be
					// found.
					bulkOperationException.Add(e, "Favourite", id.ToString(), GetEntityIdentifier(id));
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

		public PageResponse<Favourite> GetAll(PageRequest request, UserId ownerID, int databaseID = 0, int folderID = 0, string search = null, bool includeSharedFolders = false, bool includeSharedUsers = false)
		{
			// Filter arguments of 0, or a null or blank search, mean no filter. The search is
			// case-insensitive because both sides are lowercased in the query.
			FavouriteAuthoriser.AuthoriseRead(folderID, ownerID);

			IQueryable<Entities.Favourite> results = MasterEntities.Favourites;
			if (databaseID != 0)
				results = results.Where(f => f.DatabaseID == databaseID);
			if (folderID != 0)
				results = results.Where(fav => fav.Folders.Any(f => (f.ID == folderID)));
			if (ownerID.Value != 0)
				results = results.Where(f => f.OwnerID.HasValue && (f.OwnerID.Value == ownerID.Value));
			if (!string.IsNullOrWhiteSpace(search))
				results = results.Where(f => f.Name.ToLower().Contains(search.ToLower()));

			// Description lives inside the query XML, so it cannot be sorted in the database. When
			// it is the sort column (compared ignoring case), Query gets a default PageRequest
			// instead of the caller's, and the caller's paging is applied to the models in memory.
			var sortInMemory = request.SortColumn?.ToLower() == nameof(Favourite.Description).ToLower();
			var query = Query(out var totalCount, results, sortInMemory ? new PageRequest() : request).ToList();
			var resultsInMemory = CreateModelsFromEntities(query);

			// This Select is deferred, so the share lookups run when the final ToList enumerates,
			// once for each model it reaches.
			resultsInMemory = resultsInMemory.Select(model =>
			{
				if (includeSharedFolders) { model.SharedFolders = GetSharedFolders(model.ID); }
				if (includeSharedUsers) { model.SharedUsers = GetSharedUsers(model.ID); }

				return model;
			});

			if (sortInMemory)
			{
				resultsInMemory = resultsInMemory.AsQueryable().ApplyPageRequest(request);
			}

			return new PageResponse<Favourite>(resultsInMemory.ToList(), totalCount);
		}

		public IEnumerable<Favourite> GetAllForUser(UserId userID)
		{
			// Collects every favourite the user can reach: ones they own, ones shared with them
			// directly, and ones in their folders.
			var user = UnauthenticatedUserContext.GetEntityById(userID);

			var favourites = user.Favourites.AsEnumerable();
			// Union drops repeats, so a favourite the user both owns and reaches through a folder
			// appears once.
			favourites = favourites.Union(user.UserFavourites.Select(uf => uf.Favourite));
			foreach (var userFolder in user.UserFolders)
			{
				favourites = favourites.Union(userFolder.Folder.Favourites);
			}

			// Only return favourites that the current user has rights to see
			var userDatabaseIDs = user.UserDatabases.Select(ud => ud.DatabaseID);
			// For example, if the user's databases are {1,4}, a favourite on database 2 that is
			// shared with them is dropped. CleanUpSubscriptions relies on this same visibility
			// rule.
			favourites = favourites.Where(f => userDatabaseIDs.Contains(f.DatabaseID));

			// Sort resulting favourites to be in alphabetical order
			favourites = favourites.OrderBy(f => f.Name);

			return CreateModelsFromEntities(favourites);
		}

		public Favourite GetByExternalID(string externalID)
		{
			// A null or blank ID returns null without querying.
			if (string.IsNullOrWhiteSpace(externalID)) { return null; }

			// The match is case-insensitive and ignores surrounding whitespace on the argument.
			// SingleOrDefault throws if more than one favourite matches; Validate keeps
			// ExternalIDs unique, ignoring case.
			var entity = MasterEntities.Favourites.Include("Owner").SingleOrDefault(f => (f.ExternalID != null && f.ExternalID.ToLower() == externalID.Trim().ToLower()));

			return CreateModelFromEntity(entity);
		}

		/// <summary>
		/// Both share flags default to true, and each one adds a separate lookup.
		/// </summary>
		public Favourite GetByID(int id, bool includeSharedUsers = true, bool includeSharedFolders = true)
		{
			var entity = GetEntityByID(id);

			var model = CreateModelFromEntity(entity);
			if (includeSharedFolders)
			{
				model.SharedFolders = GetSharedFolders(id);
			}
			if (includeSharedUsers)
			{
				model.SharedUsers = GetSharedUsers(id);
			}

			return model;
		}

		public Favourite GetFavouriteForOwnerAndName(int ownerID, string favouriteName)
		{
			// First throws when no favourite has exactly this owner and name.
			var entity = MasterEntities.Favourites.First(f => f.Name == favouriteName && f.OwnerID == ownerID);

			return CreateModelFromEntity(entity);
		}

		public IEnumerable<Favourite> GetFavouritesInFolder(int folderID)
		{
			var results = MasterEntities.Favourites.Where(favourite => favourite.Folders.Any(folder => folder.ID == folderID));

			return CreateModelsFromEntities(results);
		}

		public IEnumerable<Favourite> GetFavouritesWithExternalLinksForOwnerAndDatabase(UserId ownerID, int databaseID)
		{
			// Returns only favourites that have a non-null external ID.
			var results = MasterEntities.Favourites.Where(f => f.OwnerID == ownerID.Value && f.DatabaseID == databaseID && f.ExternalID != null); ;

			return CreateModelsFromEntities(results);
		}

		public User GetOwner(int id)
		{
			var existingFavourite = GetEntityByID(id);

			// Maps the favourite's Owner navigation through the user context.
			return UnauthenticatedUserContext.CreateModelFromEntity(existingFavourite.Owner);
		}

		public QueryXml GetQueryXml(int id)
		{
			// Parses the stored query XML of the favourite.
			return QueryXml.FromXml(GetEntityByID(id).Xml);
		}

		public bool IsAlert(int id)
		{
			return GetQueryXml(id).IsAlert();
		}

		public bool IsFavouriteQueryMatchPersistedFavourite(QueryXml incomingQuery, Favourite favourite)
		{
			// Parses the persisted favourite's XML and lets the helpers compare it with the
			// incoming query.
			var queryXml = QueryXmlHelpers.ConvertFromXmlString(favourite.Xml);
			return QueryXmlHelpers.DoesIncomingQueryMatchOriginalQuery(incomingQuery, queryXml);
		}

		void IUserPurgeable.PurgeForUser(EFUser user)
		{
			// Purging removes only favourites that are owned by the user and are not shared with
			// users, not in any folder and not part of a solution.
			DeleteAllPurePersonalFavouritesForUser(user);
		}

		public void RemoveExternalLink(int id)
		{
			FavouriteAuthoriser.AuthoriseAdministrativeRemoveExternalID();

			var entity = GetEntityByID(id);
			//Log the activity
			var externalID = entity.ExternalID;
			entity.ExternalID = null;

			AuditLogger.LogExternalIDUpdated(entity, externalID, null, ApplicationUser);

			// Each call saves on its own.
			MasterEntities.SaveChanges();
		}

		[Obsolete("Use the version of this method which takes in ids and checks for the correct permissions")]
		public void WithoutAuth_RemoveExternalLinks(IEnumerable<Favourite> favourites)
		{
			foreach (var favourite in favourites)
			{
				var entity = GetEntityByID(favourite.ID);
				// The audit entry is written before the ID is cleared so that it still reads the
				// old value. One save at the end covers the whole batch.
				AuditLogger.LogExternalIDUpdated(entity, entity.ExternalID, null, ApplicationUser);
				entity.ExternalID = null;
			}

			MasterEntities.SaveChanges();
		}

		public void RemoveExternalLinks(List<int> ids = null)
		{
			if (ids == null)
			{
				// A null list means every favourite in the table.
				ids = MasterEntities.Favourites.Select(f => f.ID).ToList();
			}
			var bulkOperationException = new BulkOperationException();
			var passCount = 0;
			var failCount = 0;

			foreach (var id in ids)
			{
				try
				{
					// Each id goes through RemoveExternalLink, so each one is authorised and saved
					// separately; failures are collected as in the bulk Delete.
					RemoveExternalLink(id);
					passCount++;
				}
				catch (Exception e)
				{
					if (!(e is SharedException)) { LogErrorLogger.LogException(e, "EXCEPTION"); }
					bulkOperationException.Add(e, "Favourite", id.ToString(), GetEntityIdentifier(id));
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

		public void Update(Favourite model)
		{
			var entity = GetEntityByID(model.ID);

			// The favourite's owner is not authorised here as it is in Create; only the update
			// itself and the external ID are checked.
			FavouriteAuthoriser.AuthoriseUpdate(entity);
			FavouriteAuthoriser.AuthoriseSetExternalID(model, entity);

			MasterDbContextTransactionManager.StartMasterDbContextTransaction();

			model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
			Validate(model);

			// The old values are captured before MapModelToEntity overwrites them, so the audit
			// entries can show the change from old to new.
			var oldExternalID = entity.ExternalID;
			var oldExpiresOn = entity.ExternalIDExpiresOn;
			MapModelToEntity(model, entity);
			AuditLogger.LogExternalIDUpdated(entity, oldExternalID, entity.ExternalID, ApplicationUser);
			AuditLogger.LogExternalIDExpiresOnUpdated(entity, oldExpiresOn, entity.ExternalIDExpiresOn, ApplicationUser);

			MasterEntities.SaveChanges();

			model.ID = entity.ID;
			// As in Create, a null share list leaves that kind of sharing untouched.
			if (model.SharedFolders != null)
			{
				SetSharedFolders(model.ID, model.SharedFolders);
			}

			if (model.SharedUsers != null)
			{
				SetSharedUsers(model.ID, model.SharedUsers);
			}

			MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
		}

		public void UpdateSharing(Favourite model)
		{
			// Changes only the external ID, its expiry date and the shares; the name, XML and
			// description are left as stored.
			var entity = GetEntityByID(model.ID);

			FavouriteAuthoriser.AuthoriseUpdateSharing(entity);
			FavouriteAuthoriser.AuthoriseSetExternalID(model, entity);

			MasterDbContextTransactionManager.StartMasterDbContextTransaction();

			// ModifiedOn is stamped and a save is made only when the external link changes.
			if (model.ExternalID != entity.ExternalID || model.ExternalIDExpiresOn != entity.ExternalIDExpiresOn)
			{
				var oldExternalID = entity.ExternalID;
				var oldExpiresOn = entity.ExternalIDExpiresOn;
				entity.ExternalID = model.ExternalID;
				entity.ExternalIDExpiresOn = model.ExternalIDExpiresOn;

				entity.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

				// Each audit entry is written only for the field that changed. For example, a new
				// expiry date with the same ID logs only ExpiresOn.
				if (model.ExternalID != oldExternalID)
				{
					AuditLogger.LogExternalIDUpdated(entity, oldExternalID, entity.ExternalID, ApplicationUser);
				}

				if ((model.ExternalIDExpiresOn != oldExpiresOn))
				{
					AuditLogger.LogExternalIDExpiresOnUpdated(entity, oldExpiresOn, entity.ExternalIDExpiresOn, ApplicationUser);
				}

				MasterEntities.SaveChanges();
			}

			if (model.SharedFolders != null)
			{
				SetSharedFolders(model.ID, model.SharedFolders);
			}

			if (model.SharedUsers != null)
			{
				SetSharedUsers(model.ID, model.SharedUsers);
			}

			MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
		}

		/// <summary>
		/// Only stages the removal: the caller must call SaveChanges. The audit entry is written
		/// before the entity is removed.
		/// </summary>
		public void Delete(Entities.Favourite favourite, bool withAudit = false)
		{
			if (withAudit)
			{
				AuditLogger.LogFavouriteDeleted(ApplicationUser, favourite);
			}

			MasterEntities.Favourites.Remove(favourite);
		}

		private void DeleteAllPurePersonalFavouritesForUser(EFUser userEntity)
		{
			// ToList takes a snapshot of the matches, so removals that Entity Framework carries
			// back into userEntity.Favourites do not change the collection being looped over.
			foreach (var removedFavourites in userEntity.Favourites.Where(favourite => !favourite.UserFavourites.Any() && !favourite.Folders.Any() && favourite.Solution == null).ToList())
			{
				Delete(removedFavourites, true);
			}
		}

		/// <summary>
		/// Copies each owned favourite's stored fields to the new owner, including its ExternalID.
		/// Folder and user shares are not copied, and nothing is saved here, so the caller must
		/// call SaveChanges.
		/// </summary>
		public void CloneForUser(UserId fromUserID, UserId toUserID)
		{
			var fromUser = UnauthenticatedUserContext.GetEntityById(fromUserID);
			foreach (var fromFavourite in fromUser.Favourites)
			{
				var toFavourite = new Entities.Favourite
				{
					OwnerID = toUserID.Value,
					DatabaseID = fromFavourite.DatabaseID,
					ExternalID = fromFavourite.ExternalID,
					ExternalIDExpiresOn = fromFavourite.ExternalIDExpiresOn,
					Name = fromFavourite.Name,
					ReportProcedure = fromFavourite.ReportProcedure,
					Sequence = fromFavourite.Sequence,
					SolutionID = fromFavourite.SolutionID,
					SolutionItemIdentifier = fromFavourite.SolutionItemIdentifier,
					Xml = fromFavourite.Xml,
					ModifiedOn = DateTimeProvider.GetDateTimeUtcNow(),
				};
				MasterEntities.Favourites.Add(toFavourite);
			}
		}

		private IEnumerable<Folder> GetSharedFolders(int favouriteID)
		{
			var favourite = GetEntityByID(favouriteID);

			// Builds lightweight Folder models holding only ID and Name from the favourite's
			// folder collection.
			return favourite.Folders.Select(folder => new Folder { ID = folder.ID, Name = folder.Name });
		}

		private IEnumerable<User> GetSharedUsers(int favouriteID)
		{
			// Turns the favourite's user links into the shared user models.
			var allUsersFavourites = UserFavouriteContext.GetAllForFavourite(favouriteID, true);
			return allUsersFavourites.Select(uf => uf.User);
		}

		public Dictionary<int, DateTime> GetLastOpenedDateForFavourite()
		{
			// Gives the latest LastOpened time for each EntityID across both Favourite and Alert
			// log entries, grouped by EntityID only. IDs with no log entry are left out of the
			// dictionary.
			var logRecentQuery = "select [EntityID], MAX([LastOpened]) as LastOpened\r\n                            from [dbo].[LogRecent]\r\n                            where [EntityType] in ('Favourite', 'Alert')\r\n                            group by [EntityID]";
			return MasterSqlConnectionCache.WrappedSqlConnection
				.DataTable(logRecentQuery)
				.ToDictionary<int, DateTime>("EntityID", "LastOpened");
		}

		#region PRIVATE METHODS

		protected override void MapEntityToModel(Entities.Favourite entity, Favourite model)
		{
			// The base mapping runs first; Description then comes from the XML notes. It is null
			// when the XML is blank or has no fave section.
			base.MapEntityToModel(entity, model);

			// map additional meta notes field
			model.Description = string.IsNullOrWhiteSpace(entity.Xml) ? null : QueryXml.FromXml(entity.Xml).Fave?.Notes;
		}

		protected override void MapModelToEntity(Favourite model, Entities.Favourite entity)
		{
			base.MapModelToEntity(model, entity);

			// map additional meta notes field
			var xml = QueryXml.FromXml(entity.Xml);

			if (xml.Fave == null)
			{
				// fave XML can be null if query accessed directly via query API
				xml.Fave = new QueryXml.FaveXml();
			}

			xml.Fave.Notes = model.Description;

			entity.Xml = xml.ToString();
		}

		private string GetEntityIdentifier(int id)
		{
			// Looks the favourite up without failing and gives its name, or the id as text when it
			// is missing; for example, a missing 42 gives "42".
			return FindEntityByID(id)?.Name ?? id.ToString();
		}

		/// <summary>
		/// Makes the favourite's folders match the requested set. For example, existing {1,2} and
		/// requested {2,3} removes 1 and adds 3.
		/// </summary>
		public void SetSharedFolders(int favouriteID, IEnumerable<Folder> sharedFolders)
		{
			FavouriteAuthoriser.AuthoriseShareWithFolders();

			var favourite = GetEntityByID(favouriteID);

			var existingFolders = favourite.Folders.ToList();
			var folderIDs = sharedFolders.Select(folder => folder.ID);
			var foldersToBeDeleted = existingFolders.Where(f => !folderIDs.Contains(f.ID));
			var idsToAdd = folderIDs.Where(id => !existingFolders.Select(f => f.ID).Contains(id));

			foreach (var folder in foldersToBeDeleted) { favourite.Folders.Remove(folder); }
			foreach (var id in idsToAdd) { favourite.Folders.Add(MasterEntities.Folders.Find(id)); }

			// Runs after the folder edits, so the access check sees the new folder set before the
			// save.
			CleanUpSubscriptions(favouriteID);

			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// External users (ID 0) have no account yet, so nothing is stored for them here; the share
		/// is made when they have an account and the favourite is shared again. Naming them needs the
		/// same rights as for dashboards: an administrator of favourites may, and for a user with
		/// external links and sharing rights it is not yet available.
		/// </summary>
		private void SetSharedExternalUsers(int favouriteID, IEnumerable<User> externalUsers)
		{
			// Users with both ExternalLinks and ShareWithUsers get NotImplementedException, even
			// if they are also administrators, because this check comes first.
			if (ApplicationUser.IsAuthorised("ExternalLinks") && ApplicationUser.IsAuthorised("ShareWithUsers"))
			{
				throw new NotImplementedException("Sharing with external users is not yet available");
			}

			if (ApplicationUser.IsAuthorised("Administration_Favourites"))
			{
				return;
			}

			throw new NotAuthorisedException();
		}

		public void SetSharedUsers(int favouriteID, IEnumerable<User> sharedUsers)
		{
			FavouriteAuthoriser.AuthoriseShareWithUsers();

			// Handle any external users - we can't do anything with these yet, since they don't exist - person can be required to create an account
			// before the favourite can be shared with them... at which point this method will be called again, so this should work in the future
			var externalUsers = sharedUsers.Where(user => user.ID == 0);
			// SetSharedExternalUsers either returns or throws, and it runs before anything is
			// changed, so a refusal leaves the shares as they were.
			if (externalUsers.Any())
			{
				SetSharedExternalUsers(favouriteID, externalUsers);
			}

			// Now, that we've dealt with any potential external users, use the regular workflow

			var usersToRemoveFavouriteFromBookmarks = new List<int>();

			var favourite = GetEntityByID(favouriteID);

			// Makes the user links match the requested users other than the external ones. For
			// example, with owner 5, existing {5,7} and requested {7,9}, user 5 is removed without
			// a bookmark cleanup because 5 is the owner, and user 9 is added marked New.
			var existingUserFavourites = favourite.UserFavourites.ToList();
			var userIDs = sharedUsers.Where(user => user.ID != 0).Select(user => user.ID);
			var usersToBeDeleted = existingUserFavourites.Where(uf => !userIDs.Contains(uf.UserID));
			foreach (var user in usersToBeDeleted)
			{
				favourite.UserFavourites.Remove(user);
				if (user.UserID != favourite.OwnerID)
				{
					usersToRemoveFavouriteFromBookmarks.Add(user.UserID);
				}
			}
			if (usersToRemoveFavouriteFromBookmarks.Any())
			{
				// Bookmarks for this favourite are cleared for the users who lost their share.
				BookmarkContext.CleanupBookmarksForEntityAndUsers("Favourite", favourite.ID.ToString(), usersToRemoveFavouriteFromBookmarks);
			}
			var idsToAdd = userIDs.Where(id => !existingUserFavourites.Select(uf => uf.UserID).Contains(id));
			foreach (var id in idsToAdd)
			{
				favourite.UserFavourites.Add(new Entities.UserFavourite
				{
					UserID = id,
					New = true
				});
			}

			// Subscriptions are checked again after the share change and before the save.
			CleanUpSubscriptions(favouriteID);

			MasterEntities.SaveChanges();
		}

		private void CleanUpSubscriptions(int favouriteID)
		{
			// Removes each subscription whose user can no longer reach the favourite according to
			// GetAllForUser. This works out that user's full set of visible favourites once per
			// subscription.
			var entity = GetEntityByID(favouriteID);

			// A snapshot is taken because subscriptions are removed inside the loop.
			var null_subs = entity.Subscribes.ToList();
			foreach (var sub in null_subs)
			{
				var userID = UserId.From(sub.UserID);
				var favourites = GetAllForUser(userID);

				if (!favourites.Any(f => f.ID == favouriteID))
				{
					MasterEntities.EFSubscribes.Remove(sub);
				}
			}
		}

		public bool CheckUniqueNameInFolders(Favourite model, IEnumerable<int> folderIDs)
		{
			// Returns false at the first folder that holds another favourite with the same name.
			// The model itself is excluded by ID, and an empty list returns true.
			foreach (var folderID in folderIDs)
			{
				var folderEntity = MasterEntities.Folders.Find(folderID);
				var isUnique = !folderEntity.Favourites.Any(f => f.ID != model.ID && f.Name == model.Name);
				if (!isUnique)
				{
					return false;
				}
			}
			return true;
		}

		private void Validate(Favourite model)
		{
			// Collects every message before throwing, so one NotValidException reports all the
			// problems found.
			var messages = ValidateModel(model);

			// unique name for this user
			if (MasterEntities.Favourites.Any(f => f.ID != model.ID && f.OwnerID == model.OwnerID && f.Name == model.Name))
			{
				messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
			}

			if (model.SharedFolders != null)
			{
				var sharedFolderIds = model.SharedFolders.Select(folder => folder.ID);
				var isUniqueInEachFolder = CheckUniqueNameInFolders(model, sharedFolderIds);
				if (!isUniqueInEachFolder)
				{
					messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE_IN_FOLDER"));
				}
			}

			if (!string.IsNullOrWhiteSpace(model.ExternalID))
			{
				// must have an owner to set an ID - the owner of the favourite can never change and external ID must be unique for that owner
				if (!model.OwnerID.HasValue) { messages.Add(new Message(nameof(model.ExternalID), "CANNOT_SET_EXTERNALID_IF_NO_OWNER")); }
			}

			// This finds the stored row with this ID whose owner differs and whose external ID
			// equals the new one, ignoring case. For example, favourite 10 owned by user 3 with
			// "abc", moved to owner 4 while keeping "abc", gets this message.
			if (!string.IsNullOrWhiteSpace(model.ExternalID))
			{
				// the external ID must change if the owner changes
				if (MasterEntities.Favourites.Any(f => f.ID == model.ID && f.OwnerID != model.OwnerID && f.ExternalID != null && f.ExternalID.ToLower() == model.ExternalID.ToLower())) { messages.Add(new Message(nameof(model.ExternalID), "EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES")); }
			}

			if (!string.IsNullOrWhiteSpace(model.ExternalID))
			{
				// unique when not null across all favourites
				if (MasterEntities.Favourites.Any(f => f.ID != model.ID && f.ExternalID != null && f.ExternalID.ToLower() == model.ExternalID.ToLower())) { messages.Add(new Message(nameof(model.ExternalID), "NOT_UNIQUE")); }
			}

			if (messages.Any())
				throw new NotValidException(new Report(nameof(Favourite), model.ID.ToString(), messages));
		}

		#endregion PRIVATE METHODS
	}
}
