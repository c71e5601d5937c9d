/*
 * Builds T-SQL that converts {0} to FLOAT, falls back to a MONEY conversion, and yields NULL when
 * both fail.
 */
namespace Dorlavex.Constants.ETL.Build
{
	public static class CommonDataTypeConversions
	{
		public const string TO_NUMBER_TEMPLATE = "ISNULL(TRY_CONVERT(FLOAT, ({0})), CONVERT(FLOAT, ISNULL(TRY_CONVERT(MONEY,  ({0})), NULL)))";
		public static string GetConvertToNumberFragment(string expression)
		{
			return string.Format(TO_NUMBER_TEMPLATE, expression);
		}
	}
}
