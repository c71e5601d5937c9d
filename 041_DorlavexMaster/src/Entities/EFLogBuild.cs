using System;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// One database build, as MasterBuildLogDestination writes it to [dbo].[LogBuild]. Database holds the database's display name at
	/// the time of the build, so the row survives renames and deletion.
	/// </summary>
	public partial class EFLogBuild
	{
		public int ID { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public int Time { get; set; }
		public int DatabaseID { get; set; }
		public string Database { get; set; }
		public DateTime? MinDate { get; set; }
		public DateTime? MaxDate { get; set; }
		public int? TransactionCount { get; set; }
		public int? StreamCount { get; set; }
		public int? DimensionCount { get; set; }
		public string Error { get; set; }
		public int? VersionID { get; set; }
		public decimal? Size { get; set; }
		public DateTime? FirstStreamMaxDate { get; set; }
		public string DatabaseType { get; set; }
		public string IndexType { get; set; }
		public int TriggerBuildFlags { get; set; }
		public string Status { get; set; }
		public int? TopLevelDimensionCount { get; set; }
		public int? DimensionLoadTimeSeconds { get; set; }
		public int? StreamLoadTimeSeconds { get; set; }
		public int? SummarisationTimeSeconds { get; set; }
		public int? TotalBuildTimeSeconds { get; set; }
		public string BuildRequestType { get; set; }
		public string BuildViewsStrategy { get; set; }
	}
}
