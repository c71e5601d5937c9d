/*
 * Executes a SQL custom action. Placeholders are resolved, the text is split into batches on GO
 * lines, and every batch runs on one connection through the same command, parameters, timeout and
 * cancellation registration. Results is the last table of the last batch that returned any tables,
 * or null if none did.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Repositories;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	internal class SqlExecutionEngine : AbstractCodeExecutionEngine<SqlCustomAction>
	{
		public SqlExecutionEngine(
			ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
			ISystemSettingRepository systemSettingsRepository,
			IBoundSqlConnectionFactory sqlConnectionFactory,
			bool isSyncScriptPreview = false,
			Action preExecutionAction = null)
			: base(sqlConnectionFactory, preExecutionAction)
		{
			// A sync-script preview uses the default timeout; any other run uses the system
			// setting.
			Timeout = isSyncScriptPreview ? Dorlavex.Constants.CodeExecution.DEFAULT_TIMEOUT : systemSettingsRepository.Custom_Action_Timeout;
			CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
		}

		private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }
		private int Timeout { get; set; }

		protected override void ExecuteCode(SqlCustomAction runnable, CancellationToken cancellationToken)
		{
			string codeText = CoreDatabasePlaceholderResolver.GetPlaceholderResolvedString(runnable.CodeText);
			IList<SqlParameter> convertedParameters = ConvertToSqlParameters(runnable.Parameters);
			DataSet dataSet = null;

			using (var connection = SqlConnectionFactory.CreateSqlConnection())
			{
				connection.SetInfoMessageOutputHandlers(_outputHandlers);

				using (var cmd = connection.CreateSqlCommand(codeText))
				{
					cmd.CommandTimeout = Timeout;

					foreach (SqlParameter parameter in convertedParameters)
					{
						cmd.Parameters.Add(parameter);
					}

					using (cancellationToken.Register(cmd.Cancel))
					using (var adapter = new SqlDataAdapter(cmd))
					{
						// GO splits only after a newline. "SELECT 1\nGO\nSELECT 2" yields "SELECT
						// 1", "\n" and "SELECT 2", because the captured newline group is also
						// returned, and the empty-batch check skips it.
						foreach (var batchText in Regex.Split(codeText, @"\n\s*GO\s*(\n|$)", RegexOptions.IgnoreCase))
						{
							// Checked between batches; cmd.Cancel, registered above, handles a
							// batch already running.
							cancellationToken.ThrowIfCancellationRequested();

							// Skip empty batches or batches containing just "GO"
							if (string.IsNullOrWhiteSpace(batchText) || batchText.ToLower() == "go")
							{
								continue;
							}

							cmd.CommandText = batchText;
							var resultSet = new DataSet();
							adapter.Fill(resultSet);

							if (resultSet.Tables.Count > 0)
							{
								dataSet = resultSet;
							}
						}
					}
				}
			}

			// A cancellation requested after the last batch still throws instead of setting
			// Results.
			cancellationToken.ThrowIfCancellationRequested();

			Results = dataSet?.Tables[dataSet.Tables.Count - 1];
		}

		private static IList<SqlParameter> ConvertToSqlParameters(IDictionary<string, object> parameters)
		{
			if (parameters == null)
			{
				return new List<SqlParameter>();
			}

			// A null dictionary gives no parameters. A null value becomes DBNull.Value, and keys
			// are used as parameter names exactly as given.
			return parameters.Select(p => new SqlParameter(p.Key, p.Value ?? DBNull.Value)).ToList();
		}
	}
}
