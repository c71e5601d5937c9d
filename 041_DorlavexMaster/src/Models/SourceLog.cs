/*
 * Pairs a log entry's ID with the source ID it belongs to.
 */
namespace Dorlavex.Master.Models
{
	public class SourceLog
	{
		public int ID { get; set; }

		public int SourceID { get; set; }
	}
}
