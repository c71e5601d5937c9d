/*
 * Runs SQL Server statements for a contact sync that stages changes in a Contact_Transition copy
 * of Contact before writing them back. CreateTransitionTable copies Contact and restores column
 * defaults. MergeDataIntoContactTransitionTable upserts sync-source rows keyed on Number, and the
 * UpdateContactTransitionTable methods fill owner, contact method and payment status IDs by
 * joining the sync table to lookup tables. MergeContractTransitionTableIntoContactTable writes
 * staged rows back into Contact by ID. Column and table lists from callers are concatenated into
 * the SQL as given; only single column names pass through QuoteIdentifier.
 */
using Shared.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Dorlavex.CRM.Helpers
{
    internal static class UpdateHelper
    {
        private const string CONTACT_TRANSITION_TABLE = "Contact_Transition";
        /// <summary>
        /// Thirty minutes, passed to Run only for the merge and bulk update statements, which work
        /// across whole tables.
        /// </summary>
        private const int SQL_TIMEOUT_SECONDS = 1800;

        public static void CreateTransitionTable(SqlConnection crmConnection)
        {
            // SELECT INTO fails when the target table already exists, so any earlier transition
            // table is dropped first.
            DropTransitionTable(crmConnection);

            var sql = "select * into [dbo].[Contact_Transition] from [dbo].[Contact]";

            crmConnection.Run(sql);

            // SELECT INTO copies columns and data but not default constraints, so the defaults for
            // IsDeleted, IsActive and IsPrimary are added back. Rows the merge later inserts
            // without these columns then get 0, 1 and 0.
            sql = @"alter table [dbo].[Contact_Transition] add default 0 for [IsDeleted];
                    alter table [dbo].[Contact_Transition] add default 1 for [IsActive];
                    alter table [dbo].[Contact_Transition] add default 0 for [IsPrimary];";

            crmConnection.Run(sql);
        }

        public static void DropTransitionTable(SqlConnection crmConnection)
        {
            crmConnection.DropTable(CONTACT_TRANSITION_TABLE, "dbo");
        }

        public static List<(string columnName, string dataType, int? characterMaximumLength)> GetAllContactTableColumns(SqlConnection crmConnection)
        {
            var allColumns = new List<(string columnName, string dataType, int? characterMaximumLength)>();

            // CHARACTER_MAXIMUM_LENGTH is null for non-character types, hence the nullable int;
            // SQL Server reports -1 for max-length types.
            var sql = "select [COLUMN_NAME], [DATA_TYPE], [CHARACTER_MAXIMUM_LENGTH] from [INFORMATION_SCHEMA].[COLUMNS] where [TABLE_NAME] = 'Contact' and TABLE_SCHEMA = 'dbo'";

            foreach (DataRow dr in crmConnection.DataTable(sql).Rows)
            {
                var columnName = dr.Field<string>("COLUMN_NAME");
                var dataType = dr.Field<string>("DATA_TYPE");
                var maximumCharacterLength = dr.Field<int?>("CHARACTER_MAXIMUM_LENGTH");

                allColumns.Add((columnName, dataType, maximumCharacterLength));
            }

            return allColumns;
        }

        public static DataTable GetMappedItems(SqlConnection crmConnection)
        {
            // Rows come back ordered by Sequence, so callers see mapped items in that order.
            return crmConnection.DataTable("select * from [dbo].[MappedItem] order by [Sequence]");
        }

        public static DataTable GetOwnerUpdateData(SqlConnection crmConnection, string synctable, string numberColumn, string ownerColumn)
        {
            var numberQuotedColumnName = numberColumn.QuoteIdentifier();
            var ownerQuotedColumnName = ownerColumn.QuoteIdentifier();

            // The inner join leaves out sync rows whose owner code has no UserMapping entry. The
            // owner and number column names are quoted, but synctable is inserted as given, so it
            // must already be a valid table reference.
            var sql = @"select um.[UserID], s." + numberQuotedColumnName + @" as [Number] from UserMapping um

                            inner join " + synctable + @" s

                            on um.[SyncItemLinkingCode] = s." + ownerQuotedColumnName;

            return crmConnection.DataTable(sql);
        }

        public static DataTable GetPropertyMappingsForMappedItemID(SqlConnection crmConnection, int mappedItemID)
        {
            // mappedItemID is an int, so interpolating it yields only a numeric literal.
            return crmConnection.DataTable($"select * from [dbo].[PropertyMapping] where [MappedItemID] = {mappedItemID}");
        }

        public static List<string> IdentifyDuplicateValuesInContactTable(SqlConnection crmConnection)
        {
            // row_number restarts at 1 for each Number, so rows numbered above 1 are repeats, and
            // distinct lists each repeated Number once. Example: A, A, A, B numbers the A rows 1,
            // 2, 3 and B as 1, returning [A]. Null Numbers and those empty after removing spaces
            // are ignored.
            var sql = @"with [duplicateNumbers] as
                        (
	                        select
		                        [Number],
		                        [RowNumber] = row_number() over (partition by [Number] order by [Number])

	                        from [dbo].[Contact]
                            where [Number] is not null and replace([Number], ' ', '') <> ''
                        )
                        select distinct [Number]

                        from [duplicateNumbers]

                        where [RowNumber] > 1";

            return crmConnection.List<string>(sql);
        }

        public static List<string> IdentifyDuplicateValuesInDataSource(SqlConnection crmConnection, string syncTableName, string mergeColumn)
        {
            var quotedMergeColumn = mergeColumn.QuoteIdentifier();

            // Uses the same technique on the sync table's merge column, but without the null and
            // blank exclusion. Repeated blanks are reported, and repeated nulls come back as a
            // single null entry.
            var sql = @"with [duplicateNumbers] as
                        (
	                        select
		                        " + quotedMergeColumn + @",
		                        [RowNumber] = row_number() over (partition by " + quotedMergeColumn + @" order by " + quotedMergeColumn + @")

	                        from " + syncTableName + @"
                        )
                        select distinct " + quotedMergeColumn + @"

                        from [duplicateNumbers]

                        where [RowNumber] > 1";

            return crmConnection.List<string>(sql);
        }

        public static void MergeContractTransitionTableIntoContactTable(SqlConnection crmConnection, List<string> updateColumnsList, List<string> insertColumnsList, List<string> valuesColumnsList)
        {
            // The lists are joined with commas as given. Update entries must be complete
            // assignments such as target.[X] = source.[X], and insert and values entries must line
            // up by position.
            var insertColumns = string.Join(",", insertColumnsList);
            var updateColumns = string.Join(",", updateColumnsList);

            var valuesColumns = string.Join(",", valuesColumnsList);

            // Matched rows are updated only while the target's IsDeleted is 0, so deleted contacts
            // keep their values. Unmatched transition rows are inserted, and Contact rows missing
            // from the transition table are left alone.
            var sql = @"merge [dbo].[Contact] as target

                        using (select * from [dbo].[Contact_Transition]) as source

                        on (target.[ID] = source.[ID])

                        when matched and target.[IsDeleted] = 0

                        then update

                        set " + updateColumns + @"

                        when not matched then

                        insert (" + insertColumns + @")

                        values (" + valuesColumns + ");";

            crmConnection.Run(sql, SQL_TIMEOUT_SECONDS);
        }

        public static void MergeDataIntoContactTransitionTable(SqlConnection crmConnection, List<string> selectColumnsList, string syncTableName, List<string> sourceColumnsList, string mergeColumn, List<string> updateColumnsList, List<string> insertColumnsList, List<string> valuesColumnsList)
        {
            var selectClause = string.Join(",", selectColumnsList);
            // sourceClause renames the derived table's columns. It needs as many names as
            // selectClause and must include the merge column's name, since the ON clause reads
            // that name from source.
            var sourceClause = string.Join(",", sourceColumnsList);

            var updateColumns = string.Join(",", updateColumnsList);
            var insertColumns = string.Join(",", insertColumnsList);
            var valuesColumns = string.Join(",", valuesColumnsList);

            var quotedMergeColumn = mergeColumn.QuoteIdentifier();

            // Only the first row per merge value (RowNumber = 1) reaches the MERGE, because SQL
            // Server rejects a MERGE that updates one target row from several source rows.
            // Ordering by the partition column itself leaves unspecified which duplicate is kept.
            var sql = @"with [syncSourceData] as
                        (
	                        select
                                " + selectClause + @",
		                        [RowNumber] = row_number() over (partition by " + quotedMergeColumn + @" order by " + quotedMergeColumn + @")

	                        from " + syncTableName + @"
                        )

                    merge [dbo].[Contact_Transition] as target
					using
					(
						select " + selectClause + @"
						from [syncSourceData]
                        where [RowNumber] = 1
					)
					as source (" + sourceClause + @")

					on (target.[Number] = source." + quotedMergeColumn + @")

					when matched then
						update set
							" + updateColumns + @"

					when not matched then
						insert (" + insertColumns + @")

						values (" + valuesColumns + ");";

            crmConnection.Run(sql, SQL_TIMEOUT_SECONDS);
        }

        public static void UpdateContactTransitionTableContactMethodID(SqlConnection crmConnection, string syncTable, string numberColumn, string contactMethodColumn, bool overwriteExistingValues)
        {
            var quotedContactMethodColumn = contactMethodColumn.QuoteIdentifier();
            var quotedNumberColumn = numberColumn.QuoteIdentifier();

            // The left join makes an unknown contact method name resolve to null. That clears
            // ContactMethodID when overwriting and leaves it unchanged otherwise. The inner join
            // limits the update to staged rows whose Number appears in the sync table.
            var sql = @"update ct

                        " + ConfigureSetSqlForOverwriteExistingValues(overwriteExistingValues, "cm.[ID]", "ct.[ContactMethodID]") + @"

                        from " + syncTable + @" s

                        left outer join [Contact_ContactMethod] cm
                            on cm.[Name] = s." + quotedContactMethodColumn + @"

                        inner join [Contact_Transition] ct
	                        on s." + quotedNumberColumn + " = ct.[Number]";

            crmConnection.Run(sql, SQL_TIMEOUT_SECONDS);
        }

        public static void UpdateContactTransitionTableOwnerID(SqlConnection crmConnection, string syncTable, string numberColumn, string ownerColumn, bool overwriteExistingValues)
        {
            var quotedOwnerColumn = ownerColumn.QuoteIdentifier();
            var quotedNumberColumn = numberColumn.QuoteIdentifier();

            // Unlike the contact method and payment status updates, this uses an inner join to
            // UserMapping. A sync row with an unknown owner code leaves OwnerID as it is, even
            // when overwriting.
            var sql = @"update ct

                        " + ConfigureSetSqlForOverwriteExistingValues(overwriteExistingValues, "um.[UserID]", "ct.[OwnerID]") + @"

                        from " + syncTable + @" s

                        inner join [UserMapping] um
	                        on um.[SyncItemLinkingCode] = s." + quotedOwnerColumn + @"

                        inner join [Contact_Transition] ct
	                        on s." + quotedNumberColumn + " = ct.[Number]";

            crmConnection.Run(sql, SQL_TIMEOUT_SECONDS);
        }

        public static void UpdateContactTransitionTablePaymentStatusID(SqlConnection crmConnection, string syncTable, string numberColumn, string paymentStatusColumn, bool overwriteExistingValues)
        {
            var quotedNumberColumn = numberColumn.QuoteIdentifier();
            var quotedPaymentStatusColumn = paymentStatusColumn.QuoteIdentifier();

            // Same pattern as the contact method update: a status name with no match in
            // Contact_PaymentStatus resolves to null through the left join.
            var sql = @"update ct

                        " + ConfigureSetSqlForOverwriteExistingValues(overwriteExistingValues, "ps.[ID]", "ct.[PaymentStatusID]") + @"

                        from " + syncTable + @" s

                        left outer join [Contact_PaymentStatus] ps
                            on ps.[Name] = s." + quotedPaymentStatusColumn + @"

                        inner join [Contact_Transition] ct
	                        on s." + quotedNumberColumn + " = ct.[Number]";

            crmConnection.Run(sql, SQL_TIMEOUT_SECONDS);
        }

        private static string ConfigureSetSqlForOverwriteExistingValues(bool overwriteExistingValues, string sourceColumn, string targetColumn)
        {
            // Example with sourceColumn um.[UserID] and targetColumn ct.[OwnerID]: overwriting
            // gives "set ct.[OwnerID] = um.[UserID]". Otherwise it gives "set ct.[OwnerID] = case
            // when ct.[OwnerID] is null then um.[UserID] else ct.[OwnerID] end", which fills only
            // empty values.
            return "set " + targetColumn + " = " + (overwriteExistingValues ? sourceColumn : "case when " + targetColumn + " is null then " + sourceColumn + " else " + targetColumn + " end");
        }
    }
}
