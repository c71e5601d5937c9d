using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;
using Shared.Helpers;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A database (cube) of the organisation: its build state, schedule and the design versions it was built from. The build
	/// schedule is stored as JSON in the BuildSchedule column.
	/// </summary>
	public partial class EFDatabase : IDatabaseModel
	{
		public EFDatabase()
		{
			this.DatabaseHistories = new HashSet<DatabaseHistory>();
			this.DefinedPeriods = new HashSet<DefinedPeriod>();
			this.Favourites = new HashSet<Favourite>();
			this.Owners = new HashSet<EFUser>();
			this.Settings = new HashSet<EFSetting>();
			this.UserDatabases = new HashSet<EFUserDatabase>();
			this.Versions = new HashSet<EFVersion>();
		}

		public int ID { get; set; }
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public Nullable<DateTime> NextRun { get; set; }
		public string Status { get; set; }
		public string BuildJobID { get; set; }
		public Nullable<int> VersionID { get; set; }
		public Nullable<bool> BuildJobCancellationRequested { get; set; }
		public Nullable<int> SolutionID { get; set; }
		public string SolutionItemIdentifier { get; set; }
		public string Type { get; set; }
		public string BuildScheduleJSON { get; set; }
		public int TriggerBuildFlags { get; set; }
		public Nullable<DateTimeOffset> LastVerified { get; set; }
		public Nullable<DateTimeOffset> LastAccessed { get; set; }
		public bool IsSuspended { get; set; }
		public string BuildViewsStrategy { get; set; }
		public Guid GlobalID { get; set; }
		public virtual ICollection<DatabaseHistory> DatabaseHistories { get; set; }
		public virtual ICollection<DefinedPeriod> DefinedPeriods { get; set; }
		public virtual ICollection<Favourite> Favourites { get; set; }
		public virtual ICollection<EFUser> Owners { get; set; }
		public virtual ICollection<EFSetting> Settings { get; set; }
		public virtual EFSolution Solution { get; set; }
		public virtual ICollection<EFUserDatabase> UserDatabases { get; set; }
		public virtual ICollection<EFVersion> Versions { get; set; }

		#region Dorlavex extensions
		/// <summary>
		/// Whether the database has a design (at least one version). Not a column: the queries work it out and set it through
		/// <see cref="SetIsDesigned"/>.
		/// </summary>
		public bool IsDesigned { get; private set; }

		public EFDatabase SetIsDesigned(bool isDesigned)
		{
			IsDesigned = isDesigned;
			return this;
		}

		public bool IsFinance => DatabaseType.Finance.ToString().Equals(Type, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// The name to show people: the display name, or the formal name when there is none.
		/// </summary>
		public string ReadableName => string.IsNullOrWhiteSpace(DisplayName) ? Name : DisplayName;

		/// <summary>
		/// The version with the highest number, or null for a database that has never been designed.
		/// </summary>
		public EFVersion LatestVersion => Versions.OrderByDescending(v => v.Number).FirstOrDefault();

		public void SetBuildTriggerFlags(TriggerBuildFlagsEnum flag)
		{
			TriggerBuildFlags |= (int)flag;
		}

		/// <summary>
		/// A timed schedule (hourly, daily, weekly, monthly) gives the next time it is due; no schedule, or one that runs on
		/// sync, leaves no next run.
		/// </summary>
		public void UpdateNextRunFromBuildSchedule()
		{
			var schedule = BuildSchedule.FromJson(BuildScheduleJSON);

			NextRun = schedule == null || string.IsNullOrWhiteSpace(schedule.Frequency) || BuildSchedule.Frequencies.IsOnSync(schedule.Frequency)
				? (DateTime?)null
				: new ScheduleHelper(StandardDateTimeProvider.INSTANCE).CalculateNextRun(schedule);
		}

		/// <summary>
		/// A database given a schedule is no longer suspended; without one it stays as it is.
		/// </summary>
		public void UpdateIsSuspendedFromBuildSchedule()
		{
			var schedule = BuildSchedule.FromJson(BuildScheduleJSON);

			if (!string.IsNullOrWhiteSpace(schedule?.Frequency))
			{
				IsSuspended = false;
			}
		}
		#endregion
	}
}
