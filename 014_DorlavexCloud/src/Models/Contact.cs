/*
 * Holds a contact's per-account preferences: licence flags, build and sync failure notifications,
 * language, profile and timezone, linked to an account and an organisation user.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Contact
	{
		public Contact() { }

		/// <summary>
		/// Sets only the two link IDs; every nullable flag stays null until assigned.
		/// </summary>
		public Contact(int accountID, int orgUserID)
		{
			AccountID = accountID;
			OrgUserID = orgUserID;
		}

		public int AccountID { get; set; }

		public bool? CRMLicence { get; set; }

		public int ID { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Language { get; set; }

		public bool? NotifyBuildFailures { get; set; }

		public bool? NotifySyncFailures { get; set; }

		public string DorlavexLicence { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Profile { get; set; }

		public bool? RebatesLicence { get; set; }

		public string Timezone { get; set; }

		public int OrgUserID { get; set; }
	}
}
