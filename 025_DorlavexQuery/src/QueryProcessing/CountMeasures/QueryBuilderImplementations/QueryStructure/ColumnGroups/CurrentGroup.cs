/*
 * Prefixes a title with the Current group marker and a pipe, so "Sales" becomes
 * "~~Current~~|Sales".
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups
{
	internal static class CurrentGroup
	{
		public static string ForTitle(string title)
		{
			return "~~Current~~|" + title;
		}
	}
}
