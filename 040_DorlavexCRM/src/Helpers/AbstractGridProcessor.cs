/*
 * Builds and runs a paged, filtered and sorted SQL Server query for a grid request by chaining
 * common table expressions. Subclasses supply the main table and alias, a base WHERE clause, the
 * related entities that can be joined, and any column renames. Process first collects every column
 * named by the request, the sort and the filters, and validates them. It then adds the CTEs in
 * dependency order: an inline owner table when needed, the raw joined data, a main layer with an
 * optional computed IsEditable bit, the filtered rows and the row-numbered ordering. Filter values
 * become numbered SQL parameters after a schema-only query fixes each column's type, and both the
 * count query and the page query reuse the same WITH prefix and parameters.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Shared;

namespace Dorlavex.CRM.Helpers
{
    /// <summary>
    /// Instance state is rebuilt on every Process call, so Result and TotalCount always reflect the
    /// last request processed.
    /// </summary>
    public abstract class AbstractGridProcessor : IGridProcessor
    {
        /// <summary>
        /// Holds the rows of the requested page with only the requested columns, in request order,
        /// and is set at the end of Process.
        /// </summary>
        public DataTable Result { get; private set; }
        /// <summary>
        /// Counts rows that pass the filter before paging, so it exceeds Result's row count
        /// whenever there is more than one page.
        /// </summary>
        public int TotalCount { get; private set; }

        /// <summary>
        /// Protected so subclasses can join the owner CTE under their own aliases, as the contact
        /// grid's AccountOwner join does.
        /// </summary>
        protected const string OWNER_CTE_NAME = "[OwnerCTE]";

        private const string IS_EDITABLE_COLUMN_NAME = "IsEditable";
        private const string MAIN_DATA_CTE_NAME = "[MainDataCTE]";
        private const string OWNER_TABLE_ALIAS = "[Owner]";
        private const string RAW_DATA_CTE_NAME = "[RawDataCTE]";
        private const string ROW_NUMBER_COLUMN_NAME = "[RowNumber]";
        private const string FILTERED_DATA_CTE_NAME = "[FilteredDataCTE]";
        private const string ORDERED_DATA_CTE_NAME = "[OrderedDataCTE]";
        /// <summary>
        /// Maps each raw-data column name to the short .NET type name read from the schema query,
        /// plus IsEditable as Boolean; filter values are converted by looking up their column here.
        /// </summary>
        private Dictionary<string, string> ColumnDataTypes { get; set; }
        /// <summary>
        /// Maps each CTE name to its SQL body, and the WITH clause is written in enumeration order.
        /// Each body reads from an entry added before it, and Add throws on a repeated name, which
        /// is why Process starts a new dictionary.
        /// </summary>
        private Dictionary<string, string> CTEs { get; set; }
        private Filter IsEditableFilter { get; set; }

        private Lazy<IEnumerable<CRMOwner>> LazyOwners { get; }
        /// <summary>
        /// Lists every column the query needs (requested, sort and filter columns, without
        /// duplicates); joins and raw column definitions are derived from it.
        /// </summary>
        private List<string> MainDataColumnNames { get; set; }
        /// <summary>
        /// Maps parameter names to values, filled while filter clauses are generated and bound to
        /// both the count query and the page query.
        /// </summary>
        private Dictionary<string, object> Parameters { get; set; }
        private GridRequest Request { get; set; }
        /// <summary>
        /// Only these columns are selected by the page query, so columns used only for sorting or
        /// filtering stay out of Result.
        /// </summary>
        private List<string> ReturnColumnNames { get; set; }
        private SqlConnection SqlConnection { get; }

        protected abstract string MainTableAlias { get; }
        protected abstract string MainTableName { get; }

        /// <summary>
        /// An example: "Contact.Type = 'Contact' and coalesce(Contact.IsDeleted,0) = 0"
        /// </summary>
        protected abstract string GetRawWhereClause();
        /// <summary>
        /// Gives the entities a dotted column name can refer to; only those actually referenced are
        /// joined.
        /// </summary>
        protected abstract List<RelatedEntity> GetRelatedEntities();

        protected AbstractGridProcessor(SqlConnection sqlConnection, Lazy<IEnumerable<CRMOwner>> lazyOwners)
        {
            SqlConnection = sqlConnection;
            LazyOwners = lazyOwners;
        }

        public void Process(GridRequest request)
        {
            Process(request, null);
        }
        /// <summary>
        /// The order matters here. Column types must be read before any filter clause is generated,
        /// because value conversion looks them up, and the count query needs the filtered CTE to
        /// exist already.
        /// </summary>
        public void Process(GridRequest request, Filter isEditableFilter)
        {
            Request = request;
            IsEditableFilter = isEditableFilter;

            // With an empty column list there would be nothing to select and no default sort
            // column.
            if (!Request.Columns.Any()) throw new ArgumentException("No columns defined in Request.", nameof(Request.Columns));

            CTEs = new Dictionary<string, string>();
            Parameters = new Dictionary<string, object>();

            PopulateMainColumnNames();
            ValidateColumnNames();

            ReturnColumnNames = new List<string>(Request.Columns);

            AddOwnerCTEIfNeeded();
            AddRawDataCTE();
            // Runs the schema query while only the owner and raw CTEs exist, because building the
            // later CTEs already needs these types.
            PopulateRawDataColumnDataTypes();
            AddMainDataCTE();
            AddFilteredDataCTE();
            SetTotalCount();
            AddOrderedDataCTE();

            SetResult();
        }

        protected static string Quote(string identifier) => identifier.QuoteIdentifier();

        /// <summary>
        /// Subclasses add this entity so that Owner.* columns join the inline owner table on the
        /// main row's OwnerID.
        /// </summary>
        protected RelatedEntity GenerateOwnerRelatedEntity()
        {
            return new RelatedEntity
            {
                Name = "Owner",
                Alias = OWNER_TABLE_ALIAS,
                LeftJoinDefinition = $"{OWNER_CTE_NAME} {OWNER_TABLE_ALIAS} ON {OWNER_TABLE_ALIAS}.[ID] = {MainTableAlias}.[OwnerID]"
            };
        }

        /// <summary>
        /// Keys are lowercase request column names and values are the SQL columns to read; by
        /// default nothing is renamed.
        /// </summary>
        protected virtual Dictionary<string, string> GetRequestColumnToSqlColumns()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// With no request filter this CTE passes every main-data row through.
        /// </summary>
        private void AddFilteredDataCTE()
        {
            string sql =
                $@"SELECT * 
FROM {MAIN_DATA_CTE_NAME} 
{(Request.Filter != null ? "WHERE " + GenerateFilterWhereClauses(Request.Filter) + $" \n" : "")}";

            CTEs.Add(FILTERED_DATA_CTE_NAME, sql);
        }

        private void AddMainDataCTE()
        {
            var columns = new List<string> { "*" };
            // IsEditable is computed only when it is requested, sorted on or filtered on, and
            // ValidateColumnNames has already ensured IsEditableFilter is set in that case. Its
            // parameters are numbered before those of the request filter.
            if (MainDataColumnNames.Contains(IS_EDITABLE_COLUMN_NAME, StringComparison.InvariantCultureIgnoreCase))
            {
                columns.Add($"CAST ((CASE WHEN ({GenerateFilterWhereClauses(IsEditableFilter)}) THEN 1 ELSE 0 END) AS BIT) AS {Quote(IS_EDITABLE_COLUMN_NAME)}");
            }
            string sql = $@"SELECT {columns.Join(",\n")} 
FROM {RAW_DATA_CTE_NAME}";

            CTEs.Add(MAIN_DATA_CTE_NAME, sql);
        }

        private void AddOrderedDataCTE()
        {
            // Sorting falls back to the first requested column. ROW_NUMBER gives each filtered row
            // a 1-based position, which paging then compares against.
            var sortColumn = !string.IsNullOrWhiteSpace(Request.SortColumn)
                ? Request.SortColumn
                : Request.Columns.First();

            string sql =
                $@"SELECT *, 
ROW_NUMBER() OVER(ORDER BY {Quote(sortColumn)} {(Request.SortDescending ? "desc" : "asc")}) AS {ROW_NUMBER_COLUMN_NAME} 
FROM {FILTERED_DATA_CTE_NAME} 
";

            CTEs.Add(ORDERED_DATA_CTE_NAME, sql);
        }

        private void AddOwnerCTEIfNeeded()
        {
            // This is a substring test on "owner.", so a column such as AccountOwner.Name also
            // triggers it, and joins that read the owner CTE rely on that. LazyOwners is only
            // evaluated once the test passes.
            if (!IsEntityReferenced("owner")) return;

            var selects = new List<string>();
            // Each owner becomes a one-row SELECT of literals, and the rows are stacked with UNION
            // ALL into an inline table. Null strings become NULL; other strings pass through
            // DoubleSingleQuotes before being wrapped in single quotes.
            foreach (var owner in LazyOwners.Value)
            {
                string select = $"SELECT {owner.ID} AS [{nameof(CRMOwner.ID)}], ";
                select += (owner.Name == null ? "NULL" : $"'{owner.Name.DoubleSingleQuotes()}'") + $" AS [{nameof(CRMOwner.Name)}], ";
                select += (owner.Group == null ? "NULL" : $"'{owner.Group.DoubleSingleQuotes()}'") + $" AS [{nameof(CRMOwner.Group)}], ";
                select += (owner.Team == null ? "NULL" : $"'{owner.Team.DoubleSingleQuotes()}'") + $" AS [{nameof(CRMOwner.Team)}], ";
                select += (owner.Territory == null ? "NULL" : $"'{owner.Territory.DoubleSingleQuotes()}'") + $" AS [{nameof(CRMOwner.Territory)}]";
                selects.Add(select);
            }

            CTEs.Add(OWNER_CTE_NAME, selects.Join(" UNION ALL \n"));
        }

        private void AddRawDataCTE()
        {
            var columnDefinitions = GenerateRawDataColumnDefinitions();
            var leftJoins = GenerateLeftJoins();
            var whereClause = GetRawWhereClause();

            // Joins only the related entities whose names prefix a needed column, and leaves out
            // the WHERE keyword when the subclass clause is blank.
            string sql =
                $@"SELECT {(Request.Distinct ? "distinct" : "")} {columnDefinitions.Join(",\n")} 
FROM {MainTableName} {MainTableAlias} 
{(leftJoins.Count > 0 ? "LEFT JOIN " + leftJoins.Join(" \n LEFT JOIN ") + "\n" : "")}{(!string.IsNullOrWhiteSpace(whereClause) ? "WHERE " + whereClause : "")}";

            CTEs.Add(RAW_DATA_CTE_NAME, sql);
        }

        private string GenerateFilterWhereClauses(Filter filter)
        {
            #region ParameterQuery
            // Parameter names come from the current parameter count, so across one Process call
            // the first value becomes @filterParameter0, the next @filterParameter1, and so on.
            string ParameterQuery(object value)
            {
                string parameterName = $"@filterParameter{ Parameters.Count}";
                Parameters.Add(parameterName, GetValueFromObject(value));
                return parameterName;
            }

            // Converts each value by the column type of the filter this call was made for.
            // Booleans are parsed from their text and other non-date values pass through. A
            // UTC-kind DateTime is formatted directly as an ISO 8601 string, while any other date
            // is parsed from text and converted to UTC first.
            object GetValueFromObject(object value)
            {
                string columnType = ColumnDataTypes[filter.Column];
                if (DataExtensions.BooleanTypes.Contains(columnType)) return bool.Parse(value.ToString());
                if (DataExtensions.DateTypes.Contains(columnType))
                {
                    if (value is DateTime dateValue)
                    {
                        if (dateValue.Kind == DateTimeKind.Utc) return dateValue.ToIso8601DateTimeString();
                    }

                    return DateTime.Parse(value.ToString()).ToUniversalTime().ToIso8601DateTimeString();
                }

                return value;
            }
            #endregion

            // All and None produce conditions that are always true and always false.
            if (filter.Type == "All") return "1 = 1";
            if (filter.Type == "None") return "1 = 2";

            // A grouping with children generates each child recursively, then joins the results
            // with AND or OR inside parentheses; any other grouping text throws. For example, And
            // over two Equals filters gives (a = @filterParameter0 AND b = @filterParameter1).
            if (!string.IsNullOrWhiteSpace(filter.Grouping) && filter.GroupedFilters != null && filter.GroupedFilters.Any())
            {
                var validGroupings = new List<string> { "And", "Or" };
                if (!validGroupings.Contains(filter.Grouping))
                {
                    throw new Exception("Invalid filter grouping value.");
                }

                var subFilterClauses = filter.GroupedFilters.Select(GenerateFilterWhereClauses);
                return $"({subFilterClauses.Join(" \n" + filter.Grouping.ToUpperInvariant() + " \n")})";
            }

            var column = Quote(filter.Column);

            // A null value turns Equals and NotEquals into IS NULL tests, since comparing with =
            // NULL matches nothing.
            if (filter.Value1 == null)
            {
                if (filter.Type == "Equals") return $"{column} is null";
                if (filter.Type == "NotEquals") return $"{column} is not null";
            }

            if (filter.Type == "Equals") return $"{column} = {ParameterQuery(filter.Value1)}";
            if (filter.Type == "NotEquals") return $"{column} <> {ParameterQuery(filter.Value1)}";
            if (filter.Type == "GreaterThan") return $"{column} > {ParameterQuery(filter.Value1)}";
            if (filter.Type == "GreaterThanOrEqualTo") return $"{column} >= {ParameterQuery(filter.Value1)}";
            if (filter.Type == "LessThan") return $"{column} < {ParameterQuery(filter.Value1)}";
            if (filter.Type == "LessThanOrEqualTo") return $"{column} <= {ParameterQuery(filter.Value1)}";
            // Matches the value anywhere within the column's text.
            if (filter.Type == "Like") return $"{column} LIKE '%' + {ParameterQuery(filter.Value1)} + '%'";
            // Between is inclusive at both ends and binds two parameters, Value1 before Value2.
            if (filter.Type == "Between")
            {
                string rangeVal1 = ParameterQuery(filter.Value1);
                string rangeVal2 = ParameterQuery(filter.Value2);
                return $"{column} BETWEEN {rangeVal1} AND {rangeVal2}";
            }

            // An empty Values list gives IN (null), which matches no rows.
            if (filter.Type == "In")
            {
                var values = filter.Values.Select(ParameterQuery);
                var sqlValues = values.Any() ? values.Join(", ") : "null";
                return $"{column} IN ({sqlValues})";
            }

            return null;
        }

        private List<string> GenerateLeftJoins()
        {
            // Related entity names are the text before the first dot, such as JobTitle from
            // JobTitle.Name, and are matched to the subclass list regardless of case.
            var referencedRelatedEntityNames = MainDataColumnNames
                .Where(c => c.Contains("."))
                .Select(c => c.Substring(0, c.IndexOf('.')))
                .Distinct();

            var referencedRelatedEntities = GetRelatedEntities()
                .Where(e => referencedRelatedEntityNames.Contains(e.Name, StringComparison.InvariantCultureIgnoreCase));

            return referencedRelatedEntities
                .Select(e => e.LeftJoinDefinition)
                .ToList();
        }

        private List<string> GenerateRawDataColumnDefinitions()
        {
            var list = new List<string>();

            // IsEditable is skipped here because the main-data CTE computes it.
            foreach (string columnName in MainDataColumnNames.Where(cn => !cn.Equals(IS_EDITABLE_COLUMN_NAME, StringComparison.InvariantCultureIgnoreCase)))
            {
                string newColumnName = columnName;
                var quotedName = Quote(newColumnName);

                var requestColToSqlCol = GetRequestColumnToSqlColumns();
                // Renames are looked up by the lowercase name, but the output alias keeps the
                // request name. In the account grid, for example, Location reads the office column
                // and is still returned as Location.
                if (requestColToSqlCol.ContainsKey(newColumnName.ToLowerInvariant()))
                {
                    newColumnName = requestColToSqlCol[newColumnName.ToLowerInvariant()];
                }

                // Dotted names read the part after the dot from the related entity's alias; Single
                // throws if no entity, or more than one, has that name.
                if (newColumnName.Contains("."))
                {
                    var columnParts = newColumnName.Split('.');
                    var relatedEntity = GetRelatedEntities().Single(e => e.Name.Equals(columnParts[0], StringComparison.InvariantCultureIgnoreCase));
                    var relatedColumnName = columnParts[1];
                    list.Add($"{relatedEntity.Alias}.{Quote(relatedColumnName)} as {quotedName}");
                }
                else
                {
                    list.Add($"{MainTableAlias}.{Quote(newColumnName)} AS {quotedName}");
                }
            }

            // Drops definitions that repeat one another apart from letter case.
            return list.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        private IEnumerable<string> GetFilterReferencedColumns()
        {
            var columns = new List<string>();
            void filterAction(Filter filter)
            {
                if (!string.IsNullOrWhiteSpace(filter.Column)) columns.Add(filter.Column);
            }

            // Both filter trees are walked so their columns reach the raw data even when they are
            // not requested.
            Request.Filter?.DoRecursive(filterAction);
            IsEditableFilter?.DoRecursive(filterAction);

            return columns.Distinct();
        }
        private bool IsEntityReferenced(string entityName)
        {
            return MainDataColumnNames.Any(c => c.Contains(entityName + ".", StringComparison.InvariantCultureIgnoreCase));
        }
        private void PopulateMainColumnNames()
        {
            MainDataColumnNames = new List<string>(Request.Columns); //input column names, e.g. "UpdatedTime"
            // The sort column must be present in the CTEs so that ROW_NUMBER can order by it.
            if (!string.IsNullOrWhiteSpace(Request.SortColumn)) MainDataColumnNames.Add(Request.SortColumn);
            MainDataColumnNames.AddRange(GetFilterReferencedColumns());
            MainDataColumnNames = MainDataColumnNames.Distinct().ToList();
        }
        private void PopulateRawDataColumnDataTypes()
        {
            DataTable schemaTable;
            using (var cmd = new SqlCommand($@"WITH
{CTEs.Select(kv => $"{kv.Key} AS\n({kv.Value})").Join(",\n")}
SELECT TOP 0 * FROM {RAW_DATA_CTE_NAME}", SqlConnection))
            using (var reader = cmd.ExecuteReader())
            {
                schemaTable = reader.GetSchemaTable();
            }

            // Stores short type names such as Boolean or DateTime, which are compared against
            // DataExtensions.BooleanTypes and DateTypes.
            ColumnDataTypes = schemaTable.AsEnumerable().ToDictionary(r => r["ColumnName"].ToString(), r => (r["DataType"] as Type).Name);
            // IsEditable is absent from the raw data, so it is registered as Boolean for filters
            // that use it.
            ColumnDataTypes.Add(IS_EDITABLE_COLUMN_NAME, typeof(bool).Name);
        }

        private void SetResult()
        {
            var skip = Request.Skip;
            // take is the last row number of the page: Skip 20 and Take 10 select row numbers 21
            // to 30, and a Take of zero or less returns every row.
            var take = skip + Request.Take;

            string sql =
                $@"WITH
{CTEs.Select(kv => $"{kv.Key} AS\n({kv.Value})").Join(",\n")}
SELECT {ReturnColumnNames.Select(Quote).Join(", ")} 
FROM {ORDERED_DATA_CTE_NAME} 
{(Request.Take > 0 ? $"WHERE {ROW_NUMBER_COLUMN_NAME} > {skip} AND {ROW_NUMBER_COLUMN_NAME} <= {take} \n" : "")}ORDER BY {ROW_NUMBER_COLUMN_NAME}";

            Result = SqlConnection.DataTable(sql, Parameters.Select(kv => new SqlParameter(kv.Key, kv.Value)).ToArray());
        }

        private void SetTotalCount()
        {
            string sql =
                $@"WITH
{CTEs.Select(kv => $"{kv.Key} AS\n({kv.Value})").Join(",\n")}
SELECT COUNT(*) FROM {FILTERED_DATA_CTE_NAME}";

            // Counts the filtered rows with the same parameters, before any paging is applied.
            TotalCount = SqlConnection.IntegerReturnZero(sql, Parameters.Select(kv => new SqlParameter(kv.Key, kv.Value)).ToArray());
        }

        private void ValidateColumnNames()
        {
            // A requested IsEditable column cannot be computed without a filter to evaluate, so
            // this fails early.
            if (MainDataColumnNames.Contains(IS_EDITABLE_COLUMN_NAME, StringComparison.InvariantCultureIgnoreCase) && IsEditableFilter == null)
            {
                throw new Exception($"Column '{IS_EDITABLE_COLUMN_NAME}' referenced, but {nameof(IsEditableFilter)} is null.");
            }

            foreach (var column in MainDataColumnNames)
            {
                // Column names are later written into SQL text, so anything other than letters,
                // digits and dots is rejected.
                if (!Regex.IsMatch(column, @"^[a-zA-Z0-9.]*$")) throw new Exception($"Invalid column name: {column}.");
            }
        }

        /// <summary>
        /// Name is matched against the prefix of dotted columns, Alias qualifies the selected
        /// columns, and LeftJoinDefinition is the text placed after LEFT JOIN.
        /// </summary>
        protected class RelatedEntity
        {
            public string Alias { get; set; }
            public string LeftJoinDefinition { get; set; }
            public string Name { get; set; }
        }
    }
}
