/*
 * Describes one output measure column: its title, which also becomes its SQL name on creation, the
 * SQL base expression, the display format, the measure or dimension it came from, and the scalars
 * it references by the name used in its expression. The two factory methods differ in the ID they
 * set and in the default format.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns
{
	internal class MeasureColumn
	{
		internal enum ColumnType
		{
			Calculation,
			Count,
			Measure,
		}

		internal int DimensionID { get; set; }

		internal string BaseExpression { get; set; }

		internal int MeasureID { get; set; }

		internal string SqlName { get; set; }

		internal string Title { get; private set; }

		internal ColumnType Type { get; set; }

		internal string Format { get; set; }

		/// <summary>
		/// Keys are the names as found in the expression, such as "Count" or "{Sales}"; adding the
		/// same key twice throws.
		/// </summary>
		[SuppressMessage("ReSharper", "ConvertToAutoPropertyWithPrivateSetter", Justification = "This is an initialized field defined on construction.")]
		internal Dictionary<string, Scalar> ReferencedScalars { get; } = new Dictionary<string, Scalar>();

		internal static MeasureColumn NewCountColumn(string title, int dimensionID, string baseExpression)
		{
			return new MeasureColumn
			{
				Type = ColumnType.Measure,
				Title = title,
				SqlName = title,
				DimensionID = dimensionID,
				BaseExpression = baseExpression,
				Format = "#,##0",
			};
		}

		internal static MeasureColumn NewMeasureColumn(string title, int measureID, string baseExpression, string format = "#,##0.00")
		{
			return new MeasureColumn
			{
				Type = ColumnType.Measure,
				Title = title,
				SqlName = title,
				MeasureID = measureID,
				BaseExpression = baseExpression,
				Format = format,
			};
		}
	}
}
