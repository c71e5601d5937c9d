/*
 * Read-only listing of job titles that needs general CRM access.
 */
namespace Dorlavex.CRM.Contexts
{
    using System.Collections.Generic;
    using Entities;
    using Models;
    using Shared.Helpers;

    public class JobTitleContext : CRMEntityContext<JobTitle, EFContact_JobTitle>
    {
        public JobTitleContext(CRMContext crm) : base(crm, () => crm.Entities) { }

        public IEnumerable<JobTitle> GetAll()
        {
            // A default PageRequest is used, so paging and sorting follow its defaults.
            var request = new PageRequest();
            var response = GetAll(request);

            return response.Results;
        }

        public PageResponse<JobTitle> GetAll(PageRequest request)
        {
            CRM.AuthoriseAccess();

            // No prefiltered query is supplied; only the request's paging and sorting apply.
            var entities = Query(out var count, null, request);

            return new PageResponse<JobTitle>(CreateModelsFromEntities(entities), count);
        }
    }
}
