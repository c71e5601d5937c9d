/*
 * Deletes custom fields and customisation tables from the CRM and keeps the generated sync view
 * items consistent afterward. Field deletions rebuild the affected entity's sync item through
 * CRMCustomCreator. Table deletions either rebuild it, when other customisations of that entity
 * remain, or drop the custom view and its sync objects. Entity types are resolved before rows are
 * deleted, because the lookups read the rows being removed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM;
using Dorlavex.CRM.Constants;
using Dorlavex.Master.CRM.Models;

namespace Dorlavex.Master.CRM.Models
{
    public class CRMCustomDeleter
    {

        public CRMCustomDeleter(CRMContext crmContext, MasterContext masterContext)
        {
            CRMContext = crmContext;
            MasterContext = masterContext;
        }

        private CRMContext CRMContext { get; }
        private MasterContext MasterContext { get; }

        public void DeleteCustomCRMViewSyncDBObjects(string entityType, string syncConnectionString, string crmDatabaseName)
        {
            var syncItemName = CRMConstants.CustomisationViews.CustomSyncItemName(entityType);
            // Must equal the SyncSource value in CRMCustomCreator, or the sync objects it created
            // will not be matched.
            var sourceName = "Auto Generated CRM Views";

            // While other customisations still target this entity, the view is kept and its sync
            // item is rebuilt instead of dropped.
            if (CRMContext.Customisations.HasRemainingCustomisationsOfTheSameType(entityType))
            {
                CreateCustomCRMViewSyncItem(entityType, crmDatabaseName, syncConnectionString);
                return;
            }

            using (var cn = new System.Data.SqlClient.SqlConnection(syncConnectionString))
            {
                // This was the last customisation for the entity, so the custom view is dropped
                // and its sync objects under the shared source are removed.
                CRMContext.Customisations.DropCustomView(entityType);
                CRMContext.Customisations.DeleteCustomCRMViewSyncDBObjects(cn, sourceName, syncItemName);
            }
        }

        public void DeleteField(int fieldID, string crmDatabaseName, string syncConnectionString)
        {
            // Resolved before the delete, since the lookup reads the field row.
            var entityType = GetEntityTypeForFieldID(fieldID);
            CRMContext.CustomFields.Delete(fieldID);
            CreateCustomCRMViewSyncItem(entityType, crmDatabaseName, syncConnectionString);
        }

        public void DeleteFields(IEnumerable<int> ids, string crmDatabaseName, string syncConnectionString)
        {
            // ToList forces the lookups to run now, before the rows are deleted. Distinct means
            // several fields of one entity trigger only one rebuild.
            var entityTypes = ids.Select(GetEntityTypeForFieldID).Distinct().ToList();

            // The finally block runs the rebuilds even if the bulk delete throws, so the sync
            // items follow whatever rows remain.
            try
            {
                CRMContext.CustomFields.Delete(ids.ToList());
            }
            finally
            {
                foreach (var entityType in entityTypes)
                {
                    CreateCustomCRMViewSyncItem(entityType, crmDatabaseName, syncConnectionString);
                }
            }
        }

        public void DeleteTable(int customisationID, string crmDatabaseName, string syncConnectionString)
        {
            var entityType = GetEntityTypeForTableID(customisationID);
            CRMContext.Customisations.Delete(customisationID);
            DeleteCustomCRMViewSyncDBObjects(entityType, syncConnectionString, crmDatabaseName);
        }

        public void DeleteTables(IEnumerable<int> ids, string crmDatabaseName, string syncConnectionString)
        {
            // Same pattern as DeleteFields: entity types are collected up front, and each distinct
            // entity is handled once.
            var entityTypes = ids.Select(GetEntityTypeForTableID).Distinct().ToList();

            try
            {
                CRMContext.Customisations.Delete(ids.ToList());
            }
            finally
            {
                foreach (var entityType in entityTypes)
                {
                    DeleteCustomCRMViewSyncDBObjects(entityType, syncConnectionString, crmDatabaseName);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Delegates to CRMCustomCreator with the same contexts. The creator's method takes the
        /// database name before the entity type, the reverse of this method's order.
        /// </summary>
        private void CreateCustomCRMViewSyncItem(string entityType, string crmDatabaseName, string syncConnectionString)
        {
            var creator = new CRMCustomCreator(CRMContext, MasterContext);
            creator.CreateCustomCRMViewSyncItem(crmDatabaseName, entityType, syncConnectionString);
        }

        private string GetEntityTypeForFieldID(int fieldID)
        {
            // Two reads: first the field, to get its customisation ID, then the customisation, to
            // get its entity type.
            var tableID = CRMContext.CustomFields.GetByID(fieldID).CustomisationID;
            return CRMContext.Customisations.GetByID(tableID).RelatedEntity;
        }

        private string GetEntityTypeForTableID(int tableID)
        {
            return CRMContext.Customisations.GetByID(tableID).RelatedEntity;
        }

        #endregion Private Methods
    }
}
