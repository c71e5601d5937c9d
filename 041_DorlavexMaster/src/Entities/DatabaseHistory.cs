using System;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// The name a design item (dimension, property, stream...) of a database had over a span of time, so saved queries that
	/// name an item by its old name can be updated. IsCurrent marks the span still open.
	/// </summary>
	public partial class DatabaseHistory
	{
		public int ID { get; set; }
		public int DatabaseID { get; set; }
		public string Type { get; set; }
		public int TypeID { get; set; }
		public int ParentTypeID { get; set; }
		public string Value { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public bool? IsCurrent { get; set; }
		public virtual EFDatabase Database { get; set; }
	}
}
