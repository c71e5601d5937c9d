using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.SharedModels.CustomActions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Threading;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	/// <summary>
	/// Builds the custom actions API for one run against the organisation of a master context: open
	/// connections to its master, sync, CRM and rebates databases, the run's parameters, its own temp
	/// folder under the temp files location, and the sub-APIs. Disposing it closes what it opened.
	/// </summary>
	public class CustomActionApiFactory : ICustomActionApiFactory, IDisposable
	{
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public CustomActionApiFactory(MasterContext master, string filesRelativePath, bool isAdHoc)
		{
			Master = master;
			FilesRelativePath = filesRelativePath;
			IsAdHoc = isAdHoc;
		}

		private MasterContext Master { get; }
		private string FilesRelativePath { get; }
		private bool IsAdHoc { get; }

		public ICustomActionsAPI CreateFor(ICSharpCodePackage runnable, CancellationToken cancellationToken, OutputDelegate outputHandlers)
		{
			var parameters = new ExpandoObject();
			var parameterValues = (IDictionary<string, object>)parameters;
			foreach (var parameter in runnable.Parameters ?? new Dictionary<string, object>())
			{
				parameterValues[parameter.Key] = parameter.Value;
			}

			var sync = Track(new SyncAPI(Master, IsAdHoc));

			return new CustomActionAPI(
				OpenConnection(Master.MasterConnectionString),
				OpenConnection(Master.SyncConnectionString),
				OpenConnection(Master.CRMConnectionString),
				OpenConnection(Master.RebatesConnectionString),
				parameters,
				GetTempFilesLocation(),
				cancellationToken,
				new DatabaseAPI(Master),
				runnable.CreateParametersApi(),
				new QueryAPI(Master.Favourites, Master.Query, Master.DatabaseMetadataProvider),
				new SftpAPI(),
				sync,
				new SmtpAPI(Master),
				outputHandlers);
		}

		/// <summary>
		/// Null when no temp files location is configured; otherwise the run's folder, created when
		/// missing.
		/// </summary>
		private string GetTempFilesLocation()
		{
			if (string.IsNullOrEmpty(Master.TempFilesLocation))
			{
				return null;
			}

			var location = Path.Combine(Master.TempFilesLocation, FilesRelativePath);
			Directory.CreateDirectory(location);
			return location;
		}

		/// <summary>
		/// An organisation without such a database gets no connection.
		/// </summary>
		private SqlConnection OpenConnection(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				return null;
			}

			var connection = Track(new SqlConnection(connectionString));
			connection.Open();
			return connection;
		}

		private TDisposable Track<TDisposable>(TDisposable disposable) where TDisposable : IDisposable
		{
			_disposables.Add(disposable);
			return disposable;
		}

		public void Dispose()
		{
			foreach (var disposable in _disposables)
			{
				disposable.Dispose();
			}

			_disposables.Clear();
		}
	}
}
