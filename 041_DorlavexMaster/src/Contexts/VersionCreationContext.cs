/*
 * Creates new design versions for a database, giving each the next Number after the current latest
 * one and skipping the write when the project content is unchanged. CreateIfUnique normalizes the
 * incoming project JSON. It then checks that the caller edited the latest version and that the
 * rebate rules allow the change. After that it hands the model to Create, which adds the row,
 * flags the database for a rebuild and saves. Revert copies an older version's project into a new
 * model and sends it through the same path with the staleness check bypassed.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Database;
using static Dorlavex.Database.Metadata.Property;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Logging.Instrumentation;

namespace Dorlavex.Master.Contexts
{
	public class VersionCreationContext : EntityContext<DatabaseProjectVersion, EFVersion>, IVersionCreationContext
	{
		private const string CLASS_NAME = "VersionCreationContext";
		private readonly Database.IDatabaseBuildFlagManager _databaseBuildFlagManager;
		private readonly IDateTimeProvider _dateTimeProvider;
		private readonly IMasterEntities _masterEntities;
		private readonly IRebatesBreakingChangeValidator _rebatesBreakingChangeValidator;

		private readonly IAuthorisationRequestor _user;

		public VersionCreationContext(
			IMasterEntities masterEntities,
			Database.IDatabaseBuildFlagManager databaseBuildFlagManager,
			IAuthorisationRequestor user,
			IDateTimeProvider dateTimeProvider,
			IRebatesBreakingChangeValidator rebatesBreakingChangeValidator) : base(masterEntities)
		{
			_databaseBuildFlagManager = databaseBuildFlagManager;
			_user = user;
			_masterEntities = masterEntities;
			_dateTimeProvider = dateTimeProvider;
			_rebatesBreakingChangeValidator = rebatesBreakingChangeValidator;
		}

		/// <summary>
		/// The build trigger flag is set before SaveChanges. model.ID is read back after saving, so
		/// the caller gets the ID of the stored row.
		/// </summary>
		public void Create(DatabaseProjectVersion model)
		{
			using var activity = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
			Validate(model);
			var entity = new EFVersion();
			MapModelToEntity(model, entity);
			_masterEntities.EFVersions.Add(entity);
			_databaseBuildFlagManager.SetBuildTriggerFlag(model.DatabaseID, TriggerBuildFlagsEnum.DesignModified);
			_masterEntities.SaveChanges();
			model.ID = entity.ID;
		}

		public DatabaseProjectVersion CreateIfUnique(DatabaseProjectVersion model, bool bypassModelVersionValidation = false)
		{
			using var activity = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
			var project = JsonConvert.DeserializeObject<Project>(model.Project);
			// reclaculate change logs on server
			if (model.ChangeLogs == null)
			{
				// Change logs the caller supplies are kept, and only a null ChangeLogs is filled
				// from the project. The project's own logs are then cleared, so they are stored in
				// ChangeLogs and do not make two projects differ at the comparison below.
				model.ChangeLogs = JsonConvert.SerializeObject(project.ChangeLogs);
			}
			

			project.ChangeLogs.Clear();

			var database = _masterEntities.EFDatabases.Find(model.DatabaseID);
			if (database == null) throw new NotFoundException(typeof(Models.Database), model.DatabaseID.ToString());

			if (database.IsFinance)
			{
				//Since we're saving a db directly from a model we need to make sure some minimum set of updates is always applied to a db to make it finance
				//Suppress empty dims and streams should already be false but we will still update it just in case
				project.Options["SuppressEmptyDimensionsAndStreams"] = "false";
			}

			model.Project = project.ToString();

			var latestForDatabase = GetLatestForDatabase(model.DatabaseID);
			if (latestForDatabase != null)
			{
				// When the serialized text equals the latest version's project, that version is
				// returned without saving, so a design resubmitted unchanged adds no row.
				if (latestForDatabase.Project == project.ToString()) return latestForDatabase;

				// Unless bypassed, the model's Number must equal the latest Number. For example,
				// submitting changes based on Number 4 while Number 5 exists fails with
				// DesignVersionFoundToBeOutdated.
				if (!bypassModelVersionValidation && latestForDatabase.Number != model.Number)
				{
					throw new NotValidException(errorKey: "DesignVersionFoundToBeOutdated");
				}

				// The latest stored project is compared with the new one. The Error string of a
				// failed result becomes the error key of the thrown exception.
				var rebateValidationResult = _rebatesBreakingChangeValidator.ValidateChange(
					model.DatabaseID,
					Project.FromString(latestForDatabase.Project),
					project);

				if (rebateValidationResult.IsFailure)
				{
					throw new NotValidException(errorKey: rebateValidationResult.Error);
				}
			}

			// Missing identifiers are filled only after the equality check, and the project is
			// serialized again so the stored JSON contains them.
			project.SetMissingEntityIdentifiers();

			model.Project = project.ToString();
			// The first version of a database gets 1; otherwise the new Number is the latest plus
			// one, so a latest Number of 5 gives 6.
			model.Number = latestForDatabase == null ? 1 : latestForDatabase.Number + 1;
			model.IsNew = true;
			Create(model);
			return model;
		}

		public DatabaseProjectVersion Revert(int databaseID, int versionID)
		{
			using var activity = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
			// The version to revert to is found by its Number within the database, and its
			// ModifiedOn goes into the change log entry.
			var model = GetByVersionIDDatabaseID(databaseID, versionID);
			var modifiedBy = _user.Username;
			var logs = new List<ChangeLog>
			{
				new ChangeLog
				{
					Type = "CL_RevertedFrom_",
					Values = new List<object> { new { Value = model.ModifiedOn, Type = DataType.DateTime } }
				}
			};
			// Number stays at its default and the bypass flag is set, so the staleness check is
			// skipped and CreateIfUnique assigns the next Number. If the old project equals the
			// latest one, the latest version is returned and no row is added.
			var newModel = new DatabaseProjectVersion
			{
				DatabaseID = databaseID,
				ModifiedOn = _dateTimeProvider.GetDateTimeUtcNow(),
				ModifiedBy = modifiedBy,
				Project = model.Project,
				UserID = _user.ID,
				ChangeLogs = JsonConvert.SerializeObject(logs)
			};
			return CreateIfUnique(newModel, bypassModelVersionValidation: true);
		}

		private DatabaseProjectVersion GetByVersionIDDatabaseID(int databaseID, int versionID)
		{
			return CreateModelFromEntity(VersionContext.GetByVersionIDDatabaseID(_masterEntities.EFVersions, databaseID, versionID));
		}

		private DatabaseProjectVersion GetLatestForDatabase(int databaseID)
		{
			return CreateModelFromEntity(VersionContext.GetLatestForDatabase(_masterEntities.EFVersions, databaseID));
		}

		private static void Validate(DatabaseProjectVersion model)
		{
			VersionContext.Validate(model);
		}
	}
}
