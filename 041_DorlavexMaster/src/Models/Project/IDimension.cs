/*
 * Internal contract for a dimension model. It has settable identity, format and source fields, and
 * a parent link held both as an object and as an ID. It also holds child dimensions, data items,
 * links and properties.
 */
using static Dorlavex.Database.Metadata.Property;
using System.Collections.Generic;

namespace Dorlavex.Master.Models.Project
{
    internal interface IDimension
	{
		int BuildID { get; set; }

		List<Dimension> ChildDimensions { get; set; }

		List<DataItems> DataItems { get; set; }

		int EntityCount { get; set; }
        DataType Format { get; set; }
		bool HideCode { get; set; }
		int ID { get; set; }
		bool IncludeAsPropertyLegacy { get; set; }
		Dimension.IncludeAsProperty? IncludeAsPropertyType { get; set; }
		bool IsLocked { get; set; }
		bool IsParent { get; }
		bool IsSuppressed { get; set; }
		List<Link> Links { get; set; }
		string Name { get; set; }
		Dimension ParentDimension { get; set; }
		int ParentID { get; set; }
		int Position { get; set; }
		List<Property> Properties { get; set; }
		string QuotedEntityTableName { get; }
		int SourceID { get; set; }
		string SourceType { get; set; }
		string Title { get; set; }

		void AddPropertiesFromChildren();
		/// <summary>
		/// If XmlSerializer or Json.NET serialises this type, they find this method by its
		/// ShouldSerialize-plus-property-name pattern, so renaming it changes the output.
		/// </summary>
		bool ShouldSerializeIncludeAsPropertyLegacy();
	}
}
