/*
 * Builds a one-line description of a custom action run for logging context. The action summary is
 * loaded once, in the constructor, so later reads of Value or ToString do not touch the repository
 * again.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings.TypedValues;

namespace Dorlavex.Master.Helpers.CustomAction
{
	public class LoggingMDLC
	{
		internal LoggingMDLC(int customActionID, ICustomActionRepository customActionRepository,
			bool isScheduledRun, bool isRunAsJob, CustomActionsJobService service)
		{
			CustomActionSummary = customActionRepository.GetSummaryByID(customActionID, true);
			IsScheduledRun = isScheduledRun;
			IsRunAsJob = isRunAsJob;
			Service = service;
		}

		public string Value
		{
			get
			{
				// A null summary leaves the ID, Name, Lang and Type fields empty. Service is
				// printed only for job runs and reads N/A otherwise.
				return $"CustomAction[ID: {CustomActionSummary?.ID}, Name: {CustomActionSummary?.Name}, Lang: {CustomActionSummary?.Language}, Type: {CustomActionSummary?.Type}, Scheduled: {IsScheduledRun}, IsJob: {IsRunAsJob}, Service: {(IsRunAsJob ? $"{Service}" : "N/A")}]";
			}
		}
		private CustomActionSummary CustomActionSummary { get; }

		private bool IsScheduledRun { get; }

		private bool IsRunAsJob { get; }

		private CustomActionsJobService Service { get; }

		public override string ToString()
		{
			return Value;
		}
	}
}
