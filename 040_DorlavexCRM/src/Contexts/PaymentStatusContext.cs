/*
 * Lists payment statuses for any user who passes the CRM access check, either as one page or
 * through a default page request.
 */
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Entities;
using Shared.Helpers;
using System.Collections.Generic;

namespace Dorlavex.CRM.Contexts
{
    public class PaymentStatusContext : CRMEntityContext<PaymentStatus, EFContact_PaymentStatus>
    {
        #region Constructors
        public PaymentStatusContext(CRMContext crm) : base(crm, () => crm.Entities) { }
        #endregion Constructors

        #region Get
        public IEnumerable<PaymentStatus> GetAll()
        {
            // The parameterless overload builds a default PageRequest and returns only that page's
            // results, dropping the count.
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }

        public PageResponse<PaymentStatus> GetAll(PageRequest request)
        {
            CRM.AuthoriseAccess();
            var result = Query(out var counter, null, request);
            return new PageResponse<PaymentStatus>(CreateModelsFromEntities(result), counter);
        }
        #endregion Get
    }
}
