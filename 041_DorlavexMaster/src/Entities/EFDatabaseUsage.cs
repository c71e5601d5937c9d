
namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// Query counts for one database (one row per database, keyed by DatabaseID): the total and one counter per UTC hour of the day.
	/// </summary>
	public partial class EFDatabaseUsage
	{
		public int DatabaseID { get; set; }
		public int QueryCount { get; set; }
		public int Hour0 { get; set; }
		public int Hour1 { get; set; }
		public int Hour2 { get; set; }
		public int Hour3 { get; set; }
		public int Hour4 { get; set; }
		public int Hour5 { get; set; }
		public int Hour6 { get; set; }
		public int Hour7 { get; set; }
		public int Hour8 { get; set; }
		public int Hour9 { get; set; }
		public int Hour10 { get; set; }
		public int Hour11 { get; set; }
		public int Hour12 { get; set; }
		public int Hour13 { get; set; }
		public int Hour14 { get; set; }
		public int Hour15 { get; set; }
		public int Hour16 { get; set; }
		public int Hour17 { get; set; }
		public int Hour18 { get; set; }
		public int Hour19 { get; set; }
		public int Hour20 { get; set; }
		public int Hour21 { get; set; }
		public int Hour22 { get; set; }
		public int Hour23 { get; set; }
		public virtual EFDatabase Database { get; set; }
	}
}
