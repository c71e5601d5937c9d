/*
 * Declares the database context on top of IDatabaseStatusProvider. It covers builds, user access
 * and ownership, settings, schedules, size and usage, connection strings, version history and
 * conversion of metadata into a project. It also exposes the project service and a query handler
 * for rename statements.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Models;

namespace Dorlavex.Master.Contexts.Interfaces;

public interface IDatabaseContext : IDatabaseStatusProvider
{
	IDatabaseProjectService DatabaseProjectService { get; }
	/// <summary>
	/// Build takes the request, settings and options together with a CancellationTokenSource, not
	/// just a token. It also takes the DatabaseStatus passed as preQueueStatus and a rebates-source
	/// flag, and it returns a DatabaseBuildResult.
	/// </summary>
	DatabaseBuildResult Build(BuildRequest buildRequest,  BuildSettings buildSettings, BuildRequestOptions buildRequestOptions, CancellationTokenSource cancellationTokenSource, DatabaseStatus preQueueStatus, bool databaseIsRebatesSource);
	void AddUserAccess(int databaseID, int userID);
	void CancelHungBuild(int databaseID);
	void ConvertMetadataToProject(int id, DatabaseMetadata databaseMetadata);
	/// <summary>
	/// Maps each user ID to a HashSet of database IDs, so no database ID repeats within one user's
	/// set.
	/// </summary>
	Dictionary<int, HashSet<int>> GetUserIdToDatabaseIds();
	Models.Database GetByIDWithExclusiveLock(int databaseID);
	string GetConnectionString(string databaseName);
	string GetDatabasePrefix();
	IEnumerable<Owner> GetOwnersForDatabase(int databaseID);
	IQueryHandler<RenameStatementQuery, Statement> GetRenameStatementsHandler();
	DatabaseSetting GetSettings(int databaseID);
	decimal GetSize(string databaseName);
	bool HasBuildingFailed(string databaseBuildName);
	void PopulateHistory(int id, Project project, bool firstRun);
	void RemoveLastVersion(int id);
	void SetDatabaseNameToFormalName(int databaseID);
	void SetUsersAsOwners(int databaseID, IEnumerable<int> ownerIds);
	void UpdateUsage(int databaseID);
	void Update(Models.Database model);
	void UpdateSchedule(int databaseID, BuildSchedule schedule);
	/// <summary>
	/// Takes a source ID and returns the database models for that source.
	/// </summary>
	IEnumerable<Models.Database> GetAllReadyToBuildAfterSyncOfSource(int sourceID);
}
