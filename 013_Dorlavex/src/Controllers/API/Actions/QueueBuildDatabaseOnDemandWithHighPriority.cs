/*
 * Queues a manual build of one database on the build job service, with default options and the
 * high-priority flag, for the subdomain given at construction.
 */
namespace Dorlavex.Controllers.API.Actions;

using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Shared.CQS;

public class QueueBuildDatabaseOnDemandWithHighPriority : ICommandHandler<int>
{
	public QueueBuildDatabaseOnDemandWithHighPriority(
		string subdomain,
		IBuildJobService buildJobService
	)
	{
		this.Subdomain = subdomain;
		this.BuildJobService = buildJobService;
	}

	private string Subdomain { get; }

	private IBuildJobService BuildJobService { get; }

	public void Handle(int databaseID)
	{
		// The stored subdomain string is wrapped by Identity.Subdomain.Create on each call rather
		// than once at construction.
		this.BuildJobService.QueueBuildSynchronously(
			Identity.Subdomain.Create(this.Subdomain),
			new BuildRequest(databaseID, DatabaseBuildRequestType.Manual),
			BuildRequestOptions.Default,
			highPriority: true
		);
	}
}
