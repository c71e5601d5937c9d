/*
 * Hangfire job class for rebate projects. UpdateProject runs on the "echo" queue: it updates
 * project designs from source changes for a database and, if asked, creates and queues a
 * calculation for each project scheduled to run after a database build. RunCalculation runs on the
 * "alpha" queue inside a tenant session. It runs the calculation under a cancellation monitor,
 * stamps the project and the database usage, runs each rebates custom action for every database
 * the schedule names, then schedules builds of those databases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Hangfire;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Hangfire.HealthCheckComponents.RequestModels;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Rebates.Handlers.GetCalculationFromSchedule;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using Shared.Logging.Instrumentation;
using NLog;
using Shared.App.Session;

namespace Dorlavex.Models.Hangfire.Rebates
{
	public partial class Rebates : Dorlavex.Hangfire.Base, IRebates
	{
		/// <summary>
		/// Category name passed to every error log this class writes to the master database.
		/// </summary>
		private const string REBATES_CALCULATION = "REBATES_CALCULATION";
		private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();

		public Rebates(IBuildSchedulerFactory buildSchedulerFactory
			, IExplicitSessionScopeFactory explicitSessionScopeFactory)
		{
			BuildSchedulerFactory = buildSchedulerFactory;
			ExplicitSessionScopeFactory = explicitSessionScopeFactory;
		}

		private IBuildSchedulerFactory BuildSchedulerFactory { get; }
		private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }


		/// <summary>
		/// Returns the result of BackgroundJob.Delete for the given job ID.
		/// </summary>
		public static bool CancelCalculation(string jobID)
		{
			return BackgroundJob.Delete(jobID);
		}

		public void QueueProjectUpdatesForDatabase(string masterSqlConnectionString, Dorlavex.Master.Models.Database database, bool runCalculation, string subdomain)
		{
			try
			{
				// Hangfire evaluates the expression's arguments now and stores them with the job,
				// so only the subdomain, the database ID and the flag travel to the worker.
				BackgroundJob.Enqueue<Rebates>(rebates => rebates.UpdateProject(subdomain, database.ID, runCalculation));
			}
			catch (Exception e)
			{
				s_logger.Error(e, "Error queueing project updates for database {database.id}", database.ID);
				// The master connection string is optional here; without it the error is written
				// only to the NLog logger.
				if (!string.IsNullOrEmpty(masterSqlConnectionString))
					LogException(e, REBATES_CALCULATION, masterSqlConnectionString);
			}
		}

		/// <summary>
		/// Queues the calculation's run and records the Hangfire job on its project, so the
		/// calculation can be cancelled through CancelCalculation.
		/// </summary>
		public void QueueRunCalculation(Dorlavex.AppContext appContext, Calculation calculation, Schedule schedule = null)
		{
			// Values are copied into locals so the job expression captures plain values Hangfire
			// can store; JobCancellationToken.Null is replaced by Hangfire with the real token
			// when the job runs.
			var subdomain = appContext.Subdomain?.Value;
			var calculationID = calculation.ID;
			var calculationDate = calculation.CalculationDate;
			var jobID = BackgroundJob.Enqueue<Rebates>(rebates => rebates.RunCalculation(subdomain, calculationID, calculationDate, schedule, JobCancellationToken.Null));

			// The project is looked up after enqueueing because the job ID exists only once
			// Enqueue returns.
			var project = appContext.Rebates.Project.GetByCalculationID(calculationID);
			project.JobID = jobID;
			appContext.Rebates.Project.Update(project, false, false);
		}

		/// <summary>
		/// Projects whose schedule is missing or is not AfterDatabaseBuild are skipped. Each
		/// remaining project gets a calculation built from its schedule at the current UTC time,
		/// which is saved with the running assembly's product version and queued. An exception
		/// stops the remaining projects and is logged once.
		/// </summary>
		public void QueueRunCalculation(Dorlavex.AppContext dorlavexUserAppContext, int databaseId)
		{
			try
			{
				foreach (var project in dorlavexUserAppContext.Rebates.Project.GetAllScheduledForDatabase(databaseId))
				{
					// Value throws when ScheduleID is empty, so this relies on
					// GetAllScheduledForDatabase returning only projects that have one.
					var scheduleId = project.ScheduleID.Value;
					var schedule = dorlavexUserAppContext.Rebates.Schedule.GetByID(scheduleId);
					if (schedule == null)
						continue;
					if (schedule.Frequency != ScheduleFrequency.AfterDatabaseBuild)
						continue;

					var calculation = dorlavexUserAppContext.Rebates.GetCalculationFromSchedule.Handle(new GetCalculationFromScheduleQuery
					{
						ProjectID = project.ID
						,Schedule = schedule
						,CurrentDate = DateTime.UtcNow
					});
					// The product version of the executing assembly is recorded with each created
					// calculation.
					var productVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

					dorlavexUserAppContext.Rebates.Calculation.Create(calculation, true, productVersion);
					if (calculation != null)
					{
						// Passing the schedule along lets RunCalculation run custom actions and
						// database builds after the calculation.
						QueueRunCalculation(dorlavexUserAppContext, calculation, schedule);
					}
				}
			}
			catch (Exception e)
			{
				s_logger.Error(e, "Error queueing calculations for database {database.id}", databaseId);
				LogException(e, REBATES_CALCULATION, dorlavexUserAppContext.GetMasterConnectionString());
			}
		}

		[Queue("alpha")]
		public void RunCalculation(string subdomain, int calculationID, DateTime calculationDate, Schedule schedule, IJobCancellationToken cancellationToken)
		{
			var projectId = 0;
			using (Tracing.ActivitySource.StartRootActivity(nameof(Rebates) + "." + nameof(RunCalculation), System.Diagnostics.ActivityKind.Server,
					   new Dictionary<string, object>
					   {
						   { "user.subdomain", subdomain }
					   })) //MULTI TENANCY
			{
				// The explicit session binds every context inside to this subdomain's tenant; the
				// using block disposes it on return, exception or early cancellation exit.
				using (Dorlavex.AppContext dorlavexUserAppContext = new Dorlavex.AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new Dorlavex.Models.Master.IsCloudy())))
				{
					try
					{
						var cancellationTokenSource = new CancellationTokenSource();

						// Rebates custom action IDs are collected once and reused for every
						// database the schedule names.
						var actionIDs = dorlavexUserAppContext.Master.CustomActions.GetAllForRebates()
							.Select(action => action.ID)
							.ToList();

						var project = dorlavexUserAppContext.Rebates.Project.GetByCalculationID(calculationID);
						projectId = project.ID;
						// Value throws when the project has no database; the catch then records
						// the failure on the calculation.
						var databaseId = project.DatabaseId.Value;

						using (var cancellationMonitor = new Dorlavex.Hangfire.HangfireCancellationMonitor(cancellationToken))
						{
							// The monitor is given the token source that the calculation receives,
							// so a Hangfire cancellation reaches the running calculation.
							cancellationMonitor.RegisterCancellationTokenSource(cancellationTokenSource);
							cancellationMonitor.Start();
							dorlavexUserAppContext.Rebates.Calculation.RunCalculation(calculationID, databaseId, new Dorlavex.App.Settings.RebatesMissingDatabaseElementsFailEarlySetting(dorlavexUserAppContext), cancellationTokenSource);
							// A cancelled run returns before the project, the usage, the custom
							// actions or the builds are touched.
							if (cancellationTokenSource != null && cancellationTokenSource.Token.IsCancellationRequested)
								return;

							UpdateProjectLastCalculated(dorlavexUserAppContext, project);
							UpdateDatabaseUsage(dorlavexUserAppContext, databaseId);

							if (schedule != null)
							{
								// Example: a schedule naming databases 7 and 9, with two rebates
								// actions, makes four action runs, each logged with its database
								// ID and this project's ID.
								foreach (var databaseToBuildID in schedule.ScheduleDatabaseBuild)
								{
									var logData = new Dictionary<string, string>()
									{
										{ "DatabaseID", databaseToBuildID.ToString() },
										{ "ProjectID", projectId.ToString() },
									};

									foreach (var actionID in actionIDs)
									{
										// Each run is first logged as started, then executed with
										// customActionID pushed into the NLog scope context so its
										// log lines carry that action's logging value.
										dorlavexUserAppContext.Master.CustomActions.LogStart(actionID, Dorlavex.Master.Loggers.CustomActions.CustomActionTrigger.RebatesCalculation);

										using (ScopeContext.PushProperty("customActionID", dorlavexUserAppContext.Master.CustomActions.GetRunLoggingMDLC(actionID, false, false, default(Dorlavex.Master.Helpers.CustomAction.CustomActionsJobService))))
										{
											dorlavexUserAppContext.Master.CustomActions.Run(actionID, databaseToBuildID, logData, false);
										}
									}
								}
							}
							// Builds are scheduled only after every custom action has run, and
							// only when the schedule names at least one database.
							if (schedule != null && schedule.ScheduleDatabaseBuild.Any())
								ScheduleDatabaseBuilds(dorlavexUserAppContext, project.DatabaseId.Value, schedule.ScheduleDatabaseBuild);
						}
					}
					catch (Exception e)
					{
						s_logger.Error(e, "Error running calculation {calculationId}", calculationID);
						// A NotValidException contributes its full report as the stored message;
						// any other exception contributes its Message.
						var details = e is Shared.Exceptions.NotValidException notValidException ? notValidException.Report.ToString() : e.Message;
						dorlavexUserAppContext.Master.LogErrorLogger.LogException(e, REBATES_CALCULATION);
						// The details are written onto the calculation itself, so its failure and
						// message can be seen from the calculation's record.
						dorlavexUserAppContext.Rebates.CalculationHelper.SetStatusAndMessage(2, details, calculationID);
					}
				}
			}
		}

		[Queue("echo")]
		public void UpdateProject(string subdomain, int databaseId, bool runCalculation)
		{
			// The scope resolves the tenant's services; both it and the app context are disposed
			// when the job ends.
			using (var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex")) //MULTI TENANCY
			{
				using (Dorlavex.AppContext dorlavexUserAppContext = new Dorlavex.AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, scope.Resolve<Shared.App.IIsCloudy>())))
				{
					try
					{
						// Designs are updated first; calculations are queued only afterwards and
						// only when runCalculation is true.
						dorlavexUserAppContext.Rebates.Project.UpdateDesignFromSourceChanges(scope.Resolve<Dorlavex.Master.Contexts.IDatabaseHistoriesContext>(), databaseId);
						if (runCalculation)
						{
							QueueRunCalculation(dorlavexUserAppContext, databaseId);
						}
					}
					catch (Exception e)
					{
						s_logger.Error(e, "Error updating projects for database {database.id}", databaseId);
						LogException(e, REBATES_CALCULATION, dorlavexUserAppContext.GetMasterConnectionString());
					}
				}
			}
		}

		/// <summary>
		/// Stamps LastCalculated with the UTC time at which the run finished.
		/// </summary>
		private static void UpdateProjectLastCalculated(Dorlavex.AppContext appContext, Project project)
		{
			project.LastCalculated = DateTime.UtcNow;
			appContext.Rebates.Project.Update(project, false, false);
		}

		private static void UpdateDatabaseUsage(Dorlavex.AppContext appContext, int databaseID)
		{
			appContext.Master.Databases.UpdateUsage(databaseID);
		}

		/// <summary>
		/// GetDatabasesToBuild is an iterator, so the repository lookups run only when the
		/// scheduler enumerates the build requests; each request and the scheduler itself carry the
		/// SCHEDULED_BY_REBATES type.
		/// </summary>
		private void ScheduleDatabaseBuilds(Dorlavex.AppContext appContext, int sourceDatabaseId, List<int> scheduledDatabaseIds)
		{
			var databasesScheduledFor = GetDatabasesToBuild(scheduledDatabaseIds, appContext, sourceDatabaseId);
			var scheduler = BuildSchedulerFactory.Create(Dorlavex.Master.Constants.DatabaseBuildRequestType.SCHEDULED_BY_REBATES);
			var buildRequests = databasesScheduledFor.Select(database => new Dorlavex.Master.Helpers.DatabaseBuild.BuildRequest(database.ID, Dorlavex.Master.Constants.DatabaseBuildRequestType.SCHEDULED_BY_REBATES));

			scheduler.Schedule(buildRequests, appContext);
		}

		private IEnumerable<Dorlavex.Master.Models.Database> GetDatabasesToBuild(IEnumerable<int> scheduledDatabaseIds, Dorlavex.AppContext appContext, int sourceDatabaseId)
		{
			// Example: IDs 3, 5 and 8 with source database 5, where database 8 has a
			// BuildScheduleJSON, yield only database 3.
			foreach (var databaseId in scheduledDatabaseIds)
			{
				var database = appContext.Master.DatabaseRepository.GetByID(databaseId);
				// A null lookup result is skipped. A database that is not the source and has
				// no build schedule of its own is yielded. A database with its own schedule is
				// skipped, and so is the source database when it has one.
				if (database != null && database.ID != sourceDatabaseId && string.IsNullOrWhiteSpace(database.BuildScheduleJSON))
					yield return database;
			}
		}
	}
}
