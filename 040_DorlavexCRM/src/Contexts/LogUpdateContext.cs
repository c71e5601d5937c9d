/*
 * Creates and pages log update records, and both operations are limited to administrators unless
 * Create is told to bypass the check.
 */
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Entities;
using Shared.Helpers;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class LogUpdateContext : CRMEntityContext<LogUpdate, EFLogUpdate>
    {
        #region Constructors
        public LogUpdateContext(CRMContext crm) : base(crm, () => crm.Entities) { }
        #endregion Constructors

        #region Create
        /// <summary>
        /// The new record's database ID is copied back to the model after SaveChanges so the caller
        /// can use it.
        /// </summary>
        public void Create(LogUpdate model, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
            {
                CRM.AuthoriseAdministrator();
            }

            var entity = new EFLogUpdate();

            MapModelToEntity(model, entity);
            CRM.Entities.EFLogUpdates.Add(entity);
            CRM.Entities.SaveChanges();
            model.ID = entity.ID;
        }
        #endregion Create

        #region Get
        public PageResponse<LogUpdate> GetAll(PageRequest pageRequest, int? associatedUpdateID = null)
        {
            CRM.AuthoriseAdministrator();
            IQueryable<EFLogUpdate> entities = CRM.Entities.EFLogUpdates;

            // When an update ID is given, the query is narrowed to log entries for that update
            // before paging, and because the filter is composed on the IQueryable it runs in the
            // database.
            if (associatedUpdateID.HasValue)
            {
                entities = entities.Where(e => e.UpdateID == associatedUpdateID);
            }

            var result = Query(out int count, entities, pageRequest);

            return new PageResponse<LogUpdate>(CreateModelsFromEntities(result), count);
        }
        #endregion Get
    }
}
