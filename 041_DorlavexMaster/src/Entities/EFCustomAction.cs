using System;
using System.Collections.Generic;
using Shared.Extensions;
using Shared.Job;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A custom action (formerly an export): code in a given language, run on a schedule or by hand. As an IJobInfo it keeps
	/// the state of its latest job run; a preview run writes its result to a table of its own in the master database.
	/// </summary>
	public partial class EFCustomAction : IJobInfo
	{
		public EFCustomAction()
		{
			this.CustomActionDatabases = new HashSet<EFCustomActionDatabase>();
			this.Parameters = new HashSet<EFParameter>();
			this.Users = new HashSet<EFUser>();
		}

		public int ID { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public string Description { get; set; }
		public string GroupName { get; set; }
		public string Icon { get; set; }
		public string Language { get; set; }
		public string Code { get; set; }
		public string ScheduleJSON { get; set; }
		public Nullable<DateTime> NextRun { get; set; }
		public Nullable<int> SolutionID { get; set; }
		public string SolutionItemIdentifier { get; set; }
		public bool HideParametersInExport { get; set; }
		public string JobID { get; set; }
		public string JobMessage { get; set; }
		public Nullable<DateTime> JobStart { get; set; }
		public string JobStatus { get; set; }
		public Nullable<DateTime> JobSubmitted { get; set; }
		public Nullable<DateTime> JobFinished { get; set; }
		public virtual ICollection<EFCustomActionDatabase> CustomActionDatabases { get; set; }
		public virtual ICollection<EFParameter> Parameters { get; set; }
		public virtual EFSolution Solution { get; set; }
		public virtual ICollection<EFUser> Users { get; set; }

		#region Dorlavex extensions
		public string JobType => "CustomAction";

		/// <summary>
		/// The preview result is read back over the master connection without a schema, so it sits in the default one.
		/// </summary>
		public string ResultSchemaName => "dbo";

		/// <summary>
		/// Unique per action, for example ID 42 gives CustomAction_PreviewResult_42.
		/// </summary>
		public string ResultTableName => $"{JobType}_PreviewResult_{ID}";

		/// <summary>
		/// The preview result table name quoted for use in SQL text.
		/// </summary>
		public string EscapedResultTableName => ResultTableName.QuoteIdentifier();
		#endregion
	}
}
