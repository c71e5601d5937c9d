/*
 * Carries SQL text and its already resolved parameter values for the SQL execution engine.
 * FromCustomAction does the same as the constructor.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	internal class SqlCustomAction : IRunnable
	{
		public SqlCustomAction(string sql, IDictionary<string, object> resolvedParameters)
		{
			CodeText = sql;
			Parameters = resolvedParameters;
		}

		public string CodeText { get; }

		public IDictionary<string, object> Parameters { get; }

		public static SqlCustomAction FromCustomAction(string sql, IDictionary<string, object> resolvedParameters) => new SqlCustomAction(sql, resolvedParameters);
	}
}
