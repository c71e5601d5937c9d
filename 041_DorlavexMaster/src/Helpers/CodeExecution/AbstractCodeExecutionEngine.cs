using Dorlavex.Master.Exceptions;
using Shared.EF.Context;
using Shared.Extensions;
using Shared.Job;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using static Dorlavex.Constants.CodeExecution;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	/// <summary>
	/// Runs a runnable and, for a job, keeps the run's state on the job record: In Progress while
	/// it runs, then Complete, Canceled or Failed with the server's messages as the job message.
	/// With storeResults the last result table is copied into the job's result table.
	/// </summary>
	internal abstract class AbstractCodeExecutionEngine<T> : ICodeExecutionEngine<T> where T : IRunnable
	{
		protected OutputDelegate _outputHandlers;

		protected AbstractCodeExecutionEngine(IBoundSqlConnectionFactory sqlConnectionFactory, Action preExecutionAction)
		{
			SqlConnectionFactory = sqlConnectionFactory;
			PreExecutionAction = preExecutionAction;
		}

		protected IBoundSqlConnectionFactory SqlConnectionFactory { get; }

		private Action PreExecutionAction { get; }

		/// <summary>
		/// The table the run produced, if any.
		/// </summary>
		protected DataTable Results { get; set; }

		protected abstract void ExecuteCode(T runnable, CancellationToken cancellationToken);

		/// <summary>
		/// Runs the code outside any job; its output goes to the given handler.
		/// </summary>
		public void Run(T runnable, CancellationToken cancellationToken, OutputDelegate outputHandlers)
		{
			_outputHandlers = outputHandlers;
			PreExecutionAction?.Invoke();
			ExecuteCode(runnable, cancellationToken);
		}

		public void RunAsJob(IJobInfo job, IDbContext jobDbContext, T runnable, CancellationToken cancellationToken, bool storeResults)
		{
			if (!storeResults)
			{
				Run(runnable, cancellationToken, _ => { });
				return;
			}

			var output = new StringBuilder();

			job.JobStatus = JobStatuses.IN_PROGRESS;
			job.JobStart = DateTime.UtcNow;
			job.JobFinished = null;
			job.JobMessage = null;
			jobDbContext.SaveChanges();

			try
			{
				Run(runnable, cancellationToken, message => output.AppendLine(message));
				StoreResults(job);

				if (output.Length == 0)
				{
					output.AppendLine(Messages.COMPLETED_SUCCESSFULLY);
				}

				job.JobStatus = JobStatuses.COMPLETE;
			}
			catch (OperationCanceledException)
			{
				output.AppendLine(Messages.EXECUTION_CANCELLED);
				job.JobStatus = JobStatuses.CANCELED;
			}
			catch (Exception ex)
			{
				output.AppendLine(ex.GetMessage());
				job.JobStatus = JobStatuses.FAILED;
				throw new JobRunException(job, ex);
			}
			finally
			{
				job.JobMessage = output.ToString();
				job.JobFinished = DateTime.UtcNow;
				jobDbContext.SaveChanges();
			}
		}

		/// <summary>
		/// Replaces the job's result table with the last result of this run; a run with no result
		/// leaves no table.
		/// </summary>
		private void StoreResults(IJobInfo job)
		{
			using (var connection = SqlConnectionFactory.CreateSqlConnection())
			{
				connection.DropTable(job.ResultTableName, job.ResultSchemaName);

				if (Results == null || Results.Columns.Count == 0)
				{
					return;
				}

				var columns = Results.Columns.Cast<DataColumn>().Select(c => (c.ColumnName, ToSqlType(c.DataType))).ToList();
				connection.CreateTable(job.ResultTableName, columns, job.ResultSchemaName);

				using (var bulkCopy = connection.CreateBulkCopy(SqlBulkCopyOptions.Default))
				{
					bulkCopy.SetDestinationTableName($"{job.ResultSchemaName.QuoteIdentifier()}.{job.EscapedResultTableName}");
					foreach (DataColumn column in Results.Columns)
					{
						bulkCopy.AddColumnMapping(column.ColumnName, column.ColumnName);
					}

					bulkCopy.WriteToServer(Results);
				}
			}
		}

		private static string ToSqlType(Type type)
		{
			var sqlTypes = new Dictionary<Type, string>
			{
				{ typeof(bool), "bit" },
				{ typeof(byte), "tinyint" },
				{ typeof(short), "smallint" },
				{ typeof(int), "int" },
				{ typeof(long), "bigint" },
				{ typeof(decimal), "decimal(38, 10)" },
				{ typeof(float), "real" },
				{ typeof(double), "float" },
				{ typeof(DateTime), "datetime2" },
				{ typeof(DateTimeOffset), "datetimeoffset" },
				{ typeof(TimeSpan), "time" },
				{ typeof(Guid), "uniqueidentifier" },
				{ typeof(byte[]), "varbinary(max)" },
			};

			return sqlTypes.TryGetValue(type, out var sqlType) ? sqlType : "nvarchar(max)";
		}
	}
}
