/*
 * Names of usage metrics for account mapping changes, browser sessions, dashboards, exports,
 * subscriptions and syncs, with solution operations grouped separately.
 */
namespace Dorlavex.Constants
{
	public static class MetricConstants
	{
		public const string ACCOUNT_MAPPINGS_CREATED = "Account Mappings Created";
		public const string ACCOUNT_MAPPINGS_UPDATED = "Account Mappings Updated";
		public const string BROWSER_SESSION = "Browser Session";
		public const string DASHBOARD_COUNT = "Count of Dashboards";
		public const string QUERY_EXPORT_ATTEMPT = "Query Export Attempt";
		public const string SUBSCRIPTION_ATTEMPT = "Subscription Attempt";
		public const string SUBSCRIPTION_UNSUBSCRIBED = "Subscription Unsubscribed";
		public const string SYNC_ATTEMPT = "Sync Attempt";
		public const string SYNC_SOURCES_AND_ITEMS = "Sync Sources and Items";
		/// <summary>
		/// The values are readable phrases rather than the keys, e.g. CREATE holds "Solution
		/// Creation".
		/// </summary>
		public static class SolutionOperations
		{
			public const string CREATE = "Solution Creation";
			public const string DELETE = "Solution Deletion";
			public const string INSTALL = "Solution Install";
			public const string UPGRADE = "Solution Upgrade";
		}
	}
}
