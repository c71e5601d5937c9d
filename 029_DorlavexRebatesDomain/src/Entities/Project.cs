/*
 * Plain data for a project: its name, an optional database id, who last changed it and when, and
 * whether payables and receivables are enabled.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities {
	public class Project {
		public int? DatabaseId { get; set; }
		public int ID { get; set; }
		public string ModifiedBy { get; set; }
		public DateTime? ModifiedOn { get; set; }
		public string Name { get; set; }
		public bool PayableEnabled { get; set; }
		public bool ReceivableEnabled { get; set; }
	}
}
