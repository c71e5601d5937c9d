using System;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A comment on one cell of a query result. QueryXml, RestrictionXml and Coordinate are stored as text (the Coordinate as JSON);
	/// Hash identifies the cell and Version is the database version the comment was written against.
	/// </summary>
	public partial class EFCellComment
	{
		public int ID { get; set; }
		public int UserID { get; set; }
		public DateTime Created { get; set; }
		public DateTime? Modified { get; set; }
		public string Text { get; set; }
		public string Value { get; set; }
		public int DatabaseID { get; set; }
		public string QueryXml { get; set; }
		public string RestrictionXml { get; set; }
		public string Coordinate { get; set; }
		public byte[] Hash { get; set; }
		public int Version { get; set; }
	}
}
