/*
 * Records one subscription send attempt as an organisation event log. Either constructor fills a
 * SubscriptionAttemptLogStructure, which is held behind the ILogStructure-typed LogStructure.
 * PayloadToString hands that structure to MetricsLogger.PayloadToString for its text form, and
 * GetLogType reports the shared SUBSCRIPTION_ATTEMPT type.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// One attempt to send a subscription (scheduled or test) and how it went.
	/// </summary>
	public class SubscriptionAttemptLog : IOrganisationEventLog
	{
		/// <summary>
		/// This field is static, so every instance shares it, and GetLogType reads it at call time
		/// rather than keeping a copy per object.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.SUBSCRIPTION_ATTEMPT;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		/// <summary>
		/// Stores the caller's structure object itself, so any later change the caller makes to it
		/// shows up in the payload.
		/// </summary>
		public SubscriptionAttemptLog(SubscriptionAttemptLogStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// Every argument is optional and defaults to null, so callers can name just the fields
		/// they know. Numbers and flags such as attachmentSize_KB or isTest must already be text
		/// when they arrive.
		/// </summary>
		public SubscriptionAttemptLog(string subscriptionId = null, string favouriteId = null, string favouriteName = null, string userId = null, string frequency = null, string isAlert = null, string attachmentSize_KB = null, string status = null, string queryTime_s = null, string totalTime_s = null, string isTest = null, string subscriptionType = null, string dayOfMonth = null, string failureType = null, string dashboardName = null, string dashboardId = null)
		{
			LogStructure = new SubscriptionAttemptLogStructure
			{
				SubscriptionId = subscriptionId,
				FavouriteId = favouriteId,
				FavouriteName = favouriteName,
				UserId = userId,
				Frequency = frequency,
				IsAlert = isAlert,
				AttachmentSize_KB = attachmentSize_KB,
				Status = status,
				QueryTime_s = queryTime_s,
				TotalTime_s = totalTime_s,
				IsTest = isTest,
				SubscriptionType = subscriptionType,
				DayOfMonth = dayOfMonth,
				FailureType = failureType,
				DashboardName = dashboardName,
				DashboardId = dashboardId
			};
		}

		public ILogStructure LogStructure { get; }

		public class SubscriptionAttemptLogStructure : ILogStructure
		{
			public string SubscriptionId { get; set; }

			public string FavouriteId { get; set; }

			public string FavouriteName { get; set; }

			public string UserId { get; set; }

			public string Frequency { get; set; }

			public string IsAlert { get; set; }

			public string AttachmentSize_KB { get; set; }

			public string Status { get; set; }

			public string QueryTime_s { get; set; }

			public string TotalTime_s { get; set; }

			public string IsTest { get; set; }

			public string SubscriptionType { get; set; }

			public string DayOfMonth { get; set; }

			public string FailureType { get; set; }

			public string DashboardName { get; set; }

			public string DashboardId { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
