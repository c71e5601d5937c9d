/*
 * Describes one property column of the result: its dimension and property IDs, SQL name, title,
 * format, and flags for code, numeric and date values.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns
{
	internal class PropertyColumn
	{
		internal int DimensionID { get; set; }

		internal bool IsCode { get; set; }

		internal int PropertyID { get; set; }

		internal string SqlName { get; set; }

		internal string Title { get; set; }

		internal bool IsNumeric { get; set; }

		internal string Format { get; set; }

		internal bool IsDate { get; set; }
	}
}
