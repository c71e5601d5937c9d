/*
 * Writes one build log entry as a row of the [Log] table over the build SQL connection. Any
 * exception attached to the entry is folded into the stored detail text.
 */
using System.Data.SqlClient;
using Shared.Extensions;
using Shared.Logging.Destination;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

class BuildLogDestination : ILogDestination<LogEntry>
{
	public BuildLogDestination(IWrappedDBConnection buildSqlConnection)
	{
		BuildSqlConnection = buildSqlConnection;
	}

	private IWrappedDBConnection BuildSqlConnection { get; }

	public void Save(LogEntry logEntry)
	{
		try
		{
			// With an exception attached, the detail becomes "Error loading '<Detail>'.", a
			// newline, then the trimmed exception message. Otherwise Detail is stored as it is.
			var logDetail = logEntry.Exception != null
				? $"Error loading '{logEntry.Detail}'. {System.Environment.NewLine}" +
				  $"{logEntry.Exception.GetMessage().Trim()}"
				: logEntry.Detail;

			BuildSqlConnection.ExecuteSqlCommand(@"insert into [Log] (Moment, Type, Title, Detail) values (@moment, @type, @title, @detail);",
							new[]
			{
				new SqlParameter("@moment", logEntry.LogDateTime),
				new SqlParameter("@type", logEntry.LogType),
				new SqlParameter("@title", logEntry.Title),
				new SqlParameter("@detail", logDetail),
			});
		}
		catch (System.Exception exception)
		{
			// Any failure, whether in building the detail or in the insert, is rethrown wrapped,
			// with the original exception kept as the inner exception.
			throw new System.Exception("Error writing to log table.", exception);
		}
	}

	public void SaveAll(System.Collections.Generic.ICollection<LogEntry> logEntries)
	{
		throw new System.NotImplementedException();
	}
}
