/*
 * JSON reply for a calendar deletion request: the IDs of the calendars that were deleted and, for
 * calendars still in use, where each one is used. Property names are fixed in lower camel case
 * through JsonProperty.
 */
using System.Collections.Generic;
using System.Web.Http;
using NLog;
using Newtonsoft.Json;
using Dorlavex.Models.Master;

namespace Dorlavex.Areas.Administration.Controllers
{
	/// <summary>
	/// Immutable: each value is set once in the constructor and exposed through a getter-only
	/// property. It ties a calendar to the database, stream and data item that use it.
	/// </summary>
	public class JsCalendarUsageDetails
	{
		public JsCalendarUsageDetails(
			int calendarID,
			string calendarName,
			int databaseID,
			string databaseName,
			int streamID,
			string streamName,
			int dataItemID,
			string dataItemName)
		{
			CalendarID = calendarID;
			CalendarName = calendarName;
			DatabaseID = databaseID;
			DatabaseName = databaseName;
			StreamID = streamID;
			StreamName = streamName;
			DataItemID = dataItemID;
			DataItemName = dataItemName;
		}

		[JsonProperty("calendarID")]
		public int CalendarID { get; }

		[JsonProperty("calendarName")]
		public string CalendarName { get; }

		[JsonProperty("databaseID")]
		public int DatabaseID { get; }

		[JsonProperty("databaseName")]
		public string DatabaseName { get; }

		[JsonProperty("streamID")]
		public int StreamID { get; }

		[JsonProperty("streamName")]
		public string StreamName { get; }

		[JsonProperty("dataItemID")]
		public int DataItemID { get; }

		[JsonProperty("dataItemName")]
		public string DataItemName { get; }
	}

	public class JsDeleteCalendarsResponse
	{
		[JsonProperty("deletedCalendarIDs")]
		public IEnumerable<int> DeletedCalendarIDs { get; set; }

		[JsonProperty("inUseCalendars")]
		public IEnumerable<JsCalendarUsageDetails> InUseCalendars { get; set; }

	}
}
