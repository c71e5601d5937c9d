/*
 * Satisfies the build logger interface by discarding every entry it receives.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

public class NoOpBuildLogger : IBuildLogger
{
	public void Log(LogEntry logEntry, bool doMirror = true)
	{
	}
}
