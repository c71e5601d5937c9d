/*
 * Administers custom fields, whose definitions are stored as entities and whose values live in
 * columns of the customisation's table. The create, update, delete and public read methods call
 * Authorise first, requiring an administrator. Creating or changing the query of a SqlLookup field
 * also requires a super user. Creating a field saves its definition, adds a matching column and
 * rebuilds the custom view for the related entity. Delete and Update also rebuild that view
 * afterwards.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
	public class CustomFieldContext : CRMEntityContext<CustomField, EFCustomField>
	{
		public CustomFieldContext(CRMContext crm)
			: base(crm, () => crm.Entities)
		{
		}

		private void Authorise()
		{
			CRM.AuthoriseAdministrator();
		}

		public void Create(CustomField model)
		{
			Authorise();
			Validate(model);

			// This check runs after validation, so an invalid model from a non super user reports
			// validation errors before the SQL lookup refusal.
			if (model.Type == "SqlLookup" && !CRM.User.IsSuperUser)
			{
				throw new NotAuthenticatedException("You are not authorised to create a SQL Lookup field.");
			}

			var customField = new EFCustomField();
			MapModelToEntity(model, customField);
			// A placeholder name is saved first because the real column name needs the ID produced
			// by this first SaveChanges; for example, ID 42 becomes "Field_42".
			customField.ColumnName = "Field_Temp";

			CRM.Entities.EFCustomFields.Add(customField);
			CRM.Entities.SaveChanges();

			try
			{
				customField.ColumnName = "Field_" + customField.ID;
				CRM.Entities.SaveChanges();
				CreateDatabaseColumn(customField);
				// Recreate Custom Entity View.
				var customisationName = customField.Customisation.RelatedEntity;
				CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, customisationName);
			}
			catch
			{
				CRM.Entities.EFCustomFields.Remove(customField);
				CRM.Entities.SaveChanges();
				throw;
			}

			// The model gets its ID only once every step has succeeded.
			model.ID = customField.ID;
		}

		public void Delete(int id)
		{
			Authorise();

			var customField = GetEntityByID(id);
			// The related entity name is read before removal, while the Customisation navigation
			// is still reachable, so the view can be rebuilt afterwards.
			var customisationName = customField.Customisation.RelatedEntity;
			CRM.Entities.EFCustomFields.Remove(customField);
			CRM.Entities.SaveChanges();

			// Recreate Custom Entity View.
			CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, customisationName);
		}

		public void Delete(List<int> ids)
		{
			ProcessBulkOperation(Delete, ids, nameof(EFCustomField.Name));
		}

		public PageResponse<CustomField> GetAllForCustomisation(int customisationID, PageRequest request)
		{
			Authorise();

			var queryable = CRM.Entities.EFCustomFields.Where(cf => cf.CustomisationID == customisationID);
			// Query receives the queryable already filtered to this customisation, so the count
			// covers only that customisation's fields.
			var customFields = Query(out var count, queryable, request.SortColumn, request.SortDescending, request.Skip, request.Take);

			return new PageResponse<CustomField>(CreateModelsFromEntities(customFields), count);
		}

		public CustomField GetByID(int id)
		{
			Authorise();

			var entity = GetEntityByID(id);
			return CreateModelFromEntity(entity);
		}

		public void Update(CustomField model)
		{
			Authorise();

			var entity = GetEntityByID(model.ID);

			Validate(model, entity);
			// Validate has already rejected any type change, so non super users can still update a
			// SqlLookup field as long as its Lookup text stays the same.
			if (!CRM.User.IsSuperUser && model.Type == "SqlLookup" && model.Lookup != entity.Lookup)
			{
				throw new NotAuthenticatedException("You are not authorised to edit a SQL Lookup query.");
			}

			MapModelToEntity(model, entity);
			CRM.Entities.SaveChanges();

			// Recreate Custom Entity View.
			var customisationName = entity.Customisation.RelatedEntity;
			CustomisationUtilities.RecreateCustomView(CRM.SqlConnection, customisationName);
		}

		internal IEnumerable<CustomField> GetAllForCustomisationRelatedEntity(string relatedEntity)
		{
			// Returns every field whose customisation targets the given related entity, unpaged
			// and without an access check of its own.
			var queryable = CRM.Entities.EFCustomFields.Where(cf => cf.Customisation.RelatedEntity == relatedEntity);

			return CreateModelsFromEntities(queryable);
		}

		private static string GetSqlTypeForCustomFieldType(string customFieldType)
		{
			// Maps a field type to its SQL column type: "Number" gives float, and all list and
			// text kinds, including SqlLookup, give nvarchar(max); any other type throws.
			switch (customFieldType)
			{
				case "Date":
					return "date";
				case "DateTime":
					return "datetime";
				case "Integer":
					return "int";
				case "List":
				case "Text":
				case "TextArea":
				case "SqlLookup":
					return "nvarchar(max)";
				case "Number":
					return "float";
			}

			throw new System.Exception("Invalid custom field type.");
		}

		private void CreateDatabaseColumn(EFCustomField customField)
		{
			// Get Custom Table Name.
			var customisation = CRM.Entities.EFCustomisations.Find(customField.CustomisationID);

			var columns = new List<(string ColumnName, string SQLType)>
			{
				(customField.ColumnName, GetSqlTypeForCustomFieldType(customField.Type)),
			};
			CRM.SqlConnection.AddColumnsToTable(customisation.TableName, columns);
		}

		/// <summary>
		/// Static, so it needs no context. The existing entity is given only on update, where Type
		/// and CustomisationID must match the stored values.
		/// </summary>
		public static void Validate(CustomField model, EFCustomField existingEntity = null)
		{
			var results = ValidateModel(model);

			if (existingEntity != null)
			{
				if (model.Type != existingEntity.Type)
					results.Add(new Message() { Property = nameof(model.Type), Value = "CANNOT_CHANGE_THIS_VALUE" });
				if (model.CustomisationID != existingEntity.CustomisationID)
					results.Add(new Message() { Property = nameof(model.CustomisationID), Value = "CANNOT_CHANGE_THIS_VALUE" });
			}

			if (results.Any())
				throw new Shared.Exceptions.NotValidException(new Shared.Validation.Report(nameof(CustomField), model.ID.ToString(), results));
		}
	}
}
