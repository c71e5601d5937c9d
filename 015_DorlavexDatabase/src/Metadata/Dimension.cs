/*
 * Serializable description of a dimension: its identity, parent link, links, data type and
 * property list. The constructor starts it unsuppressed with an empty property list.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Dimension
	{
		public Dimension()
		{
			IsSuppressed = false;
			Properties = new List<Property>();
		}

		public bool HideCode { get; set; }
		public int ID { get; set; }
		public Guid? GlobalID { get; set; }
		public bool IsSuppressed { get; set; }
		public Links Links { get; set; }
		public string Name { get; set; }
		public string Parent { get; set; }
		/// <summary>
		/// A ParentID of -1 marks a dimension with no parent; any other value, including the
		/// default 0, reports a parent.
		/// </summary>
		public bool HasParent => ParentID != -1;
		public int ParentID { get; set; }
		public List<Property> Properties { get;set; }
		public Property.DataType Type { get; set; }
	}
}
