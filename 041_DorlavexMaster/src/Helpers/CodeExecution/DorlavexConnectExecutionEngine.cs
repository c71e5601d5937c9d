/*
 * Executes one connector run: it loads the run and its version, migrates the connector, builds its
 * parameters, picks the best matching branch and runs that branch's C# code while streaming
 * timestamped output. The run record is set to Started before the code runs. In the finally block
 * it receives its final status, the full collected output and the finish time, whether the code
 * finished, was cancelled or threw. After a completed, non-cancelled run, NextVersionIDInSequence
 * may be set from the connector's schedule trigger.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual;
using Dorlavex.Master.Helpers.CodeExecution.Output;
using Shared.DateTimeProvider;
using Shared.Models;
using Shared.Sql.Connection;
using Shared.Time;
using Dorlavex.Master.Abstractions.Connector;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	public class DorlavexConnectExecutionEngine
	{
		public DorlavexConnectExecutionEngine(
			MasterContext masterContext,
			IDateTimeProvider dateTimeProvider,
			IConnectorRunInfoStation connectorRunInfoStation,
			IMasterSqlConnectionFactory masterSqlConnectionFactory
		)
		{
			MasterContext = masterContext;
			// Debug info stays false when the setting is missing or is not a valid boolean.
			if (bool.TryParse(ConfigurationManager.AppSettings.Get("EnableCSharpCustomActionDebugInfo"), out bool enableDebugging))
			{
				EnableCSharpCustomActionDebugInfo = enableDebugging;
			}

			ConnectorRepository = new ConnectorRepository(masterContext.MasterEntities);
			DorlavexConnectContext = masterContext.DorlavexConnectContext;
			DorlavexConnectVersionContext = masterContext.DorlavexConnectVersionContext;
			DorlavexConnectRunContext = masterContext.DorlavexConnectRunContext;
			DorlavexConnectMetadataContext = masterContext.DorlavexConnectMetadataContext;
			DateTimeProvider = dateTimeProvider;
			ConnectorRunInfoStation = connectorRunInfoStation;
			MasterSqlConnectionFactory = masterSqlConnectionFactory;

			// Assigned only after a qualifying run. A later run on this instance that doesn't
			// qualify leaves the earlier value in place.
			NextVersionIDInSequence = null;
		}

		public int? NextVersionIDInSequence { get; private set; }

		private MasterContext MasterContext { get; }
		private string MasterConnectionString { get; }
		private bool EnableCSharpCustomActionDebugInfo { get; }

		private IConnectorRepository ConnectorRepository { get; }
		private IDorlavexConnectContext DorlavexConnectContext { get; }
		private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
		private IDorlavexConnectRunContext DorlavexConnectRunContext { get; }
		private IDorlavexConnectMetadataContext DorlavexConnectMetadataContext { get; }
		private IDateTimeProvider DateTimeProvider { get; }
		private IConnectorRunInfoStation ConnectorRunInfoStation { get; }
		private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }

		public void Run(int runId, bool runWithDebug, CancellationToken cancellationToken)
		{
			// These lookups, the migration and the engine setup all run before the try, so a
			// failure there reaches the caller without the run being marked Failed.
			var dorlavexConnectRun = DorlavexConnectRunContext.GetByIDOrThrow(runId);
			var dorlavexConnectVersion = DorlavexConnectVersionContext.GetByIDOrThrow(dorlavexConnectRun.DorlavexConnectVersionID);
			var connectorId = ConnectorId.From(dorlavexConnectVersion.DorlavexConnectID);

			var customActionManager = new CustomActionApiFactory(MasterContext, GetFilesRelativePath(MasterContext.User.ID, connectorId), false);
			var executionEngine = new CSharpExecutionEngine<ICSharpCodePackage>(
				MasterSqlConnectionFactory,
				() => MasterContext.DatabaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.CustomActionRan),
				customActionManager,
				EnableCSharpCustomActionDebugInfo
			);

			var migrationService = new Connectors.Migrate.MigrationService(ConnectorRepository, DorlavexConnectVersionContext);
			migrationService.Migrate(connectorId);

			// The debug flag is passed as the text True or False.
			var parameters = new ConnectorParameterCollection
			{
				new ConnectorParameter(WellKnownParameterNames.CONFIGURATION, dorlavexConnectVersion.Configuration, ConnectorParameterType.TextArea),
				new ConnectorParameter(WellKnownParameterNames.RUN_WITH_DEBUG, runWithDebug.ToString(), ConnectorParameterType.Text),
				new ConnectorParameter(WellKnownParameterNames.CONNECTOR_NAME, DorlavexConnectContext.GetByIdOrThrow(dorlavexConnectVersion.DorlavexConnectID).Name, ConnectorParameterType.Text)
			};

			var systemClock = new Shared.Time.SystemClock();
			var outputStation = new TimeBufferedOutputStation(runId, ConnectorRunInfoStation, systemClock);
			var outputBuffer = new StringBuilder();

			// Each chunk gets a timestamp unless it is empty or whitespace. It is kept in full in
			// outputBuffer for the run record and also sent to the throttled output station.
			OutputDelegate handleOutput = (output) =>
			{
				string prefixedOutput = string.IsNullOrWhiteSpace(output)
					? output
					: PrefixOutputWithTimestamp(output, systemClock.UtcNow);

				outputBuffer.Append(prefixedOutput);
				outputStation.Broadcast(prefixedOutput);
			};

			// Stays empty on success, so the final handleOutput call appends nothing.
			string outputMessage = string.Empty;
			try
			{
				DorlavexConnectBranch mostSuitedConnectorBranch = DorlavexConnectMetadataContext.GetBestMatchingBranch(dorlavexConnectVersion.Channel, dorlavexConnectVersion.Branch, dorlavexConnectVersion.Channel);
				dorlavexConnectRun.JobStatus = DorlavexConnectRunStatus.Started;
				dorlavexConnectRun.JobStarted = DateTimeProvider.GetDateTimeUtcNow();
				dorlavexConnectRun.ActualBranch = mostSuitedConnectorBranch.Name;
				dorlavexConnectRun.ActualChannel = mostSuitedConnectorBranch.ChannelName;
				DorlavexConnectRunContext.Update(dorlavexConnectRun);

				var customAction = new DorlavexConnectCustomAction(new Connectors.Execute.ConnectorParametersApi(ConnectorRepository, connectorId, parameters), mostSuitedConnectorBranch.Code);

				executionEngine.Run(customAction, cancellationToken, handleOutput);

				// The record is re-read without cache so that a Cancelled status written elsewhere
				// during execution is seen. That status is then turned into
				// OperationCanceledException, taking the same path as token cancellation.
				dorlavexConnectRun = DorlavexConnectRunContext.GetByIDOrThrowNoCache(dorlavexConnectRun.ID);
				if (dorlavexConnectRun.JobStatus == DorlavexConnectRunStatus.Cancelled)
				{
					throw new OperationCanceledException();
				}

				dorlavexConnectRun.JobStatus = DorlavexConnectRunStatus.Finished;
			}
			catch (OperationCanceledException)
			{
				// Whether it came from the token or from the stored status, cancellation ends as
				// Cancelled with the localised message and never sets a next connector.
				outputMessage = MultiLingual.LanguageResources.Language.DorlavexConnectWasCancelled;
				dorlavexConnectRun.JobStatus = DorlavexConnectRunStatus.Cancelled;
			}
			catch (Exception ex)
			{
				outputMessage = $"Connector encountered error:{Environment.NewLine}{ex}";
				dorlavexConnectRun.JobStatus = DorlavexConnectRunStatus.Failed;
			}
			finally
			{
				// Once the try has been entered, the closing message is emitted, buffered output
				// is flushed, and the whole collected output and finish time are saved on the run.
				customActionManager.Dispose();
				handleOutput(outputMessage);
				outputStation.Flush();
				dorlavexConnectRun.JobMessage = outputBuffer.ToString();
				dorlavexConnectRun.JobFinished = DateTimeProvider.GetDateTimeUtcNow();
				DorlavexConnectRunContext.Update(dorlavexConnectRun);

				SetTriggerNextDorlavexConnectIfApplicable(dorlavexConnectRun.JobStatus, dorlavexConnectVersion.DorlavexConnectID);
			}
		}

		/// <summary>
		/// A schedule without a trigger returns early and leaves NextVersionIDInSequence unchanged.
		/// A trigger whose connector has no version sets it to null.
		/// </summary>
		private void SetTriggerNextDorlavexConnectIfApplicable(DorlavexConnectRunStatus runStatus, int dorlavexConnectId)
		{
			// only allow trigger next if the previous ended without error and has not been cancelled by the user. 
			if (runStatus.HasCompleted() && runStatus != DorlavexConnectRunStatus.Cancelled)
			{
				var schedule = Schedule.FromJson(DorlavexConnectContext.GetByIdOrThrow(dorlavexConnectId).Schedule);
				if (schedule?.Trigger == null)
				{
					return;
				}

				var nextSequencedVersion = DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrDefault(schedule.Trigger.Value);
				NextVersionIDInSequence = nextSequencedVersion?.ID;
			}
		}

		/// <summary>
		/// For user 5 this gives User5 joined by the platform separator to Connector plus the
		/// connector ID's text.
		/// </summary>
		private static string GetFilesRelativePath(int userID, ConnectorId connectorId)
		{
			return Path.Combine($"User{userID}", $"Connector{connectorId}");
		}

		/// <summary>
		/// The ffff format truncates, so a time of 14:05:09.123456 prints as 14:05:09.1234 after
		/// the date.
		/// </summary>
		private string PrefixOutputWithTimestamp(string message, DateTimeOffset timestamp)
		{
			return $"{timestamp:yyyy-MM-dd HH:mm:ss.ffff} {message}";
		}
	}
}
