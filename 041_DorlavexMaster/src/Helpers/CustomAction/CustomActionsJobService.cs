namespace Dorlavex.Master.Helpers.CustomAction
{
	/// <summary>
	/// The service that runs custom actions as background jobs, named in a run's logging context.
	/// </summary>
	public enum CustomActionsJobService
	{
		Hangfire
	}
}
