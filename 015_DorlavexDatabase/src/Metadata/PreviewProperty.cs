/*
 * A property shown in a preview, holding its name, type, data type and data item as strings, all
 * set by the constructor.
 */
using System;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class PreviewProperty
	{
		public PreviewProperty(string propertyName, string propertyType, string propertyDataType, string propertyDataItem)
		{
			Name = propertyName;
			Type = propertyType;
			DataType = propertyDataType;
			DataItem = propertyDataItem;
		}

		public string DataItem { get; set; }
		public string DataType { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
	}
}
