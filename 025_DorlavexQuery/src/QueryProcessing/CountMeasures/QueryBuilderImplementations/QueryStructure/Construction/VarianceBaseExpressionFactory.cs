/*
 * Builds SQL expression text for the variance and the percentage variance of a measure between a
 * current and a previous period. For calculated measures, the base expression is first rewritten
 * twice, once with each referenced scalar name prefixed by Current_ and once by Previous_. The two
 * results are then combined.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction
{
	internal static class VarianceBaseExpressionFactory
	{
		internal static string CreateVarianceBaseExpressionForCalculatedMeasures(string baseExpression, Dictionary<string, Scalar> scalars)
		{
			(var current, var previous) = CreateCurrentAndPreviousBaseExpressionForCalculatedMeasures(baseExpression, scalars);

			return CreateVarianceBaseExpression(current, previous);
		}

		internal static string CreatePercentVarianceBaseExpressionForCalculatedMeasures(string baseExpression, Dictionary<string, Scalar> scalars)
		{
			(var current, var previous) = CreateCurrentAndPreviousBaseExpressionForCalculatedMeasures(baseExpression, scalars);

			return CreatePercentVarianceBaseExpression(current, previous);
		}

		internal static string CreateVarianceBaseExpression(string current, string previous)
		{
			// Each operand is wrapped in parentheses, so compound operands keep their grouping.
			return "(" + current + ")-(" + previous + ")";
		}

		/// <summary>
		/// The main calculation is the change relative to the absolute previous value, times 100.
		/// The current value is multiplied by 1.0 so integer inputs are not divided as integers;
		/// for current 150 and previous 100 it gives 50. When the main calculation is null, the
		/// fallback treats null inputs as 0: current 0 and previous 0 give 0, current 0 and a
		/// nonzero previous give -100, and a nonzero current gives 100.
		/// </summary>
		internal static string CreatePercentVarianceBaseExpression(string current, string previous)
		{
			var calculationWhenPreviousIsGreaterThanZero = new StringContent("((" + current + "*1.0-" + previous + ")/abs(" + previous + "))*100");

			var innerCaseStatement = new StructuredCase()
				.WithCaseExpression(new IsNull(new StringContent(previous), 0))
				.WithWhenExpression(new StringContent(0))
				.WithThenExpression(new StringContent(0))
				.WithElseExpression(new StringContent(-100));

			var caseStatement = new StructuredCase()
				.WithCaseExpression(new IsNull(new StringContent(current), 0))
				.WithWhenExpression(new StringContent(0))
				.WithThenExpression(innerCaseStatement)
				.WithElseExpression(new StringContent(100));

			var fragment = new IsNull(calculationWhenPreviousIsGreaterThanZero, caseStatement);

			return ConvertQueryFragmentToString.ForQueryFragment(fragment);
		}

		private static (string current, string previous) CreateCurrentAndPreviousBaseExpressionForCalculatedMeasures(string baseExpression, Dictionary<string, Scalar> scalars)
		{
			// Both copies start as the same text, and each scalar then rewrites them in dictionary
			// order.
			var current = baseExpression;
			var previous = baseExpression;
			var currentText = "Current";
			var previousText = "Previous";

			foreach (var scalar in scalars)
			{
				// Braced keys such as "{Sales}" become "{Current_Sales}" and "{Previous_Sales}",
				// and every "^" is removed from the expression.
				if (scalar.Key.Contains("{"))
				{
					var stringToReplace = scalar.Key.Replace("{", "").Replace("}", "");
					current = current.Replace(scalar.Key ?? "", "{" + currentText + "_" + stringToReplace + "}")
						.Replace("^", "");
					previous = previous.Replace(scalar.Key ?? "", "{" + previousText + "_" + stringToReplace + "}")
						.Replace("^", "");
				}
				else
				{
					// Only whole names are replaced, so a key that occurs inside another key
					// or inside a name added earlier is left alone.
					current = Regex.Replace(current, @"(?<!\w)" + Regex.Escape(scalar.Key ?? "") + @"(?!\w)", m => currentText + "_" + scalar.Key);
					previous = Regex.Replace(previous, @"(?<!\w)" + Regex.Escape(scalar.Key ?? "") + @"(?!\w)", m => previousText + "_" + scalar.Key);
				}
			}

			return (current, previous);
		}
	}
}
