/*
 * Reads activity statuses. The unpaged GetAll passes a default PageRequest to the paged overload,
 * which checks access, queries through the base class and returns the mapped models with the total
 * count.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.CRM.Contexts
{
    public class ActivityStatusContext : CRMEntityContext<ActivityStatus, EFActivity_Status>
    {
        public ActivityStatusContext(CRMContext crm) : base(crm, () => crm.Entities)
        {
        }

        public IEnumerable<ActivityStatus> GetAll()
        {
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }

        public PageResponse<ActivityStatus> GetAll(PageRequest request)
        {
            CRM.AuthoriseAccess();
            // The total count from Query is returned with whichever page the request selects.
            var results = Query(out int totalCount, request: request);
            return new PageResponse<ActivityStatus>(CreateModelsFromEntities(results), totalCount);
        }
    }
}
