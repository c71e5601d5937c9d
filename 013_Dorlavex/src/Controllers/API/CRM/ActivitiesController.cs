/*
 * Serves CRM activities: single reads, user-scoped grids, create, update, soft delete, and an
 * iCalendar download of one activity. Create and update write to the store first and then hand the
 * activity to the injected INotificationUtilities. They then reread the record and wrap it in
 * ApiActivity through ContextToApi. The calendar endpoint builds the .ics text line by line from
 * the activity, its owner and its attendees, and returns it as a file attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Web.Http;
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Models.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Notifications;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.CRM
{
	[RoutePrefix("crm/api/activities")]
	public class ActivitiesController : BaseApiController
	{
		public class ApiActivity : Activity
		{
			public bool? IsEditable { get; set; }
			/// <summary>
			/// Holds contact metadata for the activity's parent. It is filled only on request and
			/// only when a parent exists.
			/// </summary>
			public ActivityParentContact ParentMetadata { get; set; }

			/// <summary>
			/// Both ShouldSerialize methods let serializers that honour the pattern drop these
			/// optional fields while they are null.
			/// </summary>
			public bool ShouldSerializeIsEditable()
			{
				return IsEditable != null;
			}

			public bool ShouldSerializeParentMetadata()
			{
				return ParentMetadata != null;
			}
		}

		public ActivitiesController(INotificationUtilities notificationUtilities)
		{
			NotificationUtilities = notificationUtilities;
		}

		private INotificationUtilities NotificationUtilities { get; }

		[HttpGet, Route("{activityID}/add-to-calendar")]
		public HttpResponseMessage AddToCalendar([FromUri]int activityID)
		{
			var activity = AppContext.CRM.Activities.GetByID(activityID, false, false);
			var user = AppContext.Master.Users.WithoutAuth_GetByID(activity.OwnerID);

			// The CN value is wrapped in double quotes, so inner double quotes become single
			// quotes and semicolons become commas. For example, A "B"; C becomes "A 'B', C".
			var organizerName = $"\"{user.Name.Replace("\"", "\'").Replace(";", ",")}\"";

			// Captured once so that CREATED and LAST-MODIFIED carry the same instant.
			var currentTime = DateTime.UtcNow;

			var calendar = new StringBuilder();
			// The executing assembly's version is written into PRODID.
			var icsVersion = Assembly.GetExecutingAssembly()?.GetName().Version.ToString();
			calendar.AppendLine("BEGIN:VCALENDAR");
			calendar.AppendLine("PRODID:-//Dorlavex CRM v" + icsVersion + "//EN");
			calendar.AppendLine("VERSION:2.0");
			calendar.AppendLine("CALSCALE:GREGORIAN");
			calendar.AppendLine("METHOD:PUBLISH");

			calendar.AppendLine("BEGIN:VEVENT");

			calendar.Append("DTSTART:");
			// The pattern writes the digits with a literal T between date and time and a literal Z
			// at the end, which is the iCalendar date-time form.
			calendar.AppendLine(activity.Start.Value.ToString("yyyyMMddTHHmmssZ"));

			calendar.Append("DTEND:");
			calendar.AppendLine(activity.End.Value.ToString("yyyyMMddTHHmmssZ"));

			calendar.Append("DTSTAMP:");
			// DTSTAMP takes the activity's Date, not the current time.
			calendar.AppendLine(activity.Date.ToString("yyyyMMddTHHmmssZ"));

			calendar.AppendLine("ORGANIZER;CN=" + organizerName + ":MAILTO:" + user.Email);

			// The activity id is the event UID, so repeated downloads of one activity share the
			// same UID.
			calendar.AppendLine($"UID:{activityID}");

			// The owner is listed both as organizer and as the one required attendee. The stored
			// attendees follow as optional participants.
			calendar.AppendLine("ATTENDEE;CUTYPE=INDIVIDUAL;ROLE=REQ-PARTICIPANT;PARTSTAT=NEEDS-ACTION;RSVP=TRUE;CN=" + organizerName + ":MAILTO:" + user.Email);

			//retrieve each attendee
			var attendees = this.AppContext.CRM.Attendees.GetAttendeesForActivity(activityID, null).Results;
			foreach (var attendee in attendees)
			{
				// Attendee names get the same quoting as the organizer's name.
				var attendeeName = $"\"{attendee.Name.Replace("\"", "\'").Replace(";", ",")}\"";
				calendar.AppendLine("ATTENDEE;CUTYPE=INDIVIDUAL;ROLE=OPT-PARTICIPANT;PARTSTAT=NEEDS-ACTION;RSVP=TRUE;CN=" + attendeeName + ":MAILTO:" + attendee.Email);
			}

			calendar.Append("CREATED:");
			calendar.AppendLine(currentTime.ToString("yyyyMMddTHHmmssZ"));

			calendar.Append("DESCRIPTION:");
			// Each newline becomes the four characters \n\n, escaped line breaks that keep the
			// description on one property line. An empty or null description leaves the value
			// blank.
			calendar.AppendLine(string.IsNullOrEmpty(activity.Description) ? "" : activity.Description.Replace("\n", "\\n\\n"));

			calendar.Append("LAST-MODIFIED:");
			calendar.AppendLine(currentTime.ToString("yyyyMMddTHHmmssZ"));

			calendar.Append("LOCATION:");
			calendar.AppendLine(activity.Location);

			calendar.AppendLine("SEQUENCE:1");

			calendar.AppendLine("STATUS:CONFIRMED");

			calendar.Append("SUMMARY:");
			calendar.AppendLine(activity.Subject);

			calendar.AppendLine("TRANSP:OPAQUE");

			calendar.AppendLine("END:VEVENT");

			calendar.Append("END:VCALENDAR");

			var calendarString = calendar.ToString();

			var result = new HttpResponseMessage
			{
				StatusCode = HttpStatusCode.OK,
				Content = new StringContent(calendarString),
			};

			// Served as text/calendar with an attachment disposition named after the activity id,
			// such as 42.ics.
			result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/calendar");
			result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
			{
				FileName = $"{activityID}.ics",
			};

			return result;
		}

		[HttpGet, Route("{id}")]
		public ApiActivity Get(int id, [FromUri]bool includeParentMetadata = false)
		{
			// Always asks for IsEditable. Parent metadata is added only when the query string sets
			// includeParentMetadata.
			return ContextToApi(AppContext.CRM.Activities.GetByID(id, true, false), true, includeParentMetadata);
		}

		[HttpGet, Route("~/crm/api/users/{userID}/activities/grid")]
		public GridResponse GetGrid(GlobalIdentifier userID, [FromUri] GridRequest request)
		{
			var userId = LookupUserId(userID);
			LookupGridRequestFilter(request.Filter);
			(var dataTable, var totalRecordCount) = AppContext.CRM.Activities.GetGridForUser(userId.Value, request);
			AddEnumerableHeaders(totalRecordCount);

			return GridResponse.FromDataTable(dataTable, null, totalRecordCount);
		}

		/// <summary>
		/// Same as GetGrid, but reads the grid request from the body instead of the query string.
		/// </summary>
		[HttpPost, Route("~/crm/api/users/{userID}/activities/grid")]
		public GridResponse GetGridPost(GlobalIdentifier userID, [FromBody] GridRequest request)
		{
			var userId = LookupUserId(userID);
			LookupGridRequestFilter(request.Filter);
			(var dataTable, var totalRecordCount) = AppContext.CRM.Activities.GetGridForUser(userId.Value, request);
			AddEnumerableHeaders(totalRecordCount);

			return GridResponse.FromDataTable(dataTable, null, totalRecordCount);
		}

		[HttpPost, Route("")]
		public ApiActivity Post(Activity activity)
		{
			AppContext.CRM.Activities.Create(activity);

			// Notification runs after Create and works on the posted model, not the reread copy.
			NotificationUtilities.ProcessNewCRMActivity(activity);

			return ContextToApi(AppContext.CRM.Activities.GetByID(activity.ID, true, false), true, false);
		}

		[HttpPut, Route("{id}")]
		public ApiActivity Put(int id, [FromBody] Activity activity)
		{
			activity.ID = id;
			// Read before Update so that the notifier gets the pre-update state alongside the new
			// one.
			var oldActivity = AppContext.CRM.Activities.GetByID(id, false, true);
			AppContext.CRM.Activities.Update(activity);

			NotificationUtilities.ProcessUpdatedCRMActivity(oldActivity, activity);

			return ContextToApi(AppContext.CRM.Activities.GetByID(id, true, false), true, false);
		}

		[HttpPost, Route("{id}/set-is-deleted")]
		public void SetIsDeleted(int id)
		{
			AppContext.CRM.Activities.SetIsDeleted(id);
		}

		[HttpPost, Route("set-is-deleted")]
		public void SetIsDeleted([FromUri] List<int> ids)
		{
			AppContext.CRM.Activities.SetIsDeleted(ids);
		}

		private ApiActivity ContextToApi(Activity activity, bool includeIsEditable = false, bool includeParentMetadata = false)
		{
			var res = new ApiActivity();
			res.CopyProperties(activity);
			if (includeIsEditable)
			{
				res.IsEditable = AppContext.CRM.Activities.CurrentUserCanEdit(res.ID);
			}

			if (includeParentMetadata)
			{
				// With no ParentID, ParentMetadata stays null and is left out of the reply.
				if (activity.ParentID != null)
				{
					res.ParentMetadata = AppContext.CRM.Activities.GetParentContactMetadata(activity.ParentID.Value);
				}
			}

			return res;
		}
	}
}
