/*
 * Prefixes a title with the Previous group marker and a pipe, so "Sales" becomes
 * "~~Previous~~|Sales".
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups
{
	internal static class PreviousGroup
	{
		public static string ForTitle(string title)
		{
			return "~~Previous~~|" + title;
		}
	}
}
