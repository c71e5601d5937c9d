/*
 * Saves CRM customisations and custom fields through CRMContext, then rebuilds the matching sync
 * item in MasterContext. Every save path ends in CreateCustomCRMViewSyncItem. That method first
 * removes the existing sync objects for the entity's custom view. Then, only if that view exists
 * in the CRM database, it registers a View item under a shared source, creating the source on
 * first use.
 */
using System.Linq;
using Dorlavex.CRM;
using Dorlavex.CRM.Constants;
using Dorlavex.CRM.Models;
using Dorlavex.Identity;
using Dorlavex.Master.CRM.Models;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Extensions;

namespace Dorlavex.Master.CRM.Models
{
    public class CRMCustomCreator
    {

        public CRMCustomCreator(CRMContext crmContext, MasterContext masterContext)
        {
            CRMContext = crmContext;
            MasterContext = masterContext;
        }

        private CRMContext CRMContext { get; }
        private MasterContext MasterContext { get; }

        /// <summary>
        /// Source name that groups every generated view item. CRMCustomDeleter repeats this literal
        /// when deleting, so the two values must stay equal.
        /// </summary>
        private string SyncSource => "Auto Generated CRM Views";

        public void Create(Customisation customisation, string crmDatabaseName, string syncConnectionString)
        {
            var entityType = customisation.RelatedEntity;
            // The customisation is stored first, and only then is the sync item for its related
            // entity rebuilt.
            CRMContext.Customisations.Create(customisation);
            CreateCustomCRMViewSyncItem(crmDatabaseName, entityType, syncConnectionString);
        }

        public void CreateCustomCRMViewSyncItem(string crmDatabaseName, string entityType, string syncConnectionString)
        {
            // The view name and the sync item name both come from the entity type alone, so all
            // customisations of one entity share one view and one sync item.
            var customCRMViewName = CRMConstants.CustomisationViews.CustomCRMViewName(entityType);
            var quotedCustomCRMViewName = customCRMViewName.QuoteIdentifier();
            var quotedCRMDatabaseName = crmDatabaseName.QuoteIdentifier();
            var syncItemName = CRMConstants.CustomisationViews.CustomSyncItemName(entityType);
            // The item reads every column of the view through a three-part name: quoted database,
            // dbo schema, quoted view name.
            var itemSQL = $"select * from {quotedCRMDatabaseName}.[dbo].{quotedCustomCRMViewName}";

            // Old sync objects for this item are removed on every call, so repeated calls replace
            // the item instead of adding a second one. The connection is disposed when the block
            // ends.
            using (var cn = new System.Data.SqlClient.SqlConnection(syncConnectionString))
            {
                CRMContext.Customisations.DeleteCustomCRMViewSyncDBObjects(cn, SyncSource, syncItemName);
            }

            // If the view is absent, the method stops after the removal and leaves no sync item
            // for the entity.
            if (!DoesCustomCRMViewExist(customCRMViewName))
                return;

            SourceDto source;
            // The shared source is looked up by name and created only when it is not found.
            if (MasterContext.Sources.DoesSourceExist(SyncSource))
            {
                source = MasterContext.Sources.GetByName(SyncSource);
            }
            else
            {
                source = new SourceDto
                {
                    Name = SyncSource,
                    Type = "Standard",
                    LastUpdated = System.DateTime.UtcNow,
                    Status = "Available"
                };
                MasterContext.Sources.Create(source);
                // A newly created source gets the current master user as its only owner.
                MasterContext.Sources.SetOwnersForSource(source.ID, new UserId[] { UserId.From(MasterContext.User.ID) }, false);
            }

            var item = new ItemDto
            {
                SourceID = source.ID,
                Name = syncItemName,
                Type = "View",
                SQL = itemSQL
            };
            MasterContext.Items.Create(item);
        }

        public void CreateField(CustomField customField, string crmDatabaseName, string syncConnectionString)
        {
            CRMContext.CustomFields.Create(customField);
            // A field carries only its customisation ID, so the parent customisation is read to
            // find the entity type.
            var entityType = CRMContext.Customisations.GetByID(customField.CustomisationID).RelatedEntity;
            CreateCustomCRMViewSyncItem(crmDatabaseName, entityType, syncConnectionString);
        }

        public void Update(int id, Customisation customisation, string crmDatabaseName, string syncConnectionString)
        {
            // The id argument overwrites any ID already set on the passed object before the
            // update.
            customisation.ID = id;
            CRMContext.Customisations.Update(customisation);
            CreateCustomCRMViewSyncItem(crmDatabaseName, customisation.RelatedEntity, syncConnectionString);
        }

        public void UpdateField(int id, CustomField customField, string crmDatabaseName, string syncConnectionString)
        {
            customField.ID = id;
            CRMContext.CustomFields.Update(customField);
            // Same lookup as in CreateField, done after the update so it uses the saved
            // customisation ID.
            var entityType = CRMContext.Customisations.GetByID(customField.CustomisationID).RelatedEntity;
            CreateCustomCRMViewSyncItem(crmDatabaseName, entityType, syncConnectionString);
        }

        private bool DoesCustomCRMViewExist(string viewName)
        {
            // Checks for the view through DoesTableExist, passing the unquoted view name.
            return CRMContext.Customisations.DoesTableExist(viewName);
        }

    }
}
