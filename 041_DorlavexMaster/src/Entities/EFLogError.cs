/*
 * A row of LogError; Username is a 50-character fixed-width column, so it reads back padded.
 */
using System;

namespace Dorlavex.Master.Entities
{
	public partial class EFLogError
	{
		public int ID { get; set; }
		public DateTime Moment { get; set; }
		public string Username { get; set; }
		public string Type { get; set; }
		public string Detail { get; set; }
		public string URL { get; set; }
		public string Browser { get; set; }
		public string Hostname { get; set; }
	}
}
