/*
 * Reads and updates stored design versions of a database. Each version holds its project as a JSON
 * string and has a Number that counts versions within that database. The static lookups take a
 * DbSet directly, so VersionCreationContext can reuse the same queries and validation without an
 * instance. Project reads deserialize the newest version's JSON into a Project. The repaired
 * variant then passes that project, with the database's finance flag, to the injected validator.
 */
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.EF;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using IProjectValidator = Dorlavex.Master.Helpers.DatabaseBuild.IProjectValidator;

namespace Dorlavex.Master.Contexts
{
	public class VersionContext : EntityContext<DatabaseProjectVersion, EFVersion>, IVersionContext , IEntityTypeContext<DatabaseProjectVersion, EFVersion>, IProjectProvider
	{
		private Database.IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }

		private IProjectValidator ProjectValidator { get; }

		private IMasterEntities MasterEntities { get; }

		public VersionContext(IMasterEntities masterEntities, Database.IDatabaseBuildFlagManager databaseBuildFlagManager, IProjectValidator projectValidator) : base(masterEntities)
		{
			DatabaseBuildFlagManager = databaseBuildFlagManager;
			MasterEntities = masterEntities;
			ProjectValidator = projectValidator;
		}

		public void Update(DatabaseProjectVersion model)
		{
			Validate(model);
			var entity = GetEntityByID(model.ID);
			MapModelToEntity(model, entity);
			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// The set is filtered to one database before Query runs, so the paging and the itemsTotal
		/// that Query sets cover only this database's versions.
		/// </summary>
		public PageResponse<DatabaseProjectVersion> GetAllForDatabase(int databaseID, PageRequest request)
		{
			var itemsTotal = 0;
			var entities = MasterEntities.EFVersions.Where(v => v.DatabaseID == databaseID);
			entities = Query(out itemsTotal, entities, request);
			return new PageResponse<DatabaseProjectVersion>(CreateModelsFromEntities(entities), itemsTotal);
		}


		public DatabaseProjectVersion GetByID(int id)
		{
			var entity = GetEntityByID(id);
			return CreateModelFromEntity(entity);
		}


		public DatabaseProjectVersion GetByVersionIDDatabaseID(int databaseID, int versionID)
		{
			var entity = GetByVersionIDDatabaseID(MasterEntities.EFVersions, databaseID, versionID);
			return CreateModelFromEntity(entity);
		}

		/// <summary>
		/// Matches on Number within the database, not on the row ID; for example, databaseID 7 with
		/// versionID 3 finds the row for database 7 whose Number is 3. It throws NotFoundException
		/// when no such row exists.
		/// </summary>
		internal static EFVersion GetByVersionIDDatabaseID(System.Data.Entity.DbSet<EFVersion> versionsDbSet, int databaseID, int versionID)
		{
			var entity = versionsDbSet.FirstOrDefault(x => x.DatabaseID == databaseID && x.Number == versionID);
			if (entity == null)
			{
				throw new NotFoundException(typeof(DatabaseProjectVersion));
			}
			return entity;
		}


		public DatabaseProjectVersion GetLatestForDatabase(int databaseID)
		{
			var entity = GetLatestForDatabase(MasterEntities.EFVersions, databaseID);
			return CreateModelFromEntity(entity);
		}

		/// <summary>
		/// Ordering by Number descending makes FirstOrDefault return the highest-numbered version
		/// of the database, or null when it has none; for example, Numbers 1, 2 and 5 give the row
		/// with 5.
		/// </summary>
		internal static EFVersion? GetLatestForDatabase(System.Data.Entity.DbSet<EFVersion> versionsDbSet, int databaseID)
		{
			return versionsDbSet.OrderByDescending(y => y.Number).FirstOrDefault(v => v.DatabaseID == databaseID);
		}


		/// <summary>
		/// Returns the latest actual project corresponding to the database
		/// </summary>
		public IProject GetLatestProjectForDatabase(int databaseID)
		{
			return GetLatestProjectByDatabaseID(databaseID);
		}

		/// <summary>
		/// Returns the latest actual project corresponding to the database
		/// </summary>
		public Project GetLatestProjectByDatabaseID(int databaseID)
		{
			var version = GetLatestForDatabase(databaseID);
			if (version == null)
			{
				throw new NotFoundException(typeof(Project));
			}

			// The stored string is JSON and is deserialized on every call, so each caller gets a
			// new Project object it can change without touching the stored text.
			var project = JsonConvert.DeserializeObject<Project>(version.Project);
			return project;
		}

		/// <summary>
		/// Gets a repaired version of the latest design
		/// </summary>
		public IProject GetLatestRepairedProjectByDatabaseID(int databaseID)
		{
			// The project is loaded first, so a database with no versions fails with a Project
			// NotFoundException before the database row is looked up.
			var project = GetLatestProjectByDatabaseID(databaseID);
			var database = MasterEntities.EFDatabases.Find(databaseID);
			if (database == null)
			{
				throw new NotFoundException(typeof(Models.Database), databaseID.ToString());
			}

			bool isfinance = database.IsFinance;
			return ProjectValidator.GetRepairedProject(project, isfinance);
		}

		/// <summary>
		/// Internal and static so that VersionCreationContext can share it. An empty result returns
		/// early, and any message throws NotValidException labelled with the version ID.
		/// </summary>
		internal static void Validate(DatabaseProjectVersion model)
		{
			var validationResult = ValidateModel(model);
			if (!validationResult.Any()) return;

			throw new NotValidException(new Report("Version", model.ID.ToString(), validationResult));
		}
	}
}
