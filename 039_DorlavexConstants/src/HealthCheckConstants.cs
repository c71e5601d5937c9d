namespace Dorlavex.Constants
{
	public static class HealthCheckConstants
	{
		/// <summary>
		/// Key used for Financial Statements Health Check
		/// </summary>
		public const string FinancialStatements = "FS";
	}
}
