/*
 * Reads activity call types. The unpaged GetAll builds a default PageRequest and delegates to the
 * paged overload, which checks access, runs the base Query with the request and pairs the mapped
 * models with the total count.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.CRM.Contexts
{
    public class ActivityCallTypeContext : CRMEntityContext<ActivityCallType, EFActivity_CallType>
    {
        public ActivityCallTypeContext(CRMContext crm) : base(crm, () => crm.Entities)
        {
        }

        public IEnumerable<ActivityCallType> GetAll()
        {
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }

        public PageResponse<ActivityCallType> GetAll(PageRequest request)
        {
            CRM.AuthoriseAccess();
            // The total count is an out value from the same Query call, and it is returned
            // alongside whichever results the request selects.
            var results = Query(out int totalCount, request: request);
            return new PageResponse<ActivityCallType>(CreateModelsFromEntities(results), totalCount);
        }
    }
}
