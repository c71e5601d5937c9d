/*
 * Joins a stream name and a title with a pipe, the same separator the other group prefixes use.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups
{
	internal static class StreamGroup
	{
		public static string ForTitle(string stream, string title)
		{
			return stream + "|" + title;
		}
	}
}
