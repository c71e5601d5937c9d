/*
 * Looks up an EF contact record by ID and uses its Type to send get and update authorisation
 * checks to the Accounts, Contacts or Leads handler on the CRMContext passed to the constructor.
 */
using Dorlavex.CRM.Constants;
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using System;

namespace Dorlavex.CRM.Helpers
{
	public class EFContactHelper
	{
		public EFContactHelper(CRMContext crm)
		{
			CRM = crm;
		}

		public CRMContext CRM { get; }

		public string GetContactType(int efContactID)
		{
			return CRM.Entities.EFContacts.Find(efContactID).Type;
		}
		/// <summary>
		/// Dispatches on the stored Type, so the check applied depends on the record rather than on
		/// the caller. Any type other than Account, Contact or Lead throws.
		/// </summary>
		internal void AuthoriseGet(int efContactID)
		{
			EFContact contact = CRM.Entities.EFContacts.Find(efContactID);

			switch (contact.Type)
			{
				case "Account":
					CRM.Accounts.AuthoriseGet(contact.ID);
					break;

				case "Contact":
					CRM.Contacts.AuthoriseGet(contact.ID);
					break;

				case "Lead":
					CRM.Leads.AuthoriseGet(contact.ID);
					break;

				default:
					throw new Exception("Unknown contact type: " + contact.Type + ".");
			}
		}

		/// <summary>
		/// Uses the same Type dispatch as AuthoriseGet, but calls each handler's update check
		/// instead.
		/// </summary>
		internal void AuthoriseUpdate(int efContactID)
		{
			EFContact contact = CRM.Entities.EFContacts.Find(efContactID);

			switch (contact.Type)
			{
				case "Account":
					CRM.Accounts.AuthoriseUpdate(contact.ID);
					break;

				case "Contact":
					CRM.Contacts.AuthoriseUpdate(contact.ID);
					break;

				case "Lead":
					CRM.Leads.AuthoriseUpdate(contact.ID);
					break;

				default:
					throw new Exception("Unknown contact type: " + contact.Type + ".");
			}
		}
	}
}
