namespace Dorlavex.Master.Models
{
	/// <summary>
	/// Size and row metrics for the quanta tables. A value of -1 means unknown.
	/// </summary>
	public class DatabaseQuantaTableMetrics
	{
		public DatabaseQuantaTableMetrics()
		{
			//There are actually some workflows where these table sizes come back as -1 - ideally we'd eliminate those - in the meantime we can set the defaults here.
			QuantaSize = -1;
			QuantaRows = -1;
			QuantaBSize = -1;
			QuantaBRows = -1;
		}
		/// <summary>
		/// Returns a new instance on each call, with every value set to -1.
		/// </summary>
		public static DatabaseQuantaTableMetrics None => new DatabaseQuantaTableMetrics();
		public long QuantaRows { get; set; }
		public decimal QuantaSize { get; set; }
		public long QuantaBRows { get; set; }
		public decimal QuantaBSize { get; set; }
	}
}
