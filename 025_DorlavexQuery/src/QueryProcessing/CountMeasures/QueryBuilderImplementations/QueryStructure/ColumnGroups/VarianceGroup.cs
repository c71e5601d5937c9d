/*
 * Prefixes a title with the Variance group marker and a pipe, so "Sales" becomes
 * "~~Variance~~|Sales".
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups
{
	internal static class VarianceGroup
	{
		public static string ForTitle(string title)
		{
			return "~~Variance~~|" + title;
		}
	}
}
