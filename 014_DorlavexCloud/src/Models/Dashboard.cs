/*
 * Describes a dashboard belonging to an account, with a per-account number besides the ID, an
 * optional owner contact and an external flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Dashboard
	{
		public Dashboard() { }

		public Dashboard(int accountID, int perAccountID)
		{
			AccountID = accountID;
			PerAccountID = perAccountID;
		}

		public int AccountID { get; set; }

		public int ID { get; set; }

		public bool IsExternal { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Name { get; set; }

		public int? OwnerContactID { get; set; }

		public int PerAccountID { get; set; }
	}
}
