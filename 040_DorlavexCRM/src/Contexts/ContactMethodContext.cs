/*
 * Read-only paged access to contact methods: both GetAll overloads end in a general access check
 * followed by a base Query call that returns the page and its total count.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Helpers;
using System.Collections.Generic;

namespace Dorlavex.CRM.Contexts
{
	public class ContactMethodContext : CRMEntityContext<ContactMethod, EFContact_ContactMethod>
	{
		public ContactMethodContext(CRMContext crm)
			: base(crm, () => crm.Entities)
		{
		}

		public IEnumerable<ContactMethod> GetAll()
		{
			// A default PageRequest is used, and only the results are kept.
			var pageRequest = new PageRequest();
			return GetAll(pageRequest).Results;
		}

		public PageResponse<ContactMethod> GetAll(PageRequest request)
		{
			CRM.AuthoriseAccess();

			var contactMethods = Query(out var count, request: request);

			return new PageResponse<ContactMethod>(CreateModelsFromEntities(contactMethods), count);
		}
	}
}
