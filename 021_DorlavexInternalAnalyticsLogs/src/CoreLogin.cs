/*
 * Records one login to the core application as an analytics event: user, account and contact ids,
 * subdomain and URL, separate device, OS and browser parts, the raw user agent, session id and
 * times, plus summary device, OS and browser strings. Callers either pass a filled
 * CoreLoginStructure or any of the 26 optional named strings, which the second constructor copies
 * one-to-one. MetricsLogger.LogEvent then tags the event with GetLogType and writes
 * PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class CoreLogin : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.CORE_LOGIN;
	    public TypeEnum GetLogType() {
	        return LogType;
	    }
	    public CoreLogin(CoreLoginStructure properties)
	    {
	        LogStructure = properties;
	    }
	    /// <summary>
	    /// Version parts arrive as separate strings, as in osMajor "10", osMinor "0", osPatch "1";
	    /// nothing here joins or validates them, and omitted arguments stay null.
	    /// </summary>
	    public CoreLogin(string userId = null, string username = null, string subdomain = null, string url = null, string accountId = null, string contactId = null, string deviceIsSpider = null, string deviceBrand = null, string deviceFamily = null, string deviceModel = null, string osFamily = null, string osMajor = null, string osMinor = null, string osPatch = null, string osPatchMinor = null, string browserFamily = null, string browserMajor = null, string browserMinor = null, string browserPatch = null, string userAgent = null, string sessionId = null, string sessionStart = null, string sessionEnd = null, string device = null, string os = null, string browser = null)
		{
			LogStructure = new CoreLoginStructure
			{
				UserId = userId, 
				Username = username, 
				Subdomain = subdomain, 
				Url = url, 
				AccountId = accountId, 
				ContactId = contactId, 
				DeviceIsSpider = deviceIsSpider, 
				DeviceBrand = deviceBrand, 
				DeviceFamily = deviceFamily, 
				DeviceModel = deviceModel, 
				OsFamily = osFamily, 
				OsMajor = osMajor, 
				OsMinor = osMinor, 
				OsPatch = osPatch, 
				OsPatchMinor = osPatchMinor, 
				BrowserFamily = browserFamily, 
				BrowserMajor = browserMajor, 
				BrowserMinor = browserMinor, 
				BrowserPatch = browserPatch, 
				UserAgent = userAgent, 
				SessionId = sessionId, 
				SessionStart = sessionStart, 
				SessionEnd = sessionEnd, 
				Device = device, 
				Os = os, 
				Browser = browser
				
			};
		}

		/// <summary>
		/// Typed as the interface; cast to CoreLoginStructure to read individual fields.
		/// </summary>
		public ILogStructure LogStructure { get; }

		public class CoreLoginStructure : ILogStructure
		{
			public string UserId { get; set; }

			public string Username { get; set; }

			public string Subdomain { get; set; }

			public string Url { get; set; }

			public string AccountId { get; set; }

			public string ContactId { get; set; }

			/// <summary>
			/// A string rather than a bool, so whatever text the caller passes, such as "true",
			/// goes into the JSON unchanged.
			/// </summary>
			public string DeviceIsSpider { get; set; }

			public string DeviceBrand { get; set; }

			public string DeviceFamily { get; set; }

			public string DeviceModel { get; set; }

			public string OsFamily { get; set; }

			public string OsMajor { get; set; }

			public string OsMinor { get; set; }

			public string OsPatch { get; set; }

			public string OsPatchMinor { get; set; }

			public string BrowserFamily { get; set; }

			public string BrowserMajor { get; set; }

			public string BrowserMinor { get; set; }

			public string BrowserPatch { get; set; }

			public string UserAgent { get; set; }

			public string SessionId { get; set; }

			public string SessionStart { get; set; }

			public string SessionEnd { get; set; }

			/// <summary>
			/// Device, Os and Browser sit beside the detailed family and version fields; the
			/// constructor fills each set independently, so nothing keeps the two consistent.
			/// </summary>
			public string Device { get; set; }

			public string Os { get; set; }

			public string Browser { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
