/*
 * Stores and loads custom field values in per-customisation SQL tables, where each row is linked
 * to a CRM entity through a related-ID column, and rebuilds SQL views that join those tables onto
 * their base table. Values move as a dictionary keyed by custom field ID, each entry holding a
 * list of values. On save, SaveCustomFieldValues checks each customisation for an existing row and
 * then updates it or inserts one. Both paths check required fields first, then convert values
 * through GetFieldsWithValues and run the SQL through ExecuteSqlCommand. On read, the rows are
 * selected and copied into a model or returned as a DataTable. RecreateCustomView must drop the
 * view before creating it, because the generated SQL only issues create view.
 */
using Dorlavex.CRM.Constants;
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.CRM.Helpers
{
	internal static class CustomisationUtilities
	{
		/// <summary>
		/// Pairs a custom field's quoted column name with its converted values and a SQL parameter
		/// name taken from the field ID.
		/// </summary>
		class FieldWithValue
		{
			public string ColumnName { get; set; }

			public int ID { get; set; }

			public string ParameterName { get { return $"@field{ID}"; } }

			public IList<object> Value { get; set; }
		}

		public static void CreateCustomTableRow(CRMContext crmContext, EFCustomisation customisation, int entityID, Dictionary<int, IList<object>> customFieldValues)
		{
			// Validating with doThrow set to true throws NotValidException when a required field
			// is missing or blank, so no SQL runs.
			ValidateCustomFieldValues(customisation, customFieldValues, true);
			IEnumerable<FieldWithValue> fieldsWithValues = GetFieldsWithValues(customisation, customFieldValues);

			List<string> columnNames = new List<string>();
			// The related-ID column goes first, matching entityID, which is placed first as a
			// literal in parameterNames. For example, entityID 7 with fields 3 and 5 gives
			// (related column, [c3], [c5]) VALUES (7, @field3, @field5).
			columnNames.Add(customisation.RelatedIDColumn.QuoteIdentifier());
			columnNames.AddRange(fieldsWithValues.Select(x => x.ColumnName));

			List<string> parameterNames = new List<string>();
			parameterNames.Add(entityID.ToString());
			parameterNames.AddRange(fieldsWithValues.Select(x => x.ParameterName));

			string sql =
			$@"INSERT INTO {customisation.TableName.QuoteIdentifier()} ({columnNames.Join(", ")}) VALUES ({parameterNames.Join(", ")})";
			ExecuteSqlCommand(crmContext, sql, customisation, fieldsWithValues);
		}

		/// <summary>
		/// The view is named from source and item joined by an underscore and lives in the sync
		/// schema. The Item rows for the item name are deleted first, so the later check removes
		/// the Source row only when no items still point at it.
		/// </summary>
		public static void DeleteCustomCRMViewSyncDBObjects(SqlConnection syncSqlConnection, string syncSource, string syncItem)
		{
			string crmViewName = syncSource + "_" + syncItem;

			syncSqlConnection.DropView(crmViewName, "sync");
			syncSqlConnection.Run("delete from [sync].[Item] where [Name] = @syncItem", new SqlParameter("@syncItem", syncItem));

			syncSqlConnection.Run(
			@"
                if not exists (select 1 from [sync].[Item] where [SourceID] = (select [ID] from [sync].[Source] where [Name] = @syncSource))

                delete from [sync].[Source] where [Name] = @syncSource", new SqlParameter("@syncSource", syncSource));
		}

		public static void DropCRMCustomView(SqlConnection sqlConnection, string entityType)
		{
			sqlConnection.DropView(CRMConstants.CustomisationViews.CustomCRMViewName(entityType), "dbo");
		}

		/// <summary>
		/// Selects id and each of the customisation's field columns, aliased to the field ID: field
		/// 12 stored in column Colour becomes [Colour] as [12]. This names the DataTable's columns
		/// by field ID. Any failure is rethrown with the customisation name.
		/// </summary>
		public static DataTable GetCustomTableRows(int customisationID, int entityID, IQueryable<EFCustomisation> queryableCustomisations, SqlConnection sqlConnection)
		{
			EFCustomisation customisation = queryableCustomisations.SingleOrDefault(c => c.ID == customisationID);

			string relatedEntity = customisation.RelatedEntity;

			string selectCols = "SELECT [id]" + customisation.CustomFields.
				Where((EFCustomField f) => f.CustomisationID == customisationID).
				Select((EFCustomField f) => $", {f.ColumnName.QuoteIdentifier()} as [{f.ID}]").Join("");

			string sql = $@"{selectCols} FROM {customisation.TableName.QuoteIdentifier()} " +
			$"WHERE {customisation.RelatedIDColumn.QuoteIdentifier()} = {entityID}";

			DataTable customFieldValues = null;
			try
			{
				customFieldValues = sqlConnection.DataTable(sql);
			}
			catch (Exception e)
			{
				throw new Exception("An error occurred retrieving custom table rows for customisation: " + customisation.Name + ".", e);
			}
			return customFieldValues;
		}

		/// <summary>
		/// Null becomes DBNull. Date and DateTime fields go through GetDBDateFriendlyObject.
		/// Integer fields use Convert.ToInt32 and fall back to 0 when it throws, so "abc" gives 0.
		/// Every other type is passed through unchanged.
		/// </summary>
		public static object GetDBFriendlyCustomFieldValue(EFCustomField field, object targetValue)
		{
			if (targetValue == null)
				return DBNull.Value;
			if (field.Type == "Date" || field.Type == "DateTime")
			{
				return GetDBDateFriendlyObject(targetValue);
			}
			if (field.Type == "Integer")
			{
				try
				{
					return Convert.ToInt32(targetValue);
				}
				catch (Exception)
				{
					return 0;
				}
			}
			return targetValue;
		}

		/// <summary>
		/// For each customisation of the related entity, loads every row whose related-ID column
		/// equals id. Each field's value is appended as a string to model.CustomFieldValues under
		/// the field ID. With several rows, a field's list gets one entry per row, in row order,
		/// added after any entries already there.
		/// </summary>
		public static void PopulateCustomFieldValues(int id, string relatedEntity, ICustomisable model, IQueryable<EFCustomisation> queryableCustomisations, SqlConnection sqlConnection)
		{
			IList<EFCustomisation> customisations = queryableCustomisations.Where(c => c.RelatedEntity == relatedEntity).ToList();

			foreach (EFCustomisation customisation in customisations)
			{
				try
				{
					string sql = "SELECT * FROM " + customisation.TableName.QuoteIdentifier() + " " +
					$"WHERE {customisation.RelatedIDColumn.QuoteIdentifier()} = {id}";

					DataTable customFieldValues = sqlConnection.DataTable(sql);

					for (int i = 0; i < customFieldValues.Rows.Count; i++)
					{
						foreach (EFCustomField customField in customisation.CustomFields)
						{
							// DateTime values use the round-trip "O" format, and all other values
							// use ToString.
							string v= customFieldValues.Rows[i][customField.ColumnName] is DateTime ? ((DateTime)customFieldValues.Rows[i][customField.ColumnName]).ToString("O") : customFieldValues.Rows[i][customField.ColumnName].ToString();

							if (model.CustomFieldValues.ContainsKey(customField.ID))
							{
								model.CustomFieldValues[customField.ID].Add(v);
							}
							else
							{
								model.CustomFieldValues.Add(customField.ID, new List<object> { v });
							}
						}
					}
				}
				catch (Exception e)
				{
					throw new Exception("An error occurred retrieving custom field values for customisation: " + customisation.Name + ".", e);
				}
			}
		}

		/// <summary>
		/// Account, Contact and Lead share the Contact base table, while any other entity type uses
		/// a table named after the type itself.
		/// </summary>
		public static void RecreateCustomView(SqlConnection sqlConnection, string entityType)
		{
			string baseTableName = entityType;
			if (baseTableName == "Account" || baseTableName == "Contact" || baseTableName == "Lead")
				baseTableName = "Contact";

			DropCRMCustomView(sqlConnection, entityType);
			CreateCustomView(sqlConnection, entityType, baseTableName);
		}

		/// <summary>
		/// Targets the row by its own id column. It returns without running SQL when none of the
		/// customisation's fields have an entry in the dictionary.
		/// </summary>
		public static void UpdateCustomTableRow(CRMContext crmContext, EFCustomisation customisation, int customRowID, Dictionary<int, IList<object>> customFieldValues)
		{
			ValidateCustomFieldValues(customisation, customFieldValues, true);
			IEnumerable<FieldWithValue> fieldsWithValues = GetFieldsWithValues(customisation, customFieldValues);

			if (!fieldsWithValues.Any())
				return;
			string sql =
			$@"UPDATE {customisation.TableName.QuoteIdentifier()} " +
			$@"SET {fieldsWithValues.Select(f => f.ColumnName + " = " + f.ParameterName).Join(", ")} " +
			$@"WHERE {$"id = {customRowID}"}";

			ExecuteSqlCommand(crmContext, sql, customisation, fieldsWithValues);
		}

		/// <summary>
		/// Same as UpdateCustomTableRow, but selects the row by the customisation's related-ID
		/// column instead of the row id.
		/// </summary>
		public static void UpdateCustomTableRowByRelatedEntityID(CRMContext crmContext, EFCustomisation customisation, int relatedEntityID, Dictionary<int, IList<object>> customFieldValues)
		{
			ValidateCustomFieldValues(customisation, customFieldValues, true);
			IEnumerable<FieldWithValue> fieldsWithValues = GetFieldsWithValues(customisation, customFieldValues);

			if (!fieldsWithValues.Any())
				return;
			string sql =
			$@"UPDATE {customisation.TableName.QuoteIdentifier()} " +
			$@"SET {fieldsWithValues.Select(f => f.ColumnName + " = " + f.ParameterName).Join(", ")} " +
			$@"WHERE {customisation.RelatedIDColumn} = {relatedEntityID}";

			ExecuteSqlCommand(crmContext, sql, customisation, fieldsWithValues);
		}

		/// <summary>
		/// Skips TableOfRows customisations and upserts one row for each of the others. A SELECT 1
		/// probe on the related-ID column picks update or insert. Every customisation receives the
		/// whole dictionary, and GetFieldsWithValues keeps only that customisation's own fields.
		/// </summary>
		internal static void SaveCustomFieldValues(CRMContext crmContext, int entityID, string relatedEntity, Dictionary<int, IList<object>> customFieldValues)
		{
			IEnumerable<EFCustomisation> customisations = crmContext.Entities.EFCustomisations
				.Where(c => c.RelatedEntity == relatedEntity && c.Type != "TableOfRows");

			foreach (EFCustomisation customisation in customisations)
			{
				string sql = "SELECT 1" + " FROM " + customisation.TableName.QuoteIdentifier() + " " +
				$@"WHERE {customisation.RelatedIDColumn.QuoteIdentifier()} = {entityID}";
				if (crmContext.Entities.Database.SqlQuery<int?>(sql).Any())
				{
					UpdateCustomTableRowByRelatedEntityID(crmContext, customisation, entityID, customFieldValues);
				}
				else
				{
					CreateCustomTableRow(crmContext, customisation, entityID, customFieldValues);
				}
			}
		}

		/// <summary>
		/// Gathers the required-field messages from every non-TableOfRows customisation without
		/// throwing, so the caller decides how to report them.
		/// </summary>
		internal static IEnumerable<Message> ValidateCustomFieldValues(CRMContext crmContext, string relatedEntity, ICustomisable model)
		{
			// Validate all the customisations
			List<Message> messages = new List<Message>();
			IEnumerable<EFCustomisation> customisations = crmContext.Entities.EFCustomisations
				.Where(c => c.RelatedEntity == relatedEntity && c.Type != "TableOfRows");

			foreach (EFCustomisation customisation in customisations)
			{
				messages.AddRange(ValidateCustomFieldValues(customisation, model.CustomFieldValues));
			}

			return messages;
		}

		/// <summary>
		/// Runs one T-SQL batch. It copies the entity's CustomTable rows into a table variable and,
		/// only when custom columns exist, builds one left outer join per table, aliased c plus the
		/// table ID, on c.ID equal to the related-ID column. Column lists are built as quoted
		/// column as [tableTitle_columnTitle] and concatenated with FOR XML PATH; SUBSTRING from
		/// position 2 drops the leading separator. The finished create view statement is then run
		/// through exec. When there are no custom columns, no view is created.
		/// </summary>
		private static void CreateCustomView(SqlConnection sqlConnection, string entityType, string crmTableName)
		{
			// crudely avoid jiggery pokery / exploitation
			if (entityType.Contains('\''))
				throw new ArgumentException("Unexpected value provided.", nameof(entityType));

			string customCRMViewName = CRMConstants.CustomisationViews.CustomCRMViewName(entityType);

			var entityTypeClause = "";
			if (crmTableName == "Contact")
			{
				// Used only for the Contact base table, so that, for example, the Lead view keeps
				// only contacts of type Lead. The doubled quotes stay as quotes inside the dynamic
				// SQL string.
				entityTypeClause = $"+ ' where [Type] = ''{entityType}''' ";
			}

			string sql = $@"
                declare @customTable table (tableID int, tableName varchar(100), tableTitle varchar(100), entityType nvarchar(50), relatedIDColumn nvarchar(50), joinStatement varchar(max), columns varchar(max));
                declare @columNames table (tableID int, customName varchar(100));
                declare	@sqlColumNames varchar(max), @sqlSelect varchar(max);

	            insert into @customTable (tableID, tableName, tableTitle, entityType, relatedIDColumn)

	            select ID, TableName, Title, RelatedEntity, RelatedIDColumn
	            from CustomTable
	            where RelatedEntity = '{entityType}'

                if exists
				(	select 1 from [CustomColumn] cc
					inner join [CustomTable] ct
					on cc.TableID = ct.ID where ct.RelatedEntity = '{entityType}'
				)
					begin

                    -- create join statements
	                    update @customTable set joinStatement =
	                    (
		                    select ' left outer join ' + tableName + ' c' + cast(tableID as varchar(6)) +
		                    ' on c.ID = c' + cast(tableID as varchar(6)) + '.' + relatedIDColumn
	                    )

                    -- grab the custom columns
	                    insert into @columNames

	                    select ct.tableID, QUOTENAME(isc.column_name) + ' as ' + QUOTENAME(ct.tableTitle + '_' + cc.Title) as [Columns]

	                    from INFORMATION_SCHEMA.COLUMNS isc

		                    inner join @customTable ct
			                    on isc.TABLE_NAME = ct.tableName
		                    inner join CustomColumn cc
			                    on isc.COLUMN_NAME = cc.ColumnName

					    where ct.entityType = '{entityType}'

                    -- combine column selection
	                    update ct set columns =
	                    (
		                    select
		                    SUBSTRING((
			                    SELECT ','+ customName AS [text()]
			                    FROM @columNames cn
			                    WHERE cn.tableID = ct.tableID
			                    FOR XML PATH ('')), 2, 100000) [Columns]
	                    )
	                    from @customTable ct

                    -- create the view
	                    set @sqlSelect =
	                    '
		                    create view {customCRMViewName.QuoteIdentifier()} as select
			                    c.*, ' +
		                    -- columns
			                    (
				                    select
				                    SUBSTRING((
					                    SELECT ','+ [columns] AS [text()]
					                    FROM @customTable cn
					                    FOR XML PATH ('')), 2, 100000) [Columns]
			                    ) + ' from {crmTableName.QuoteIdentifier()} c' +
		                    -- join statements
			                    (
				                    select
				                    SUBSTRING((
					                    SELECT ' '+ joinStatement AS [text()]
					                    FROM @customTable cn
					                    FOR XML PATH ('')), 2, 100000) [Columns]
			                    )

                            {entityTypeClause}

                        exec (@sqlSelect)

                    end";
			sqlConnection.Run(sql);
		}

		/// <summary>
		/// Flattens the values into SqlParameters, one per value, with all of a field's values
		/// sharing that field's parameter name. Any error is rethrown, wrapped with the
		/// customisation name.
		/// </summary>
		private static void ExecuteSqlCommand(CRMContext crmContext, string sql, EFCustomisation customisation, IEnumerable<FieldWithValue> fieldsWithValues)
		{
			try
			{
				crmContext.Entities.Database.ExecuteSqlCommand(sql,
					fieldsWithValues.SelectMany(
						f => f.Value.Select(
							fv => new SqlParameter(f.ParameterName, fv)
						)
					).ToArray()
				);
			}
			catch (Exception e)
			{
				throw new Exception("An error occurred saving custom field values for customisation: " + customisation.Name + ".", e);
			}
		}

		/// <summary>
		/// DateTime.MinValue is treated as no value and becomes DBNull, while other DateTimes pass
		/// through. Non-blank strings are passed through as text. Blank strings and all other types
		/// become DBNull.
		/// </summary>
		private static object GetDBDateFriendlyObject(object input)
		{
			if (input is DateTime dt)
			{
				return (dt != DateTime.MinValue) ? (object)dt : DBNull.Value;
			}
			else if (input is string theString && !string.IsNullOrWhiteSpace(theString))
			{
				return theString;
			}
			else
			{
				return DBNull.Value;
			}
		}

		/// <summary>
		/// Loops over the customisation's fields rather than the dictionary, so keys for other
		/// customisations' fields are ignored. Column names are quoted here, which lets the update
		/// methods use ColumnName as it stands.
		/// </summary>
		private static IEnumerable<FieldWithValue> GetFieldsWithValues(EFCustomisation customisation, Dictionary<int, IList<object>> customFieldValues)
		{
			List<FieldWithValue> fieldsWithValues = new List<FieldWithValue>();

			foreach (EFCustomField customField in customisation.CustomFields)
			{
				if (customFieldValues.ContainsKey(customField.ID))
				{
					fieldsWithValues.Add(new FieldWithValue()
					{
						ID = customField.ID,
						ColumnName = customField.ColumnName.QuoteIdentifier(),
						Value = customFieldValues[customField.ID].Select(v => GetDBFriendlyCustomFieldValue(customField, v)).ToList(),
					});
				}
			}
			return fieldsWithValues;
		}
		/// <summary>
		/// A required field passes when its key is present, its list is not null and no element is
		/// a whitespace-only string. Otherwise a REQUIRED_PROPERTY message keyed by the field ID is
		/// added.
		/// </summary>
		private static IEnumerable<Message> ValidateCustomFieldValues(EFCustomisation customisation, Dictionary<int, IList<object>> customFieldValues, bool doThrow = false)
		{
			// Validate required fields
			List<Message> messages = new List<Message>();

			foreach (EFCustomField customfield in customisation.CustomFields.Where(f => f.IsRequired))
			{
				IList<object> values;

				if (customFieldValues.TryGetValue(customfield.ID, out values))
				{
					if (values != null && !values.Any(v => v is string t && string.IsNullOrWhiteSpace(t)))
						continue;
				}

				messages.Add(new Message(customfield.ID.ToString(), "REQUIRED_PROPERTY"));
			}

			// Returns the messages when there are none or doThrow is false; otherwise it wraps
			// them in a Report and throws.
			if (!messages.Any() || !doThrow)
				return messages;

			Report report = new Report() { Messages = messages };
			throw new NotValidException(report);
		}
	}
}
