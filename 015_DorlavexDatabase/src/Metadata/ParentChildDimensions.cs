/*
 * Serializable record of one parent-child dimension column: its file, column and sub-column names,
 * with type names kept as strings. The constructor sets every value, and all of them stay settable
 * afterwards.
 */
using System;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	class ParentChildDimensions
	{
		public ParentChildDimensions(
			string fileName,
			string columnName,
			string dorlavexType,
			string dataType,
			string subColumnName)
		{
			FileName = fileName;
			ColumnName = columnName;
			DorlavexType = dorlavexType;
			DataType = dataType;
			SubColumnName = subColumnName;
		}

		public string ColumnName { get; set; }
		public string DataType { get; set; }
		public string FileName { get; set; }
		public string DorlavexType { get; set; }
		public string SubColumnName { get; set; }
	}
}
