/*
 * Loads one page of a sync item's rows from the sync database into a TableResult and hands out
 * decorated copies of it. PopulateFromDataLayer builds the item's query once, runs it, and sets
 * the total row count and paging flag. It then runs one extra query per derived column and merges
 * each column's values in, using error rows when that query fails or returns a different number of
 * rows. Values populates lazily on its first call, clones the cached Result, and can add type,
 * column-mapping and sum header rows and truncate long text.
 */
namespace Dorlavex.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text.RegularExpressions;

    using global::Shared.Extensions;
    using global::Shared.Logging;
    using global::Shared.Sql.Connection;
    using Dorlavex.Constants;
    using Dorlavex.Models.Sync;
    using Dorlavex.Sync.CrossRuntime.WebApi;
    using Dorlavex.Sync.Server.ItemData;
    using Dorlavex.Sync.Server.ItemData.Statistics;
    using AppContext = Dorlavex.AppContext;


    public class SyncItemData
    {
        private readonly bool AsBudgetItem;
        private readonly BudgetSplitType BudgetSplitType;
        private readonly int? WorkingDayCalendarID;
        private readonly int Skip;
        private readonly int Take;
        private readonly Sync.Item SyncItem;
        private AppContext AppContext;
        private ISyncItemDataSource DataSource;
        /// <summary>
        /// Starts empty so that the derived-column loop does nothing when the shorter constructor
        /// is used.
        /// </summary>
        private IEnumerable<DerivedColumn> DerivedColumns = new List<DerivedColumn>();
        /// <summary>
        /// Stays null until ConstructNativeDataQueryIfNotExist runs; after that it is reused if
        /// PopulateFromDataLayer is called again.
        /// </summary>
        private SyncItemQuery NativeDataQuery;
        private SqlConnection SyncDbConnection;

        public SyncItemData(
            AppContext appContext,
            SqlConnection syncDbConnection,
            Sync.Item syncItem,
            bool asBudgetItem,
            BudgetSplitType budgetSplitType,
            int? workingDayCalendarID,
            int skip,
            int take)
        {
            this.AppContext = appContext;
            this.SyncDbConnection = syncDbConnection;
            this.SyncItem = syncItem;
            this.AsBudgetItem = asBudgetItem;
            this.BudgetSplitType = budgetSplitType;
            this.WorkingDayCalendarID = workingDayCalendarID;
            this.Skip = skip;
            this.Take = take;
        }

        public SyncItemData(
            AppContext appContext,
            SqlConnection syncDbConnection,
            Sync.Item syncItem,
            bool asBudgetItem,
            BudgetSplitType budgetSplitType,
            int? workingDayCalendarID,
            int skip,
            int take,
            IEnumerable<DerivedColumn> derivedColumns)
            : this(appContext, syncDbConnection, syncItem, asBudgetItem, budgetSplitType, workingDayCalendarID, skip, take)
        {
            // A null argument becomes an empty list, so the foreach over DerivedColumns never sees
            // null.
            this.DerivedColumns = derivedColumns ?? new List<DerivedColumn>();
        }

        protected virtual TableResult Result { get; set; }
        
        protected virtual Dorlavex.Master.Contexts.Item.IItemContext ItemContext
        {
            get
            {
                return this.AppContext.Master.Items;
            }
        }

        /// <summary>
        /// Matching is case-sensitive and runs in order. For example, "D" or "D0z" gives DateTime,
        /// or Date when the flag is set; "F", "N", "NB" and "N12" give Number; "U" and "T255" give
        /// Text. Null, whitespace and any unmatched code such as "b" give "None".
        /// </summary>
        public static string GridTypeForDorlavexType(string dorlavexType, bool useDateOverDateTime = false)
        {
            if (string.IsNullOrWhiteSpace(dorlavexType))
            {
                return "None";
            }

            if (dorlavexType == "B")
            {
                return "Boolean";
            }

            if (Regex.IsMatch(dorlavexType, "^D[012cdszCDSZ]*$"))
            {
                return useDateOverDateTime ? "Date" : "DateTime";
            }

            if (Regex.IsMatch(dorlavexType, @"^(F|N(B|\d*)?)$"))
            {
                return "Number";
            }

            if (dorlavexType == "UI")
            {
                return "Unique Identifier";
            }

            if (Regex.IsMatch(dorlavexType, @"^(U|T)\d*$"))
            {
                return "Text";
            }

            return "None";
        }

        public void PopulateFromDataLayer()
        {
            this.ConstructNativeDataQueryIfNotExist();
            var dataTable = SyncDbConnection.DataTable(NativeDataQuery.ToString());

            // The first column's name is read from the DataTable, so a query that returns no
            // columns throws here.
            Result = TableResult.FromDataTable(dataTable, new Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest(), dataTable.Columns[0].ColumnName, Skip);
            if (this.SyncItem.IsView)
            {
               // if xlview comes back total == take
               if (this.Result.TotalRowCount == NativeDataQuery.SanitizedTake)
               {
                    // Views are run without Skip. A full page, such as 100 rows for a take of 100,
                    // cannot be told apart from a cut-off result, so -1 marks the total as
                    // unknown.
                    Result.TotalRowCount = -1;
               }
                // A view is never paged, because its query was built with a null Skip.
                Result.IsPage = false;
            }
            else 
            {
                // For tables, the total comes from data source statistics rather than from the
                // rows returned, so it can exceed the page size.
                var stats = DataSourceStatistics.Create(DataSource, new WrappedSqlConnection(SyncDbConnection));
                Result.TotalRowCount = stats.RowCount.Value;
                // A count of -1 means the statistics could not give a total, so paging is turned
                // off.
                if (Result.TotalRowCount == -1)
                {
                    Result.IsPage = false;
                }
                else
                {
                    Result.IsPage = NativeDataQuery.UsingSyncRowNumber;
                }
            }
            
            
            // Now go through and add any derived columns that this query wants to eg Source.a + 1
            foreach (var derivedColumn in DerivedColumns)
            {
                // Get the base query again, and add the derived columns
                var query = new SyncItemQuery(this.NativeDataQuery)
                {
                    Skip = this.NativeDataQuery.Skip, Take = this.Take
                };

                // Each derived column gets its own copy of the base query. A failing expression
                // then blanks only that one column.
                query.AddOutputColumn(derivedColumn);

                // The column is made before the query runs, so it keeps its title on the error
                // path. GetDerivedColumnQueryResult fills in its DataType when the query succeeds.
                var resultColumn = new TableResult.Column(new DataColumn(derivedColumn.Title)) { IsDerived = true };
                TableResult derivedColumnQueryResult;

                try
                {
                    derivedColumnQueryResult = this.GetDerivedColumnQueryResult(query, resultColumn);

                    // Ensures there is a column for the First() call below.
                    if (derivedColumnQueryResult.Columns.Count() == 0)
                    {
                        derivedColumnQueryResult.Columns.Add(resultColumn);
                    }

                    // The merge needs derived rows to line up one-to-one with the main rows. On a
                    // mismatch the whole column is replaced with one error row per main row.
                    if (derivedColumnQueryResult.Rows.Count != Result.Rows.Count)
                    {
                        // It seems that some databases like Sql server have issues with having divides in a query
                        // which can lead to truncation which leads to failure results, which is now failing on rows.count != result.Rows.Count
                        // so lets do an expliest check for error, add that, them move on.
                        derivedColumnQueryResult = this.CreateErrorResult(Result, resultColumn);
                    }
                }
                catch (Exception ex) when (ex is SqlException || ex.InnerException is SqlException)
                {
                    // Only SQL errors, thrown directly or wrapped one level deep, are absorbed.
                    // Any other exception stops population.
                    derivedColumnQueryResult = this.CreateErrorResult(Result, resultColumn);
                }

                if (resultColumn.DataType == null)
                {
                    // On the error paths no type was taken from a query, so the column falls back
                    // to Text.
                    resultColumn.DataType = "Text"; // "Atleast make the header appear"
                }
                derivedColumnQueryResult.Columns.First().IsDerived = true;
                this.Result.AddColumnsWithData(derivedColumnQueryResult);
            }
        }

        /// <summary>
        /// Populates only once. The result is cloned so that header rows and truncation never pile
        /// up in the cached Result across calls. Header rows are added in this order: type,
        /// mappings, sum. A truncateLength of zero or less turns truncation off.
        /// </summary>
        public TableResult Values(bool includeTypeRow, bool includeSumRow, bool includeColumnMappings, int truncateLength)
        {
            if (Result == null)
            {
                PopulateFromDataLayer();
            }

            var returnResult = Result.DeepEnoughClone();

            if (includeTypeRow)
            {
                this.AddTypeRow(returnResult);
            }

            if (includeColumnMappings)
            {
                this.AddColumnMappings(returnResult);
            }

            if (includeSumRow)
            {
                this.AddSumRow(returnResult);
            }

            if (truncateLength > 0)
            {
                this.TruncateRowValues(returnResult, truncateLength);
            }

            return returnResult;
        }

        /// <summary>
        /// Gives a single-column result with as many error rows as the result it is based on.
        /// </summary>
        private TableResult CreateErrorResult(TableResult basedOnResult, TableResult.Column errorResultColumn)
        {
            var result = new TableResult();
            result.Columns.Add(errorResultColumn);
            for (int i = 0; i < basedOnResult.Rows.Count(); i++)
            {
                result.InsertErrorRow();
            }

            return result;
        }

        /// <summary>
        /// Sums run over the whole sync table, not just the current page. A column whose sum throws
        /// gets an empty string. The row is added only if at least one sum succeeded, so two Number
        /// columns with one failure give a row with one sum and one blank. An empty table sums to
        /// DBNull, which becomes an empty string.
        /// </summary>
        private void AddSumRow(TableResult result)
        {
            var columns = result.Columns.Where(c => c.DataType == "Number");
            if (columns.Count() == 0)
            {
                return;
            }

            using (var builder = new SqlCommandBuilder())
            {
                var row = new TableResult.Row();

                bool hadAnyColumn = false;
                foreach (var column in columns)
                {
                    try
                    {
                        // QuoteIdentifier wraps the column name in brackets and doubles any
                        // closing bracket.
                        var sumQuery = "select sum(" + builder.QuoteIdentifier(column.Name) + ") from [sync]." + SyncItem.EscapedTableName;
                        row.Values.Add(column.Name, SyncDbConnection.DataTable(sumQuery).Rows[0].ItemArray[0].ToString());
                        hadAnyColumn = true;
                    }
                    catch (Exception)
                    {
                        row.Values.Add(column.Name, string.Empty);
                    }
                }

                if (hadAnyColumn)
                {
                    result.HeaderRows.Add(row);
                }
            }
        }

        /// <summary>
        /// Writes each column's grid data type into both the raw and the formatted values.
        /// </summary>
        private void AddTypeRow(TableResult result)
        {
            var typeRow = new TableResult.Row();
            foreach (var column in result.Columns)
            {
                typeRow.Values.Add(column.Name, column.DataType);
                typeRow.FormattedValues.Add(column.Name, column.DataType);
            }

            result.HeaderRows.Add(typeRow);
        }

        private void AddColumnMappings(TableResult result)
        {
            var mappingRow = new TableResult.Row()
            {
                Key = Dorlavex.Constants.Sync.Constants.COLUMN_MAPPINGS_KEY
            };

            foreach (var tableColumn in result.Columns)
            {
                // The item's columns are fetched once per table column and matched by name without
                // regard to case. SingleOrDefault throws if two item columns match, and gives null
                // if none do.
                var itemColumn = this.ItemContext.GetColumns(this.SyncItem.ID).SingleOrDefault(col => col.Name.Equals(tableColumn.Name, StringComparison.OrdinalIgnoreCase));
                mappingRow.Values.Add(tableColumn.Name, itemColumn?.UserDefinedType);
                // With no matching item column, the raw value is null and the formatted value is
                // "None".
                mappingRow.FormattedValues.Add(tableColumn.Name, GridTypeForDorlavexType(itemColumn?.UserDefinedType));
            }

            result.HeaderRows.Add(mappingRow);
        }

        private void ConstructNativeDataQueryIfNotExist()
        {
            if(NativeDataQuery != null)
            {
                return;
            }

            // Also sets DataSource, which PopulateFromDataLayer later passes to the statistics for
            // non-view items.
            DataSource = ItemContext.GetDataSource(new Dorlavex.Master.Contexts.Item.SyncItemKey(SyncItem.ID, AsBudgetItem, BudgetSplitType, WorkingDayCalendarID));
            NativeDataQuery = new SyncItemQuery(DataSource)
            {
                Skip = SyncItem.IsView ? null : (int?)Skip,
                Take = Take,
            };
        }
        
        private TableResult GetDerivedColumnQueryResult(SyncItemQuery derivedColumnQuery, TableResult.Column resultColumn)
        {
            // Derived queries use the build SQL timeout setting, unlike the main query.
            var dataTable = SyncDbConnection.DataTable(derivedColumnQuery.ToString(), TimeSpan.FromSeconds(AppContext.Master.SystemSettingsRepository.Build_Sql_Timeout));
            // A null skip is passed here, so this result has no page offset applied.
            var result = TableResult.FromDataTable(dataTable, new Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest(), dataTable.Columns[0].ColumnName, null);

            if (resultColumn.DataType == null)
            {
                // The type comes from the query's first column, and only when none was set before.
                resultColumn.DataType = result.Columns[0].DataType;
            }

            return result;
        }

        private void TruncateRowValues(TableResult result, int truncateLength)
        {
            foreach (var column in result.Columns)
            {
                foreach (var row in result.Rows)
                {
                    // Only Text and Paragraph columns are cut. A cut value ends up truncateLength
                    // plus three characters long, so "abcdefghij" with a length of 5 becomes
                    // "abcde...". Header rows are left as they are.
                    if (column.DataType == "Text" || column.DataType == "Paragraph")
                    {
                        if (row.Values[column.Name].Length > truncateLength)
                        {
                            row.Values[column.Name] = string.Format("{0}{1}", row.Values[column.Name].Substring(0, truncateLength), "...");
                        }
                    }
                }
            }
        }
    }
}
