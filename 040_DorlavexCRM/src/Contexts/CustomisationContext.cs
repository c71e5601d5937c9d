/*
 * Manages customisations: records tied to a related entity type, each of which gets its own SQL
 * table named from the record's ID, along with rows in those tables that point at a related
 * record. Creating, updating and deleting a customisation needs administrator rights, and each
 * ends by rebuilding the custom view for its related entity type through CustomisationUtilities.
 * Row operations are instead authorised against the related Account, Contact, Lead or Activity
 * record through the two switch helpers. The class also turns SqlLookup custom fields into
 * key/value lists for the configuration handed to callers.
 */
namespace Dorlavex.CRM.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Entities;
    using Helpers;
    using Identity;
    using Models;
    using Shared.Exceptions;
    using Shared.Extensions;
    using Shared.Helpers;
    using Shared.LegacyContextHelpers;
    using Shared.Sql.Connection;
    using Shared.Validation;
    using Report = Shared.Validation.Report;

    public class CustomisationContext : CRMEntityContext<Customisation, EFCustomisation>
    {
        public CustomisationContext(CRMContext crm) : base(crm, () => crm.Entities) { }

        private void AuthoriseAdminister()
        {
            CRM.AuthoriseAdministrator();
        }

        /// <summary>
        /// Routes a read-access check to the helper for the related record's type. Account, Contact
        /// and Lead share the contact helper, Campaign passes with no check, and any other name
        /// throws.
        /// </summary>
        private void AuthoriseGetEntity(string relatedEntity, int relatedEntityID)
        {
            switch (relatedEntity)
            {
                case "Account":
                case "Contact":
                case "Lead":
                    CRM.EFContactHelper.AuthoriseGet(relatedEntityID);
                    break;
                case "Activity":
                    CRM.Activities.AuthoriseGet(relatedEntityID);
                    break;
                case "Campaign":
                    break;
                default:
                    throw new Exception("Unknown related entity type.");
            }
        }

        /// <summary>
        /// Update-access counterpart of AuthoriseGetEntity with the same mapping, so a new related
        /// entity type has to be added to both switches.
        /// </summary>
        private void AuthoriseUpdateEntity(string relatedEntity, int relatedEntityID)
        {
            switch (relatedEntity)
            {
                case "Account":
                case "Contact":
                case "Lead":
                    CRM.EFContactHelper.AuthoriseUpdate(relatedEntityID);
                    break;
                case "Activity":
                    CRM.Activities.AuthoriseUpdate(relatedEntityID);
                    break;
                case "Campaign":
                    break;
                default:
                    throw new Exception("Unknown related entity type.");
            }
        }

        public void Create(Customisation model)
        {
            AuthoriseAdminister();
            Validate(model);

            var entity = new EFCustomisation();
            MapModelToEntity(model, entity);
            // The related column name is the same for every table created here. "Custom_Temp" only
            // holds the place until the first save assigns an ID.
            entity.RelatedIDColumn = "RelatedIdentityID";
            entity.TableName = "Custom_Temp";

            CRM.Entities.EFCustomisations.Add(entity);
            // This first save is what produces entity.ID, which the real table name is built from.
            CRM.Entities.SaveChanges();

            // For example, ID 12 gives table "Custom_12". If saving that name or creating the
            // table throws, the record is removed and saved again so no customisation points at a
            // missing table, and then the exception is rethrown.
            try
            {
                //set the real table name now that we have the id
                entity.TableName = "Custom_" + entity.ID.ToString();
                CRM.Entities.SaveChanges();

                CreateDatabaseTable(entity);
            }
            catch //could not create db table
            {
                //revert
                CRM.Entities.EFCustomisations.Remove(entity);
                CRM.Entities.SaveChanges();

                throw;
            }

            // The model receives its ID only after the table exists.
            model.ID = entity.ID;

            //recreate custom view to include new column
            CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, model.RelatedEntity);
        }

        /// <summary>
        /// Loads the customisation to get its table and related entity type, checks update rights
        /// on the target record, then hands the field values to the utility that inserts the row.
        /// </summary>
        public void CreateCustomTableRow(int customisationID, int relatedEntityID, Dictionary<int, IList<object>> fieldValues)
        {
            var customisation = GetEntityByID(customisationID);
            AuthoriseUpdateEntity(customisation.RelatedEntity, relatedEntityID);
            CustomisationUtilities.CreateCustomTableRow(CRM, customisation, relatedEntityID, fieldValues);
        }

        public void Delete(List<int> ids)
        {
            // Each ID is passed to Delete(int), so every item repeats the administrator check.
            ProcessBulkOperation(Delete, ids, "Name");
        }

        public void Delete(int id)
        {
            AuthoriseAdminister();

            var entity = GetEntityByID(id);
            // The physical table is dropped before the record is removed, and the view rebuild
            // below then drops its columns.
            CRM.SqlConnection.DropTable(entity.TableName, "dbo");
            CRM.Entities.EFCustomisations.Remove(entity);
            CRM.Entities.SaveChanges();

            //recreate custom view to have column removed
            CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, entity.RelatedEntity);
        }

        public void DeleteCustomTableRow(int customisationID, int rowID)
        {
            //ensure user has the ability to update the related entity 
            var customisation = GetEntityByID(customisationID);
            // The related ID is read from the custom table itself, so the check runs against the
            // record the row actually belongs to.
            var relatedEntityID = GetRelatedEntityIDForCustomTableRow(customisation, rowID);
            AuthoriseUpdateEntity(customisation.RelatedEntity, relatedEntityID.Value);

            // The table name is quoted as an identifier; rowID is an int, so it can only be
            // formatted as a number.
            var query = $"DELETE FROM {customisation.TableName.QuoteIdentifier()} WHERE ID = {rowID}";
            CRM.SqlConnection.NonQueryScript(query);
        }

        public void DeleteCustomTableRows(int customisationID, List<int> rowIDs)
        {
            ProcessBulkOperation(rowID => DeleteCustomTableRow(customisationID, rowID), rowIDs, "CustomRow");
        }

        public bool DoesTableExist(string tableName)
        {
            var connection = new WrappedSqlConnection(CRM.SqlConnection);
            return connection.DoesTableExist(tableName);
        }

        public PageResponse<Customisation> GetAll(PageRequest request, string search)
        {
            IQueryable<EFCustomisation> query = CRM.Entities.EFCustomisations;

            if (!string.IsNullOrWhiteSpace(search))
            {
                // Name and Description are lower-cased, but the search text is compared as given.
                query = query.Where(c => c.Name.ToLower().Contains(search) || c.Description.ToLower().Contains(search));
            }

            // Query returns one page of entities and reports the total match count through count.
            var entities = Query(out var count, query, request.SortColumn, request.SortDescending, request.Skip, request.Take);

            return new PageResponse<Customisation>(CreateModelsFromEntities(entities), count);
        }

        public Customisation GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public int GetCount()
        {
            return CRM.Entities.EFCustomisations.Count();
        }

        public DataTable GetEntitiesCustomTableRows(int customisationID, int relatedEntityID)
        {
            //ensure access for customisation
            var model = GetByID(customisationID);
            //ensure user can access related entity
            AuthoriseGetEntity(model.RelatedEntity, relatedEntityID);

            return CustomisationUtilities.GetCustomTableRows(customisationID, relatedEntityID, CRM.Entities.EFCustomisations, CRM.SqlConnection);
        }

        public bool HasRemainingCustomisationsOfTheSameType(string entityType)
        {
            return CRM.Entities.EFCustomisations.Where(c => c.RelatedEntity == entityType).Any();
        }

        public void Update(Customisation model)
        {
            AuthoriseAdminister();

            var entity = GetEntityByID(model.ID);
            // Passing the stored entity makes Validate also reject any change to RelatedEntity or
            // Type.
            Validate(model, entity);

            MapModelToEntity(model, entity);
            CRM.Entities.SaveChanges();

            //recreate custom view to update type
            CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, entity.RelatedEntity);
        }

        /// <summary>
        /// Update rights are checked on the caller's related ID, and then the row's stored related
        /// ID must equal it. If no value comes back for the row, null differs from any int, so the
        /// call throws.
        /// </summary>
        public void UpdateCustomTableRow(int customRowID, int customisationID, int relatedEntityID, Dictionary<int, IList<object>> fieldValues)
        {
            var customisation = GetEntityByID(customisationID);
            AuthoriseUpdateEntity(customisation.RelatedEntity, relatedEntityID);
            //ensure the row belongs to the related entity the user may update
            var rowRelatedEntityID = GetRelatedEntityIDForCustomTableRow(customisation, customRowID);
            if (rowRelatedEntityID != relatedEntityID)
            {
                throw new Exception("Custom row does not belong to the related entity.");
            }
            CustomisationUtilities.UpdateCustomTableRow(CRM, customisation, customRowID, fieldValues);
        }

        /// <summary>
        /// Does no authorisation of its own; GetCustomisationConfigurationForRelatedEntity calls it
        /// after checking access.
        /// </summary>
        internal IEnumerable<Customisation> GetAllForRelatedEntity(string relatedEntity)
        {
            var query = CRM.Entities.EFCustomisations.Where(c => c.RelatedEntity == relatedEntity);
            return CreateModelsFromEntities(query);
        }

        private void CreateDatabaseTable(EFCustomisation entity)
        {
            // A new custom table holds only an identity ID and the related-ID column.
            var columns = new List<(string, string)> 
            { 
                ("ID", "int identity"), 
                //the int that stores the id of the thing this table is for
                (entity.RelatedIDColumn, "int not null") 
            };

            CRM.SqlConnection.CreateTable(entity.TableName, columns);
        }

        private int? GetRelatedEntityIDForCustomTableRow(EFCustomisation customisation, int rowID)
        {
            // Returns the row's related-ID column as an int?, using the same quoted table name and
            // numeric rowID as the delete query.
            var query = $"SELECT {customisation.RelatedIDColumn.QuoteIdentifier()} FROM {customisation.TableName.QuoteIdentifier()} WHERE ID = {rowID}";
            return new WrappedSqlConnection(CRM.SqlConnection).IntegerOrDefault(query);
        }

        public void DeleteCustomCRMViewSyncDBObjects(
            SqlConnection syncSqlConnection,
            string syncSource,
            string syncItem)
        {
            CustomisationUtilities.DeleteCustomCRMViewSyncDBObjects(
                syncSqlConnection,
                syncSource,
                syncItem);
        }

        public void DropCustomView(string entityType)
        {
            CustomisationUtilities.DropCRMCustomView(CRM.SqlConnection, entityType);
        }

        /// <summary>
        /// Gathers the customisations, custom fields and SqlLookup values for one related entity
        /// type; loadAll and the filter are passed straight to the lookup builder.
        /// </summary>
        public CustomisationConfiguration GetCustomisationConfigurationForRelatedEntity(
            string relatedEntity,
            bool loadAll = true,
            Dictionary<int, IList<object>> customFieldValuesFilter = null)
        {
            // SqlLookup values are on the configuration so access is required to get the
            // configuration at all due to the SqlLookup security concern. Additionally,
            // CustomFields need to know which SqlLookups are permitted to be executed and
            // so need access to the configuration as well.
            CRM.AuthoriseAccess();

            return new CustomisationConfiguration
            {
                Customisations = GetAllForRelatedEntity(relatedEntity),
                CustomFields = CRM.CustomFields.GetAllForCustomisationRelatedEntity(relatedEntity),
                SqlLookupValues = GetSqlLookupValuesDictionaryForRelatedEntity(relatedEntity, loadAll, customFieldValuesFilter)
            };
        }

        /// <summary>
        /// Builds one list per visible SqlLookup custom field on the related entity type, keyed by
        /// field ID. A field's lookup SQL runs only when loadAll is set or the filter has a
        /// non-empty entry for that field; otherwise its list stays empty.
        /// </summary>
        public Dictionary<int, List<SqlLookupValue>> GetSqlLookupValuesDictionaryForRelatedEntity(
            string relatedEntity,
            bool loadAll = true,
            Dictionary<int, IList<object>> customFieldValueFilter = null)
        {
            var sqlLookups = new Dictionary<int, List<SqlLookupValue>>();

            foreach (var customField in CRM.Entities.EFCustomFields
                        .Where(cf => cf.Customisation.RelatedEntity == relatedEntity && cf.Type == "SqlLookup" && cf.IsVisible)
                        .ToList())
            {
                sqlLookups.Add(customField.ID, new List<SqlLookupValue>());
                List<SqlLookupValue> values;
                // This fetches the list just added, so the values appended below appear in the
                // returned dictionary.
                sqlLookups.TryGetValue(customField.ID, out values);

                try
                {
                    if (loadAll || (customFieldValueFilter != null && customFieldValueFilter.ContainsKey(customField.ID) && customFieldValueFilter[customField.ID].Count() > 0))
                    {
                        var returnedValues = CRM.SqlConnection.DataTable(customField.Lookup);
                        // An empty result becomes a single "No Results." entry with an empty key.
                        if (returnedValues.Rows.Count == 0)                           //no rows
                        {
                            values.Add(new SqlLookupValue { Key = string.Empty, Value = "No Results." });
                        }
                        else
                        {
                            foreach (DataRow dr in returnedValues.Rows)
                            {
                                // Column 0 is the key and column 1 the display value. With filter
                                // {7: ["3"]} and rows (3,"Red") and (4,"Blue"), only Key "3",
                                // Value "Red" is kept, because Contains compares the filter
                                // objects to the key string.
                                if (loadAll || (customFieldValueFilter != null && customFieldValueFilter.ContainsKey(customField.ID) && customFieldValueFilter[customField.ID].Contains(dr[0].ToString())))
                                {
                                    values.Add(new SqlLookupValue { Key = dr[0].ToString(), Value = dr[1].ToString() });
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A failing lookup adds this entry to its own list, and the loop carries on
                    // with the remaining fields.
                    values.Add(new SqlLookupValue
                    {
                        Key = string.Empty,
                        Value = "A SQL error occurred."
                    });
                }
            }

            return sqlLookups;
        }

        /// <summary>
        /// Collects model rule messages, and with an existing entity also flags changes to
        /// RelatedEntity or Type. If any messages exist, it throws NotValidException with a report
        /// naming Customisation and the model ID.
        /// </summary>
        public static void Validate(Customisation model, EFCustomisation existingEntity = null)
        {
            var messages = ValidateModel(model);

            if (existingEntity != null)
            {
                if (model.RelatedEntity != existingEntity.RelatedEntity)
                {
                    messages.Add(new Message { Property = "Type", Value = "CANNOT_CHANGE_THIS_VALUE" });
                }

                if (model.Type != existingEntity.Type)
                {
                    messages.Add(new Message { Property = "Type", Value = "CANNOT_CHANGE_THIS_VALUE" });
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report(typeof(Customisation).Name, model.ID.ToString(), messages));
            }
        }
    }
}
