using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Models.Metadata;
using Dorlavex.Identity;
using Dorlavex.Models.Notifications;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.CRM
{
	[RoutePrefix("crm/api/attendees")]
	public class AttendeesController : BaseApiController
	{
		public class ApiAttendee : Attendee
		{
			public string Type { get; set; }
		}

		public AttendeesController(INotificationUtilities notificationUtilities, IGlobalIdentifierLookup globalIdentifierLookup)
		{
			NotificationUtilities = notificationUtilities;
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private INotificationUtilities NotificationUtilities { get; }
		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }


		[HttpGet, Route("~/crm/api/activities/{activityID}/attendees")]
		public IEnumerable<ApiAttendee> AttendeesForActivity(int activityID, [FromUri] PageRequest request)
		{
			var results = AppContext.CRM.Attendees.GetAttendeesForActivity(activityID, request);

			AddEnumerableHeaders(results.TotalCount);

			return results.Results.Select(i =>
			{
				return ContextToApi(i);
			});
		}

		[HttpDelete, Route("{id}")]
		public void Delete(int id)
		{
			// The attendee is read before it is deleted because the notification still needs its
			// data afterwards.
			var attendee = AppContext.CRM.Attendees.GetByID(id);
			AppContext.CRM.Attendees.Delete(id);

			var activity = AppContext.CRM.Activities.GetByID(attendee.ActivityID, true, false);

			NotificationUtilities.ProcessDeletedCRMAttendee(activity, attendee);
		}

		[HttpDelete, Route("")]
		public void Delete([FromUri]List<int> ids)
		{
			// All attendees are loaded before the bulk delete, since they cannot be read once
			// removed.
			var attendees = new List<Attendee>();
			foreach (var id in ids)
			{
				attendees.Add(AppContext.CRM.Attendees.GetByID(id));
			}

			AppContext.CRM.Attendees.Delete(ids);

			foreach (var attendee in attendees)
			{
				var activity = AppContext.CRM.Activities.GetByID(attendee.ActivityID, true, false);
				NotificationUtilities.ProcessDeletedCRMAttendee(activity, attendee);
			}
		}

		[HttpGet, Route("~/crm/api/users/all-users-and-contacts")]
		public IEnumerable<PotentialAttendee> GetAllUsersAndBaseContacts([FromUri] PageRequest request, [FromUri]string search = null)
		{
			var results = AppContext.CRM.Contacts.GetBaseContactsMetadataForPotentialAttendees(request, GlobalIdentifierLookup, search);

			AddEnumerableHeaders(results.TotalCount);

			return results.Results;
		}

		[HttpPost, Route("~/crm/api/activities/{activityID}/attendees")]
		public Attendee Post([FromUri]int activityID, [FromBody]Attendee attendee)
		{
			// The route activity ID overrides the body value.
			attendee.ActivityID = activityID;
			AppContext.CRM.Attendees.Create(attendee);

			var activity = AppContext.CRM.Activities.GetByID(attendee.ActivityID, true, false);

			NotificationUtilities.ProcessNewCRMAttendee(activity, attendee);

			// Return the new attendee so that we have the extra metadata attached to it
			return AppContext.CRM.Attendees.GetByID(attendee.ID);
		}

		[HttpPost, Route("~/crm/api/activities/{activityID}/attendees-many")]
		public void PostMany([FromUri]int activityID, [FromBody]List<Attendee> attendees)
		{
			attendees.ForEach(a => a.ActivityID = activityID);
			AppContext.CRM.Attendees.Create(attendees);

			//Due to the notification function only being able to handle 1 attendee, currently need to call for each attendee
			foreach (var attendee in attendees)
			{
				var activity = AppContext.CRM.Activities.GetByID(attendee.ActivityID, true, false);
				NotificationUtilities.ProcessNewCRMAttendee(activity, attendee);
			}
		}

		//Applying this here rather than in the Attendee model for legacy compatability
		//Can also translate type on the frontend, but have chosen to do the changes here, so there is more flexibility in Angular,
		//and a backend service might need the type during run-time whereas the angular side doesn't have type access as its a service
		private ApiAttendee ContextToApi(Attendee attendee)
		{
			var res = new ApiAttendee();
			res.CopyProperties(attendee);

			if (attendee.ContactID != null)
			{
				// A contact takes its type from the contact record, a user is labeled "User", and
				// with neither set Type stays null.
				res.Type = AppContext.CRM.EFContactHelper.GetContactType(attendee.ContactID.Value);
			}
			else if (attendee.UserID != null)
			{
				res.Type = "User";
			}

			return res;
		}
	}
}
