using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.RealTime;

/// <summary>
/// Creates the database builders that real-time updates load stream data with.
/// </summary>
interface IStreamDataBuildContext
{
    DatabaseBuilder CreateRealTimeDatabaseBuilder(string databaseName, bool isFinanceDatabase, Models.Project.Project project);
}
