/*
 * Looks up activity types. GetAll follows the paged Query pattern after an access check. GetByID
 * and GetByName each fetch a single entity and map it to the ActivityType model.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class ActivityTypeContext : CRMEntityContext<ActivityType, EFActivity_Type>
    {
        public ActivityTypeContext(CRMContext crm) : base(crm, () => crm.Entities)
        {
        }

        public IEnumerable<ActivityType> GetAll()
        {
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }

        public PageResponse<ActivityType> GetAll(PageRequest request)
        {
            CRM.AuthoriseAccess();
            var results = Query(out int totalCount, request: request);
            return new PageResponse<ActivityType>(CreateModelsFromEntities(results), totalCount);
        }

        public ActivityType GetByID(int id)
        {
            var efResult = GetEntityByID(id);
            return CreateModelFromEntity(efResult);
        }

        public ActivityType GetByName(string name)
        {
            // Both sides are lowercased, so "meeting" matches "Meeting". FirstOrDefault takes the
            // first row if several names match, and no match becomes NotFoundException.
            var efResult = CRM.Entities.EFActivity_Types.FirstOrDefault(at => at.Name.ToLower() == name.ToLower());
            if (efResult == null)
                throw new NotFoundException(typeof(ActivityType));
            return CreateModelFromEntity(efResult);

        }
    }
}
