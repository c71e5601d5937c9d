/*
 * One named dimension of a grouping, owning the mappings whose GroupingDimensionID points at it;
 * the constructor starts that set empty.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{
	public partial class EFGroupingDimension
	{
		public EFGroupingDimension()
		{
			this.GroupingMappings = new HashSet<EFGroupingMapping>();
		}

		public int ID { get; set; }
		public int GroupingID { get; set; }
		public string Name { get; set; }
		public string Unclassified { get; set; }
		public virtual ICollection<EFGroupingMapping> GroupingMappings { get; set; }
	}
}
