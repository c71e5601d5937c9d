/*
 * Describes a dimension of a project design, serialized to and from JSON, and during a database
 * build loads its entity rows into the table Entity_{BuildID}. Map stages each of the dimension's
 * data items in a session temp table holding one row per link value, updates existing entity rows
 * from that table, inserts the new ones and drops it. The two Populate methods instead insert
 * distinct trimmed link values taken from a parent dimension's or a stream's data items, then
 * ensure a unique index on LinkField. AddPropertiesFromChildren turns flagged child dimensions
 * into properties before Map reads Properties. BuildID is the shared key behind the entity table,
 * temp table, index and Grp_ column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using CSharpFunctionalExtensions;

using Newtonsoft.Json;

using Dorlavex.Constants.ETL;
using Dorlavex.Database.Metadata;
using Dorlavex.FluentSql;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Models.Project {
    public class Dimension : ILockable, IDimension, ITitledDesignElement {
        [JsonProperty("dimensionDataItems")]
        public List<DataItems> DataItems { get; set; } = new List<DataItems>();

        [JsonIgnore]
        public int BuildID { get; set; }

        [JsonProperty("format")]
        public Dorlavex.Database.Metadata.Property.DataType Format { get; set; } = Dorlavex.Database.Metadata.Property.DataType.Text;

        /// <summary>
        /// Derived from BuildID, so a dimension with BuildID 7 yields Branch_7.
        /// </summary>
        [JsonIgnore]
        public Identifier FactObjectColumnName => $"Branch_{BuildID}";

        [JsonIgnore]
        public List<Dimension> ChildDimensions { get; set; }

        [JsonIgnore]
        public int EntityCount { get; set; }

        [JsonProperty("globalId")]
        public Guid? GlobalID { get; set; }

        [JsonProperty("hideCode")]
        public bool HideCode { get; set; }

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("includeAsProperty")]
        [Obsolete("Replaced by IncludeAsPropertyType", false)]
        public bool IncludeAsPropertyLegacy { get; set; }

        [JsonProperty("includeAsPropertyType")]
        public IncludeAsProperty? IncludeAsPropertyType { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

        [JsonProperty("links")]
        public List<Link> Links { get; set; } = new List<Link>();

        /// <summary>
        /// Because ParentID defaults to -1, a dimension counts as a parent until a ParentID is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsParent => ParentID == -1;

        [JsonIgnore]
        public bool IsSuppressed { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonIgnore]
        public Dimension ParentDimension { get; set; }

        [JsonProperty("parentId")]
        public int ParentID { get; set; } = -1;

        [JsonProperty("position")]
        public int Position { get; set; }

        /// <summary>
        /// BuildID 7 gives Entity_7 passed through QuoteIdentifier; Map also reads this property on
        /// other dimensions to look up their entity IDs.
        /// </summary>
        [JsonIgnore]
        public string QuotedEntityTableName => $"Entity_{BuildID}".QuoteIdentifier();

        [JsonProperty("properties")]
        public List<Property> Properties { get; set; } = new List<Property>();

        [JsonProperty("sourceId")]
        public int SourceID { get; set; }

        [JsonProperty("sourceType")]
        public string SourceType { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("correlationId")]
        public Guid? CorrelationId { get; set; }

        /// <summary>
        /// Returns early when there are no children or none has an IncludeAsPropertyType other than
        /// None. Flagged children are handled in Position order, so their generated properties are
        /// appended to Properties in that order.
        /// </summary>
        public void AddPropertiesFromChildren() {
            if (ChildDimensions == null || !ChildDimensions.Any()) {
                return;
            }

            var dimensionProperties = ChildDimensions.Where(d => d.IncludeAsPropertyType.HasValue && d.IncludeAsPropertyType != IncludeAsProperty.None)
                                                     .ToList();

            if (!dimensionProperties.Any()) {
                return;
            }

            // The factory receives the same Properties list that this loop appends to.
            var factory = new Helpers.DatabaseBuild.BuildTimeProjectProcessing.PropertiesFactory(Properties);
            foreach (var childDimension in dimensionProperties.OrderBy(d => d.Position)) {
                // Either generated property may be null; AddIfNotNull skips the null ones.
                var (regularProperty, longProperty) = factory.GenerateFromChildDimension(childDimension);

                Properties.AddIfNotNull(regularProperty);
                Properties.AddIfNotNull(longProperty);

                // For every data item, the first Dimension mapping whose LinkID is the child's ID
                // is passed to CloneTo for each non-null generated property; data items without
                // such a mapping are skipped.
                foreach (var dataItem in DataItems) {
                    var mapping = dataItem.mappings.FirstOrDefault(p => p.LinkID == childDimension.ID && p.Type == "Dimension");

                    if (mapping == null) {
                        continue;
                    }

                    if (regularProperty != null) {
                        mapping.CloneTo(regularProperty);
                    }

                    if (longProperty != null) {
                        mapping.CloneTo(longProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after Newtonsoft.Json deserialization: an explicit null for dimensionDataItems
        /// would override the initializer, so it is reset to an empty list before Map or
        /// AddPropertiesFromChildren loop over it.
        /// </summary>
        [OnDeserialized]
        public void FixUpConstruction(StreamingContext context) {
            if (this.DataItems == null) {
                DataItems = new List<DataItems>();
            }
        }

        /// <summary>
        /// Newtonsoft.Json calls this by naming convention: the legacy flag is written only for
        /// child dimensions (ParentID not -1) that have no IncludeAsPropertyType, so a parent never
        /// writes it.
        /// </summary>
        public bool ShouldSerializeIncludeAsPropertyLegacy() {
            return !IsParent && !IncludeAsPropertyType.HasValue;
        }

        /// <summary>
        /// Returns true if the error reporter flagged any data item; the flag is ORed in, so one
        /// report stays true for the rest of the loop. Data items are processed in position order,
        /// each loaded through the temp table in turn.
        /// </summary>
        internal bool Map(Project project, IDatabaseBuilder databaseBuilder, IBuildLogger logs, IDataItemViewManager viewManager, IDataItemErrorReporter dataItemErrorReporter) {
            var hasLinkReferenceErrors = false;
            foreach (var dataItem in DataItems.OrderBy(d => d.position)) {
                var dataItemName = viewManager.GetFullyQualifiedFromSource(dataItem);

                // The data item is still loaded after being reported; only the returned flag
                // records the report.
                hasLinkReferenceErrors |= dataItemErrorReporter.ReportAndExclude(dataItem);

                logs.Log(new("INFO", nameof(Dimension), "'" + dataItem.name + "' data item is being loaded into '" + Title + "' dimension."));
                var factWatch = Stopwatch.StartNew();
                // Single throws unless the data item has exactly one link-field mapping.
                var linkMapping = dataItem.mappings.Single(x => x.IsLinkField);
                var linkField = linkMapping.Identifier;
                // The link value as nvarchar(255); it is both the first selected value and the
                // expression tested for null or empty.
                var linkFieldLinkName = $"cast({linkField.SQL} as nvarchar({255}))";

                var columns = new List<ColumnDefinition>();
                var updates = new List<KeyValuePair<string, string>>();

                // Each property mapped from this data item adds one staged column, deduplicated by
                // quoted name, and one update pair that writes the staged value into the
                // property's category column.
                foreach (var dimensionPropery in Properties) {
                    var currMapping = dimensionPropery.Mappings.FirstOrDefault(m => m.DataItem == dataItem);

                    if (currMapping == null) {
                        continue;
                    }

                    var columnName = currMapping.Identifier;

                    // Text properties are cast to nvarchar(255); other types are copied as they
                    // are from the ranked subquery aliased a.
                    columns.AddUniqueBy(column => column.QuotedName, new ColumnDefinition {
                        DataType = dimensionPropery.PropType,
                        QuotedName = columnName.SQL,
                        CastString = dimensionPropery.PropType == Dorlavex.Database.Metadata.Property.DataType.Text ? $"cast(a.{columnName.SQL} as nvarchar({255}))" : $"a.{columnName.SQL}"
                    });
                    var currCol = dimensionPropery.QuotedCategoryColumnName;
                    var currVal = $"ss.{columnName.SQL}";

                    updates.Add(new(currCol, currVal));
                }

                // Each project dimension that this data item links to through a non-link Dimension
                // mapping adds a trimmed text column. The update stores the ID of the matching row
                // in that dimension's entity table, or 0 when none matches: for BuildID 3 it sets
                // [Grp_3] to isnull((select top 1 [ID] from Entity_3 where [LinkField] = ss.col),
                // 0).
                foreach (var currDimension in project.Dimensions) {
                    var columnName = dataItem.mappings.FirstOrDefault(x => x.Type.Equals("Dimension") && x.LinkID == currDimension.ID && !x.IsLinkField)?.Identifier;

                    if (columnName == null) {
                        continue;
                    }

                    columns.AddUniqueBy(column => column.QuotedName, new ColumnDefinition {
                        DataType = Dorlavex.Database.Metadata.Property.DataType.Text,
                        QuotedName = columnName.SQL,
                        CastString = $"cast(ltrim(rtrim(a.{columnName.SQL})) as nvarchar({255}))",
                    });

                    // AddUniqueBy keeps a column that was added first by a property, so its
                    // DataType may not be Text; in that case the staged value is trimmed and cast
                    // here before it is compared with LinkField.
                    var castString = columns.Find(x => x.QuotedName == columnName.SQL);
                    var currVal = castString.DataType == Dorlavex.Database.Metadata.Property.DataType.Text ? $"ss.{columnName.SQL}" : $"cast(ltrim(rtrim(ss.{columnName.SQL})) as nvarchar({255}))";
                    var currCol = $"[Grp_{currDimension.BuildID}]";
                    currVal = $"isnull((select top 1 [ID] from {currDimension.QuotedEntityTableName} where [LinkField] = {currVal}), 0)";

                    updates.Add(new(currCol, currVal));
                }

                // Each column is written with a leading comma, so the list can follow the
                // link-field column directly.
                var columnString = String.Join("",
                    columns.Select(col => $",\r\n {col.QuotedName} {col.DataType.SqlType()} NULL"));

                // The # prefix makes it a temp table local to this connection's session; it is
                // dropped after the data item is loaded.
                string tempTableName = $"#Entity_{BuildID}";
                string sourceTable = dataItemName;
                string destinationTable = $"{databaseBuilder.QuotedBuildDatabaseName}..[Entity_{BuildID}]";
                var sql = $@"CREATE TABLE {tempTableName} (
                    {linkField.SQL} NVARCHAR({255}) NOT NULL{columnString});";

                databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                    databaseBuilder.GetCancellationToken(),
                    timeout: databaseBuilder.SqlCommandTimeoutTimeSpan);

                // a lists the staged column names and b the matching select expressions in the
                // same order, each starting with the link field, so INSERT targets and values line
                // up.
                string a = linkField.SQL + String.Join("",
                    columns.Select(col => ",\r\n " + col.QuotedName));

                string b = linkFieldLinkName + String.Join("",
                    columns.Select(col => ",\r\n " + col.CastString));

                var filters = dataItem.GetFilterClauses();
                var sqlParams = filters.GetSqlParameters();
                var filterClauses = filters.ToStringPrefix("AND");

                // row_number partitioned by the link field, ordered by newid(), keeps one
                // arbitrary source row per link value. Rows whose cast link value is null or empty
                // are skipped, and the data item's filter clauses are appended with AND and bound
                // through sqlParams.
                sql = $@"
                    INSERT INTO {tempTableName} ({a})
	                        SELECT 
                                {b}
	                        FROM (
                                SELECT {a}
                                    ,row_number() over (partition by {linkField.SQL} ORDER BY newid()) as ___rn
                                FROM {sourceTable} as item
                                WHERE NULLIF({linkFieldLinkName},'') IS NOT NULL
                                    {filterClauses}
                            ) AS a 
                            WHERE a.___rn = 1;";

                databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                    databaseBuilder.GetCancellationToken(),
                    timeout: databaseBuilder.SqlCommandTimeoutTimeSpan,
                    parameters: sqlParams);

                // All three strings come from the same updates list, so SET pairs, insert columns
                // and insert values stay aligned; the insert lists start with LinkField and the
                // staged link column.
                string changes = string.Join(",\r\n ", updates.Select(k => $" tt.{k.Key} = {k.Value}"));
                string allColumns = "[LinkField]" + string.Join("", updates.Select(p => $", {p.Key}"));
                string values = $"ss.{linkField.SQL}" + string.Join("", updates.Select(p => $",\r\n {p.Value}"));

                // Without updates the SET clause would be empty, so the UPDATE is skipped; the
                // INSERT still adds the link values.
                if (updates.Any()) {
                    // Running the update before the insert means it touches only entity rows that
                    // already existed before this data item.
                    sql = $@"UPDATE tt
                                SET
                                    {changes}  
                                FROM {destinationTable} as tt
                                JOIN {tempTableName} as ss
                                    ON tt.LinkField = ss.{linkField.SQL}";

                    databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                        databaseBuilder.GetCancellationToken(),
                        timeout: databaseBuilder.SqlCommandTimeoutTimeSpan);
                }

                // The anti-join inserts only link values that are not yet in the entity table, so
                // a value seen in an earlier data item is updated rather than duplicated.
                sql = $@"INSERT INTO {destinationTable} ({allColumns})
                            SELECT
                                {values}
                            FROM {tempTableName} as ss
                            LEFT JOIN {destinationTable} as tt
                                ON tt.LinkField = ss.{linkField.SQL}
                            WHERE tt.LinkField IS NULL;";

                databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                    databaseBuilder.GetCancellationToken(),
                    timeout: databaseBuilder.SqlCommandTimeoutTimeSpan);

                //Clean up.

                sql = $@"drop table {tempTableName}";

                // This command passes only a timeout, without the cancellation token given to the
                // other commands.
                databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                    commandTimeout: databaseBuilder.SqlCommandTimeoutTimeSpan);

                logs.Log(new("INFO", nameof(Dimension), factWatch.Elapsed.ToHHMMSS() + " taken to load data item '" + dataItem.name + "' into '" + Title + "' dimension."));
            }

            return hasLinkReferenceErrors;
        }

        /// <summary>
        /// Does nothing without a ParentDimension. For each parent data item, in position order,
        /// and each of its Dimension mappings that targets this dimension's ID, it inserts the
        /// distinct, trimmed, non-empty link values that the entity table does not yet hold.
        /// </summary>
        internal void PopulateEntityTableFromParentDimension(IDatabaseBuilder databaseBuilder, IDataItemViewManager viewManager) {
            if (ParentDimension == null) {
                return;
            }

            var destinationTable = databaseBuilder.QuotedBuildDatabaseName + ".." + QuotedEntityTableName;

            foreach (var dataItem in ParentDimension.DataItems.OrderBy(d => d.position)) {
                // When the data item has no filters the clause is an empty string; otherwise it is
                // prefixed with AND so it joins the WHERE condition.
                var linkFilter = dataItem.Filters.GetFilterClausesSql()
                                         .Map(sql => $"AND {sql}")
                                         .GetValueOrDefault(String.Empty);

                var sourceTable = viewManager.GetFullyQualifiedFromSource(dataItem);

                foreach (var mapping in dataItem.mappings.Where(p => p.Type.Equals("Dimension") && p.LinkID == ID)) {
                    var linkField = mapping.Identifier;
                    var linkTextField = $"cast(ltrim(rtrim(item.{linkField.SQL})) as nvarchar(255))";

                    string sql = $@"INSERT INTO {destinationTable} ([LinkField])
                                SELECT ss.{linkField.SQL}
                                FROM (
                                    SELECT DISTINCT {linkTextField} as {linkField.SQL}
                                    FROM {sourceTable} AS item
                                    WHERE isnull({linkTextField}, '') <> '' {linkFilter}
                                ) AS ss
                                WHERE NOT EXISTS(SELECT 1 FROM {destinationTable} AS tt WHERE tt.linkfield = ss.{linkField.SQL});";

                    databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                        databaseBuilder.GetCancellationToken(),
                        timeout: databaseBuilder.SqlCommandTimeoutTimeSpan,
                        parameters: dataItem.Filters.GetParameters());

                    // Called after every insert; the IF NOT EXISTS test in the index SQL means the
                    // index is created only once.
                    CreateLinkFieldIndex(databaseBuilder, databaseBuilder.SqlCommandTimeoutTimeSpan);
                }
            }
        }

        /// <summary>
        /// Same insert as PopulateEntityTableFromParentDimension, but it reads the stream's data
        /// items in their list order and does not sort by position.
        /// </summary>
        internal void PopulateEntityTableFromStream(Stream stream, IDatabaseBuilder databaseBuilder, IDataItemViewManager viewManager) {
            var destinationTable = databaseBuilder.QuotedBuildDatabaseName + ".." + QuotedEntityTableName;

            foreach (var dataItem in stream.DataItems) {
                var linkFilter = dataItem.Filters
                                         .GetFilterClausesSql()
                                         .Map(sql => $"AND {sql}")
                                         .GetValueOrDefault(String.Empty);

                var sourceTable = viewManager.GetFullyQualifiedFromSource(dataItem);

                foreach (var mapping in dataItem.mappings.Where(p => p.Type == "Dimension" && p.LinkID == ID)) {
                    var linkField = mapping.Identifier;
                    var linkTextField = $"cast(ltrim(rtrim(item.{linkField.SQL})) as nvarchar(255))";

                    string sql = $@"INSERT INTO {destinationTable} ([LinkField])
                                SELECT ss.{linkField.SQL}
                                FROM (
                                    SELECT DISTINCT {linkTextField} as {linkField.SQL}
                                    FROM {sourceTable} AS item
                                    WHERE isnull({linkTextField}, '') <> '' {linkFilter}
                                ) AS ss
                                WHERE NOT EXISTS(SELECT 1 FROM {destinationTable} AS tt WHERE tt.linkfield = ss.{linkField.SQL});";

                    databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql,
                        databaseBuilder.GetCancellationToken(),
                        timeout: databaseBuilder.SqlCommandTimeoutTimeSpan,
                        parameters: dataItem.Filters.GetParameters());

                    CreateLinkFieldIndex(databaseBuilder, databaseBuilder.SqlCommandTimeoutTimeSpan);
                }
            }
        }

        /// <summary>
        /// Creates the unique index Entity_{BuildID}_indx on LinkField if no index of that name
        /// appears in sysindexes. Once it exists, any insert of a duplicate link value fails, which
        /// is why every insert is guarded by NOT EXISTS or an anti-join. The compression setting
        /// comes from the database features, in lower case.
        /// </summary>
        private void CreateLinkFieldIndex(IDatabaseBuilder databaseBuilder, TimeSpan timeout) {
            var compressionType = databaseBuilder.DatabaseFeatures.DataCompressionTypeAncillaryTables.ToStringLower();
            string indexSql = 
                $@"IF NOT EXISTS(SELECT name FROM sysindexes WHERE name = 'Entity_{BuildID}_indx')
                   CREATE UNIQUE NONCLUSTERED INDEX Entity_{BuildID}_indx
                        ON Entity_{BuildID}(LinkField) with (sort_in_tempdb = on, data_compression = {compressionType})";

            databaseBuilder.BuildDbConnection.ExecuteSqlCommand(indexSql,
                databaseBuilder.GetCancellationToken(),
                timeout: timeout);
        }

        /// <summary>
        /// QuotedName is the key that AddUniqueBy deduplicates on; CastString is the expression
        /// read from the ranked subquery a when the temp table is filled.
        /// </summary>
        private struct ColumnDefinition {
            public Dorlavex.Database.Metadata.Property.DataType DataType { get; set; }
            public string QuotedName { get; set; }
            public string CastString { get; set; }
        }

        /// <summary>
        /// AddPropertiesFromChildren ignores children set to None or left unset and passes the
        /// other values on to the properties factory.
        /// </summary>
        public enum IncludeAsProperty
        {
            None = 0,
            Code,
            CodeAndFirstProperty,
            FirstProperty,
        }
    }
}
