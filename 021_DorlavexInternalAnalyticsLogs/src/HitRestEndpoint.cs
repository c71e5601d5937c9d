/*
 * Records one REST endpoint call as an analytics log entry. A caller passes either a filled
 * HitRestEndpointStructure or up to 19 string arguments, each copied into its same-named property.
 * The structure is fixed at construction, and PayloadToString hands it to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// A call to a REST endpoint: who made it, the request line and body, and the parsed client.
	/// </summary>
	public class HitRestEndpoint : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.HIT_REST_ENDPOINT;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		/// <summary>
		/// Stores the caller's structure object itself, so later changes to it reach the payload.
		/// </summary>
		public HitRestEndpoint(HitRestEndpointStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// All parameters default to null. With no arguments this overload is chosen and yields a
		/// structure of nulls, while new HitRestEndpoint(url: "/api/x", httpMethod: "GET") sets
		/// just those two.
		/// </summary>
		public HitRestEndpoint(string username = null, string subdomain = null, string url = null, string httpMethod = null, string body = null, string deviceIsSpider = null, string deviceBrand = null, string deviceFamily = null, string deviceModel = null, string osFamily = null, string osMajor = null, string osMinor = null, string osPatch = null, string osPatchMinor = null, string browserFamily = null, string browserMajor = null, string browserMinor = null, string browserPatch = null, string userAgent = null)
		{
			LogStructure = new HitRestEndpointStructure
			{
				Username = username,
				Subdomain = subdomain,
				Url = url,
				HttpMethod = httpMethod,
				Body = body,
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
				UserAgent = userAgent
			};
		}

		public ILogStructure LogStructure { get; }

		public class HitRestEndpointStructure : ILogStructure
		{
			public string Username { get; set; }

			public string Subdomain { get; set; }

			public string Url { get; set; }

			public string HttpMethod { get; set; }

			public string Body { get; set; }

			/// <summary>
			/// The device, OS and browser parts are separate strings; nothing here parses UserAgent
			/// into them, so the caller supplies both.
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
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
