/*
 * A row of LogQuery, describing a query by user, database, chart, dimension, period and
 * selections; Username is a 50-character fixed-width column and reads back padded.
 */
using System;

namespace Dorlavex.Master.Entities
{
	public partial class EFLogQuery
	{
		public int ID { get; set; }
		public DateTime Moment { get; set; }
		public string Username { get; set; }
		public string Database { get; set; }
		public string DatabaseName { get; set; }
		public string Type { get; set; }
		public string Kind { get; set; }
		public string Mode { get; set; }
		public string Chart { get; set; }
		public string Dimension { get; set; }
		public string Period { get; set; }
		public string Selections { get; set; }
		public int Time { get; set; }
	}
}
