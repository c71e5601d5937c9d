/*
 * Runs due connectors for each organisation. Schedule enqueues one background job per organisation
 * returned by the job helper, and each job calls Enqueue with that organisation's subdomain.
 * Enqueue works inside a session scope for the subdomain. It skips locked cloud organisations and
 * cancels hung jobs. Then, for each overdue connector that has no unfinished run, it records a run
 * on the connector's latest version, queues it and advances its next run, logging failures per
 * connector.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Autofac;
using Hangfire;
using Hangfire.Common;
using Dorlavex.Identity;
using Dorlavex.Jobs.DorlavexConnects;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.App.Session;
using Shared.DateTimeProvider;

namespace Dorlavex.Models.Hangfire
{
	public class DorlavexConnectQueue : Dorlavex.Hangfire.Base
	{
		private const string LOG_COMPONENT = "DORLAVEX CONNECT";

		private Dorlavex.Hangfire.IJobHelper JobHelper { get; }
		private IDateTimeProvider DateTimeProvider { get; }
		private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

		public DorlavexConnectQueue(
				Dorlavex.Hangfire.IJobHelper jobHelper,
				IDateTimeProvider dateTimeProvider,
				IExplicitSessionScopeFactory explicitSessionScopeFactory
			)
		{
			this.JobHelper = jobHelper;
			this.DateTimeProvider = dateTimeProvider;
			this.ExplicitSessionScopeFactory = explicitSessionScopeFactory;
		}

		public void Schedule()
		{
			try
			{
				this.JobHelper.GetHangfireOrganisations(true, true, true)
					.ForEach(organisation =>
					{
						// The job is stored as an expression, so Hangfire later creates a
						// DorlavexConnectQueue through its job activator and calls Enqueue with
						// the subdomain captured here.
						Expression<Action<DorlavexConnectQueue>> enqueueExpression = (queue => queue.Enqueue(organisation.Subdomain));
						BackgroundJob.Enqueue(enqueueExpression);
					});
			}
			catch (Exception exception)
			{
				Dorlavex.Models.Master.Cloudy.LogException(
					exception,
					null,
					LOG_COMPONENT,
					"Exception scheduling Connectors."
				);
			}
		}

		public void Enqueue(string subdomain = null)
		{
			using (var lifetime = this.ExplicitSessionScopeFactory.CreateNewScope(subdomain))
			{
				try
				{
					var dorlavexConnectVersionContext = lifetime.Resolve<IDorlavexConnectVersionContext>();
					var dorlavexConnectContext = lifetime.Resolve<IDorlavexConnectContext>();
					var dorlavexConnectRunContext = lifetime.Resolve<IDorlavexConnectRunContext>();
					var dorlavexConnectService = lifetime.Resolve<IDorlavexConnectService>();

					if (Dorlavex.Models.Master.Cloudy.IsLockedCloudOrg(subdomain))
					{
						return;
					}

					dorlavexConnectService.CancelHungJobs();

					dorlavexConnectContext.GetAll()
						.Where(pc => {

							// A connector is due only when NextRun is already past and none of its
							// runs is unfinished. For example, NextRun 09:00 with now 09:05
							// qualifies, but the same connector with a run still pending is
							// skipped.
							var hasActiveRun = dorlavexConnectRunContext.GetAllForDorlavexConnect(pc.ID).Any(run => run.JobStatus.HasNotCompleted());
							return pc.NextRun < DateTimeProvider.GetDateTimeUtcNow() && !hasActiveRun;
						})
						.ToList()
						.ForEach(connector =>
						{
							try
							{
							// This throws when the connector has no version; the inner catch logs
							// it and continues with the next connector before any run is created.
							var latestVersion = dorlavexConnectVersionContext.GetLatestForDorlavexConnectOrThrow(connector.ID);

							dorlavexConnectRunContext.Create(new DorlavexConnectRun
							{
								DorlavexConnectVersionID = latestVersion.ID,
							});

							dorlavexConnectService.EnqueueScheduled(connector.ID, latestVersion.Version, Dorlavex.Identity.Subdomain.Create(subdomain));

							var schedule = dorlavexConnectContext.GetSchedule(connector.ID);

							// NextRun moves only after the run is queued, so an exception earlier
							// leaves it in the past and the next Schedule pass picks the connector
							// up again.
							dorlavexConnectContext.UpdateScheduleAndNextRun(connector.ID, schedule);
							}
							catch (Exception exception)
							{
								LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain), logUsingNLog: true);
							}
						});
				}
				catch (Exception exception)
				{
					LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain), logUsingNLog: true);
				}
			}
		}
	}
}
