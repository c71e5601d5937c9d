/*
 * Plain record of one database history entry: a type, a value, optional start and end dates, and a
 * nullable current marker.
 */
using System;

namespace Dorlavex.Master.Models
{
	public class DatabaseHistory
	{
		public int DatabaseID { get; set; }
		public DateTime? EndDate { get; set; }
		public int ID { get; set; }
		public bool? IsCurrent { get; set; }
		public DateTime? StartDate { get; set; }
		public string Type { get; set; }
		public int TypeID { get; set; }
		public string Value { get; set; }
	}
}
