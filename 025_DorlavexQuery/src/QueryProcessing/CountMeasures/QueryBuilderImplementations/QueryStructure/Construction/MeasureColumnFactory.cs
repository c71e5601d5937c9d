/*
 * Builds a measure column and records the scalars it depends on. The base expression is the
 * measure's source with its period placeholders replaced. A scalar measure references itself,
 * while any other measure references each scalar measure whose name appears in its source. Each
 * referenced scalar is built for the request's stream and period, added to the shared collection
 * unless it is already present, and stored in the column under the name as found in the source.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Scalar = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars.Scalar;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction
{
	internal class MeasureColumnFactory
	{
		public static MeasureColumn Create(MeasureColumnRequest request)
		{
			var databaseMeasure = request.DatabaseMeasure;

			var baseExpression = request.ReplacePlaceholders.Handle(new ReplacePeriodBasedPlaceholdersQuery { StringWithPotentialPlaceholders = databaseMeasure.Source });
			var column = MeasureColumn.NewMeasureColumn(request.Title, databaseMeasure.ID, baseExpression, request.Format);
			if (databaseMeasure.IsScalar)
			{
				CreateAndAddMeasureScalar(column, databaseMeasure.Name, databaseMeasure, request);
			}
			else
			{
				var sourceString = databaseMeasure.Source;
				foreach (var m in request.DatabaseScalarMeasures)
				{
					// A source that starts with "^" refers to scalars in braces, so a measure
					// named Sales is searched for as "{Sales}"; otherwise the bare name is
					// searched for.
					var scalarName = sourceString.StartsWith("^") ? "{" + m.Name + "}" : m.Name;
					// The match is made against sourceString, from which names already matched
					// are removed. A duplicate key makes the Add in CreateAndAddMeasureScalar
					// throw.
					if (sourceString.Contains(scalarName))
					{
						CreateAndAddMeasureScalar(column, scalarName, m, request);
						sourceString = sourceString.Replace(scalarName, string.Empty);
					}
				}
			}

			return column;
		}

		private static void CreateAndAddMeasureScalar(MeasureColumn column, string scalarName, Measure scalarMeasure, MeasureColumnRequest request)
		{
			var scalar = Scalar.NewMeasureScalar(request.StreamId, request.Period.Start.Id, request.Period.End.Id, request.LookupHelper.GetMatchingScalar(scalarMeasure).ID);
			request.RequiredScalars.AddScalarIfNotPresent(scalar);

			column.ReferencedScalars.Add(scalarName, scalar);
		}
	}
}
