using System;
using System.Data.SqlClient;
using System.Dynamic;
using System.Threading;
using Newtonsoft.Json.Linq;
using NLog;
using Dorlavex.SharedModels.CustomActions;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.CustomAction
{
	/// <summary>
	/// Context object handed to a custom action script; it exposes the connections, parameters and
	/// sub-APIs for one execution.
	/// </summary>
	public class CustomActionAPI : ICustomActionsAPI
	{
		private object _parameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomActionAPI"/> class.
		/// </summary>
		/// <param name="masterConnection">The master connection providing access to the master database for the organisation on which the custom action is being executed.</param>
		/// <param name="syncConnection">The sync connection providing access to the sync database for the organisation on which the custom action is being executed.</param>
		/// <param name="crmConnection">The CRM connection providing access to the CRM (Atlas) database on which the custom action is being executed</param>
		/// <param name="rebatesConnection">The rebates connection providing access to the rebates database for the organisation on which the custom action is being executed.</param>
		/// <param name="parameters">The parameters passed into the custom action by the organisation on which the custom action is being executed.</param>
		/// <param name="tempFilesLocation">The location to which all temp files must be saved.</param>
		/// <param name="cancellationToken">Cancellation token that will support the graceful termination of custom action execution</param>
		/// <param name="database">API for interacting with the Dorlavex database</param>
		/// <param name="parametersApi">API for getting and setting the parameter values</param>
		/// <param name="queryApi">API for querying Dorlavex data</param>
		/// <param name="sftpApi">API for interacting with SFTP files</param>
		/// <param name="sync">API for interacting with Dorlavex data sync</param>
		/// <param name="smtp">API for interacting with SMTP to send emails</param>
		public CustomActionAPI(
			SqlConnection masterConnection,
			SqlConnection syncConnection,
			SqlConnection crmConnection,
			SqlConnection rebatesConnection,
			ExpandoObject parameters,
			string tempFilesLocation,
			CancellationToken cancellationToken,
			IDatabaseAPI database,
			IParametersAPI parametersApi,
			IQueryAPI queryApi,
			ISftpAPI sftpApi,
			ISyncAPI sync,
			ISmtpAPI smtp,
			OutputDelegate outputHandlers)
		{
			MasterConnection = masterConnection;
			SyncConnection = syncConnection;
			CrmConnection = crmConnection;
			RebatesConnection = rebatesConnection;
			// Goes through the setter, which does not log the deprecation warning; only reading
			// Parameters does.
			Parameters = parameters;
			TempFilesLocation = tempFilesLocation;
			CancellationToken = cancellationToken;
			Database = database;
			Parameter = parametersApi;
			Query = queryApi;
			SFTP = sftpApi;
			Sync = sync;
			// Utilities is created here rather than injected, and it has a public setter so it can
			// be replaced after construction.
			Utilities = new Utilities();
			SMTP = smtp;
			OutputHandlers = outputHandlers;
		}

		/// <summary>
		/// Gets cancellation token that will support the graceful termination of custom action execution
		/// </summary>
		public CancellationToken CancellationToken { get; }

		/// <summary>
		/// Gets API for interacting with the Dorlavex database
		/// </summary>
		public IDatabaseAPI Database { get; }

		public SqlConnection MasterConnection { get; }

		/// <summary>
		/// Gets API for getting and setting the parameter values/>.
		/// </summary>
		public IParametersAPI Parameter { get; }

		/// <summary>
		/// Gets the parameters passed into the custom action by the organisation on which the custom action is being executed.
		/// </summary>
		/// <value>The parameters.</value>
		[Obsolete("Please use the 'Parameter' property instead.")]
		public dynamic Parameters
		{
			get
			{
				// Every read of Parameters writes this warning to the output handlers, so reading
				// it in a loop repeats the warning.
				OutputLine("Warning: 'Parameters' is deprecated. Please use 'Parameter.Get' instead.");
				return _parameters;
			}
			set { _parameters = value; }
		}

		/// <summary>
		/// Gets API for querying Dorlavex data
		/// </summary>
		public IQueryAPI Query { get; }

		public SqlConnection RebatesConnection { get; }

		/// <summary>
		/// Gets API for interacting with SFTP files
		/// </summary>
		public ISftpAPI SFTP { get; }

		/// <summary>
		/// Gets API for interacting with SMTP to send emails
		/// </summary>
		public ISmtpAPI SMTP { get; }

		/// <summary>
		/// Gets API for interacting with Dorlavex data sync
		/// </summary>
		public ISyncAPI Sync { get; }

		public SqlConnection SyncConnection { get; }

		/// <summary>
		/// Gets the location to which all temp files must be saved.
		/// </summary>
		/// <value>The temp files location.</value>
		public string TempFilesLocation { get; }

		public IUtilities Utilities { get; set; }

		public SqlConnection CrmConnection { get; }

		private OutputDelegate OutputHandlers { get; }

		public void Output(object value)
		{
			// Strings pass through unchanged and other values go through ToString; a null value
			// reaches the handlers as null. With no handlers, output is dropped.
			OutputHandlers?.Invoke(value as string ?? value?.ToString());
		}

		public void OutputLine(object value)
		{
			Output(value);
			// The newline is sent as a separate output call after the value.
			Output(Environment.NewLine);
		}
	}
}
