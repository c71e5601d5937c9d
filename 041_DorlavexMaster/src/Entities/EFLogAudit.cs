/*
 * A row of LogAudit; Administrator and Username sit in 50-character fixed-width columns, so
 * shorter values read back padded with spaces.
 */
using System;

namespace Dorlavex.Master.Entities
{
	public partial class EFLogAudit
	{
		public int ID { get; set; }
		public DateTime Moment { get; set; }
		public string Administrator { get; set; }
		public string Username { get; set; }
		public string Type { get; set; }
		public string Action { get; set; }
		public string DatabaseName { get; set; }
		public string Field { get; set; }
		public string ValueFrom { get; set; }
		public string ValueTo { get; set; }
	}
}
