/*
 * A grouping that belongs to one database, with its dimensions linked through GroupingID; each of
 * those dimensions holds its own entity-to-group mappings.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{
	public partial class EFGrouping
	{
		public EFGrouping()
		{
			// Starts with an empty set, so dimensions can be added without a null check.
			this.GroupingDimensions = new HashSet<EFGroupingDimension>();
		}

		public int ID { get; set; }
		public int DatabaseID { get; set; }
		public Guid DimensionGlobalID { get; set; }
		public int AppGeneratedDataID { get; set; }
		public int SourceID { get; set; }
		public int ItemID { get; set; }
		public Guid DesignID { get; set; }
		public DateTimeOffset Modified { get; set; }
		public virtual ICollection<EFGroupingDimension> GroupingDimensions { get; set; }
	}
}
