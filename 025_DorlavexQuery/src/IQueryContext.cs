/*
 * Supplies the shared services that query handlers use: logging, connection details, formatting,
 * licensed modules, period and calendar lookups, and per-user restrictions.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Logging;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Logging.Destination;

namespace Dorlavex.Query
{
	public interface IQueryContext
	{
		ILogDestination<ExceptionEntry> ExceptionLogDestination { get; }

		ILogDestination<InfoEntry> InfoLogDestination { get; }

		string MasterConnectionString { get; }

		IUserMeasureFormattingProvider UserMeasureFormattingProvider { get; }

		string UserOrGlobalTranCount { get; }

		IModules LicensedModules { get; }

		/// <summary>
		/// The result handler calls this after every successful query, passing the elapsed
		/// milliseconds and the UTC start time.
		/// </summary>
		void LogQuery(IQueryRequest query, int duration, System.DateTime startTime);

		/// <summary>
		/// May return null.
		/// </summary>
		string? GetFinancialStatementsCashFlowBankAccounts(
			int databaseID, int statementID);

		IEnumerable<System.DateTime> GetWorkingDaysForCalendar(
			string calendarName,
			System.DateTime start,
			System.DateTime end);

		IDefinedPeriodRetriever CreateDefinedPeriodRetriever(DatabaseMetadata databaseMetadata, IQueryUser queryUser);

		/// <summary>
		/// Gives the user's restrictions for one database.
		/// </summary>
		NormalizedRestriction GetRestrictionForDatabase(int databaseId, IQueryUser queryUser);
	}
}
