/*
 * Wraps a user-written SQL query against a configured database so it can be previewed, have its
 * columns worked out, and be submitted for sync. GetSubmittableQuery is the hub: it applies
 * parameters and, for RealTime or ByKey processing, a high-water mark. GetFirstRows, GetHeaderRow,
 * GetAutomaticColumns and GetColumnDefaultTypes all start from that query. GetFirstRows wraps it
 * in a database-specific row limit and reads it through CreatePreviewDataTable, while the column
 * methods hand it to a column resolver. The remaining members hold incremental, high-water-mark
 * and snapshot settings and steer how the item is serialized to XML, including mapping older
 * property names onto current ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using ExcelDataReader;
using Shared.Extensions;
using Shared.Logging.Logger;
using Dorlavex.Sync.Client.ColumnInfoDetection;
using Dorlavex.Sync.Client.DataItems.DBExtraction;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution;

namespace Dorlavex.Sync.Client
{
    public class ODBCQueryDataItem : TabularDataItem, IHasDatabaseDetails, ICanBeIncremental, ICanBeRealTime, ICanHaveHwm, ICanBeSnapshot
    {
        /// <summary>
        /// Backing field for DatabaseProperties; the getter creates it on demand, so callers never
        /// see a null container.
        /// </summary>
        private DatabaseProperties _databaseProperties;
        /// <summary>
        /// May be filled from the older RealTimeHighWaterMarkColumnName the first time
        /// HighWaterMarkColumnName is read.
        /// </summary>
        private string _hwmColumnName;

        /// <summary>
        /// Used only by GetAutomaticColumns; GetHeaderRow builds a CascadingDbColumnResolver
        /// directly instead.
        /// </summary>
        private IDbColumnResolverProvider DbColumnResolverProvider { get; }

        /// <summary>
        /// Starts non-null so the older IncrementalDataColumnName setter can add to it without a
        /// null check.
        /// </summary>
        public List<string> IncrementalDataColumnNames { get; set; } = new List<string>();
        public List<HwmFilterDto> HwmFilters { get; set; } = new List<HwmFilterDto>();

        public ODBCQueryDataItem(IDbColumnResolverProvider dbColumnResolverProvider)
        {
            DbColumnResolverProvider = dbColumnResolverProvider;
        }

        /// <summary>
        /// Parameterless path, used by object initializers such as the one that creates
        /// ODBCTableDataItem children; it defaults to the cascading resolver provider.
        /// </summary>
        public ODBCQueryDataItem()
        {
            DbColumnResolverProvider = new CascadingDbColumnResolverProvider();
        }

        /// <summary>
        /// Database properties (connection string, database type, etc)
        /// </summary>
        public DatabaseProperties DatabaseProperties
        {
            get { return _databaseProperties ?? (_databaseProperties = new DatabaseProperties()); }
            set { _databaseProperties = value; }
        }

        /// <summary>
        /// The database type for this data item. Used to determine what DataItemTraits to create.
        /// </summary>
        public string DBType
        {
            // Only reads through DatabaseProperties, so the value can be null even though the
            // container never is.
            get { return DatabaseProperties.DatabaseType; }
        }

        /// <summary>
        /// The name of the column in the source data that we use to perform incremental pulls of the data into Dorlavex
        /// </summary>
        /// <remarks>
        /// Makes it easier to develop against by treating list of columns as a set rather than list
        /// Getter not defined as we only want this for backwards compatibility on deserialise not for usage
        /// </remarks>
        [SuppressMessage("ReSharper", "ValueParameterNotUsed")]
        public string IncrementalDataColumnName
        {
            // Always returns null, so reading this property never reports the column; only the
            // setter carries data, from older saved items.
            get => null;
            set
            {
                // Once the list has any entries, the older single value is ignored, so the list
                // wins over the older property.
                if (IncrementalDataColumnNames?.Count > 0) return;
                if (value == null)
                {
                    IncrementalProcessType = null;
                }
                else
                {
                    // For example, setting "ModifiedDate" on an item with an empty list gives
                    // process type "ByDate" and the list ["ModifiedDate"].
                    IncrementalProcessType = "ByDate";
                    IncrementalDataColumnNames.AddUnique(value);
                }
            }
        }

        /// <summary>
        /// Compared against the literals "ByDate", "RealTime" and "ByKey"; any other value,
        /// including null, applies no high-water mark.
        /// </summary>
        public string IncrementalProcessType { get; set; }

        /// <summary>
        /// A flag describing if the data item was dynamically created by URC, as will be the case for Access DSNs, or not, as would be the case for Custom Connections
        /// </summary>
        public bool IsFromDatabase { get; set; }

        /// <summary>
        /// Indicates whether to use incremental real time when running an incremental update with real time enabled
        /// </summary>
        public bool IsRealTime
        {
            get { return IncrementalProcessType == "RealTime"; }
        }

        /// <summary>
        /// Virtual so ODBCTableDataItem can build the query from a table name instead of storing
        /// one.
        /// </summary>
        public virtual string Query { get; set; }

        /// <summary>
        /// Older name for the high-water-mark column; the HighWaterMarkColumnName getter moves it
        /// into the current field.
        /// </summary>
        public string RealTimeHighWaterMarkColumnName { get; set; }

        public string HighWaterMarkColumnName
        {
            // The getter has a side effect: it moves the older value across if the current one is
            // empty, then clears the older one. For example, older "Id" with an empty current
            // value returns "Id" and leaves the older property null. If the current value is
            // already "Seq", "Id" is dropped.
            get
            {
                if (RealTimeHighWaterMarkColumnName != null && string.IsNullOrEmpty(_hwmColumnName))
                {
                    _hwmColumnName = RealTimeHighWaterMarkColumnName;
                }

                RealTimeHighWaterMarkColumnName = null;
                return _hwmColumnName;
            }
            set => _hwmColumnName = value;
        }

        /// <summary>
        /// Runtime-only value handed to HighWaterMarkApplier by GetSubmittableQuery; it is not
        /// saved with the item.
        /// </summary>
        [XmlIgnore]
        public string HighWaterMarkValue { get; set; }

        /// <summary>
        /// Leaves the HwmFilters element out of the XML when the list is empty.
        /// </summary>
        public bool ShouldSerializeHwmFilters()
        {
            return HwmFilters.Count > 0;
        }

        /// <summary>
        /// Snapshot period used for extracting Snowflake time-traveled tables and views.
        /// </summary>
        public string SnapshotPeriod { get; set; }

        /// <summary>
        /// The value of a snapshot cutoff time for end of day snapshots
        /// </summary>
        [XmlIgnore]
        public TimeSpan? SnapshotDayEnd { get; set; }

        /// <summary>
        /// The number of days to retain snapshot of data from Snowflake.
        /// </summary>
        public int? SnapshotRetentionDays { get; set; }

        /// <summary>
        /// Leaves the element out when no retention period is set.
        /// </summary>
        public bool ShouldSerializeSnapshotRetentionDays()
        {
            return SnapshotRetentionDays.HasValue;
        }

        /// <summary>
        /// TimeSpan? is marked XmlIgnore, so it is saved through this string as an XML duration.
        /// For example, 23:30 becomes "PT23H30M", and a null or empty string reads back as null.
        /// </summary>
        [XmlElement(DataType = "duration", ElementName = "SnapshotDayEnd")]
        public string SnapshotDayEndString
        {
            get
            {
                return SnapshotDayEnd.HasValue
                    ? XmlConvert.ToString(SnapshotDayEnd.Value)
                    : null;
            }
            set
            {
                SnapshotDayEnd = !string.IsNullOrEmpty(value)
                    ? XmlConvert.ToTimeSpan(value)
                    : default(TimeSpan?);
            }
        }

        /// <summary>
        /// Format of the data item for display in the UI
        /// </summary>
        public override string Title
        {
            get { return Utilities.GenerateTitle(DatabaseProperties, true); }
        }

        /// <summary>
        /// Get a list of the columns from the data base
        /// </summary>
        public async Task<List<Column>> GetAutomaticColumns(IParametersProvider parametersProvider, ILogger logger)
        {
            // Builds the output name only when Name is set; otherwise a generic message is logged.
            string itemDetails = Name == null
                                     ? "Getting automatic columns for item."
                                     : "Getting automatic columns for item '" + GetOutputName(parametersProvider) + "'.";
            logger.Debug(itemDetails);

            // A new resolver is created on each call for the current DBType and the
            // parameter-applied connection string. It resolves the submittable query, so any
            // high-water mark is already applied.
            var columns = await DbColumnResolverProvider.Create(DBType, DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider), logger)
                .Resolve(GetSubmittableQuery(parametersProvider));

            // Every problem ValidateColumns reports is fixed in place on the same list, so the
            // returned columns are the corrected ones.
            foreach (var invalid in ValidationHelpers.ValidateColumns(columns.Cast<IColumnContract>().ToList()))
            {
                Utilities.FixColumn(columns, invalid.Key, invalid.Value);
            }

            return columns;
        }

        public override ClientMetadataDto GetClientMetadata(IParametersProvider parametersProvider)
        {
            return new ClientMetadataDto
            {
                Type = ItemDtoConstants.SyncClientSql,
                DatabaseDriver = DatabaseProperties.Driver,
                DatabaseType = DatabaseProperties.DatabaseType,
                IsFromDatabase = IsFromDatabase
            };
        }

        public override List<List<string>> GetFirstRows(int numRows, ILogger logger, IParametersProvider parametersProvider)
        {
            var currentRow = new List<string>();
            // One row is kept back for the header. For example, numRows 20 gives TOP 19 on SQL
            // Server, and the header makes 20 rows in all.
            var wrappedInTopQueryString = WrapQueryInTop(numRows - 1, DBType, GetSubmittableQuery(parametersProvider));
            var rows = new List<List<string>>();

            string itemDetails = Name == null
                                     ? "Getting first rows for item."
                                     : "Getting first rows for item '" + GetOutputName(parametersProvider) + "'.";
            logger.Debug(itemDetails);

            try
            {
                // ConnectionForDatabase chooses the connection class from DBType; the using block
                // closes it even if preview fails.
                using (var databaseConnection = DBType.ConnectionForDatabase(DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider)))
                {
                    logger.Debug("Connecting to {0}.", DBType);
                    databaseConnection.Open();
                    var table = CreatePreviewDataTable(databaseConnection, wrappedInTopQueryString, parametersProvider, logger);

                    var list = table.AsEnumerable().ToList();

                    // The header fills the initial currentRow list; AddRow then makes a new list
                    // for each data row, so the header is not overwritten.
                    AddHeaderRow(currentRow, rows, table);
                    AddRow(currentRow, rows, list);
                }
                return rows;
            }
            catch (Exception ex)
            {
                throw new Exception("Error generating rows from the database for ODBCDataItem [" + DatabaseProperties.DatabaseName + "].", ex);
            }
        }

        /// <summary>
        /// Get the name of the columns in the source database.
        /// </summary>
        /// <returns>The column names.</returns>
        public override List<string> GetHeaderRow(ILogger logger, IParametersProvider parametersProvider)
        {
            try
            {
                var columns = new List<string>();
                // Returns null, not an empty list, when no connection string is stored; this
                // checks the raw string, not the parameter-applied one.
                if (string.IsNullOrWhiteSpace(DatabaseProperties.ConnectionString))
                {
                    return null;
                }
                string itemDetails = Name == null
                                         ? "Getting header row for item."
                                         : "Getting header row for item '" + GetOutputName(parametersProvider) + "'.";
                logger.Debug(itemDetails);

                var resolver = new CascadingDbColumnResolver(DBType, DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider), logger);
                // Blocks on the asynchronous resolve; any failure surfaces here and is wrapped by
                // the catch below.
                var codeColumns = resolver.Resolve(GetSubmittableQuery(parametersProvider)).Result;

                foreach (var column in codeColumns)
                {
                    columns.Add(column.Name);
                }
                return columns;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to extract header row from the database for ODBCDataItem [" + DatabaseProperties.DatabaseName + "].", ex);
            }
        }

        public override string GetOutputName(IParametersProvider parametersProvider)
        {
            // Characters invalid in file names and single quotes are removed before parameters are
            // applied to the name.
            return ApplyParameters(parametersProvider, Name.WithoutInvalidFileNameChars().Replace("'", ""));
        }

        /// <summary>
        /// The sync data types of the query's columns, as the resolver for this database works them out.
        /// </summary>
        public override List<string> GetColumnDefaultTypes(ILogger logger, IParametersProvider parametersProvider)
        {
            // Blocks on GetAutomaticColumns and returns one type per resolved column, in the
            // resolver's order.
            return GetAutomaticColumns(parametersProvider, logger).Result.Select(column => column.Type).ToList();
        }

        public string GetSubmittableQuery(IParametersProvider parametersProvider)
        {
            if (IsFromDatabase) return Query; //Need to not apply parameters here as %% used by some custom ODBC connection strings

            var appliedParametersQuery = parametersProvider.ApplyParameters(Query, false);

            // Both RealTime and ByKey get the high-water mark, using the column from
            // HighWaterMarkColumnName, which may move the older value across first.
            if (IncrementalProcessType == "RealTime" || IncrementalProcessType == "ByKey")
            {
                var dbConn = DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider);
                return new HighWaterMarkApplier(new ClientQuoteIdentifier())
                    .ApplyHighWaterMark(appliedParametersQuery, HighWaterMarkValue,
                        HighWaterMarkColumnName, DBType, dbConn);
            }
            // Any other process type that still contains a high-water-mark placeholder is rejected
            // rather than sent with the placeholder unreplaced.
            if (appliedParametersQuery.Contains("{{_HWM_}}") ||
                appliedParametersQuery.Contains("{{_HWM_VALUE_}}") ||
                appliedParametersQuery.Contains("{{_HWM_VALUE_RAW_}}"))
            {
                throw new NotSupportedException("High water mark only supported in Incremental By Key syncs");
            }
            return appliedParametersQuery;
        }

        /// <summary>
        /// Writes the older single-column property only for ByDate items with exactly one column.
        /// </summary>
        public bool ShouldSerializeIncrementalDataColumnName()
        {
            return IncrementalProcessType == "ByDate" && IncrementalDataColumnNames?.Count == 1;
        }

        /// <summary>
        /// Validation: For this Data Item to be valid, we must have a non-empty connection string
        /// </summary>
        public override (bool isValid, string errorMessage) Validate(IParametersProvider parametersProvider)
        {
            // Unlike GetHeaderRow, this checks the connection string after parameters are applied.
            if (string.IsNullOrWhiteSpace(DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider)))
            {
                return (false, "No connection string provided.");
            }

            return (true, null);
        }

        internal override ItemDto AsDorlavexSyncModelsItem(IParametersProvider parametersProvider)
        {
            var item = base.AsDorlavexSyncModelsItem(parametersProvider);
            // The high-water-mark column is sent only for the same two process types that
            // GetSubmittableQuery applies it to.
            if (IncrementalProcessType == "ByKey" || IncrementalProcessType == "RealTime")
            {
                item.HwmColumn = HighWaterMarkColumnName;
            }

            return item;
        }

        private static void AddHeaderRow(List<string> currentRow, List<List<string>> rows, DataTable sqlTable)
        {
            foreach (DataColumn column in sqlTable.Columns)
            {
                currentRow.Add(column.ColumnName);
            }

            rows.Add(currentRow);
        }

        private static void AddRow(List<string> currentRow, List<List<string>> rows, List<DataRow> list)
        {
            foreach (var dataRow in list)
            {
                currentRow = new List<string>();
                var objects = dataRow.ItemArray;
                foreach (var value in objects)
                {
                    // Each value is turned into text; a database null shows as an empty string
                    // because DBNull.ToString returns "".
                    currentRow.Add(value.ToString());
                }

                rows.Add(currentRow);
            }
        }

        /// <summary>
        /// For example, with n = 19 and query Q, SQL Server gets "SELECT TOP 19 * FROM (Q)a". The
        /// alias "a" names the derived table. Other database types get Q unchanged and are limited
        /// by CreatePreviewDataTable instead.
        /// </summary>
        private static string WrapQueryInTop(int numberOfRowsReturned, string dbType, string query)
        {
            //we need to dynamically create the query string because only the first parameter of a parametized query can be a sql keyword

            switch (dbType)
            {
                case (DatabaseTypes.SQLServer): return $"SELECT TOP {numberOfRowsReturned} * FROM ({query})a";
                case (DatabaseTypes.MySQL): return $"SELECT * FROM ({query})a LIMIT {numberOfRowsReturned}";
                case (DatabaseTypes.Oracle): return $"SELECT * FROM ({query})a WHERE ROWNUM <= {numberOfRowsReturned}";
                default: return query;
            }
        }

        /// <summary>
        /// GetFirstRows passes no maxRows, so the fallback and unlisted database types read at most
        /// 20 rows whatever numRows was.
        /// </summary>
        private DataTable CreatePreviewDataTable(System.Data.Common.DbConnection databaseConnection, string wrappedInTopQuery, IParametersProvider parametersProvider, ILogger logger, int maxRows = 20)
        {
            string itemDetails = Name == null
                                     ? "Creating preview table for item."
                                     : "Creating preview table for item '" + GetOutputName(parametersProvider) + "'.";
            logger.Debug(itemDetails);

            try
            {
                // The three listed types are already limited in SQL. Every other type runs the
                // unwrapped query through RowLimitedDataTable.
                if (DBType != DatabaseTypes.SQLServer && DBType != DatabaseTypes.MySQL && DBType != DatabaseTypes.Oracle)
                {
                    return databaseConnection.RowLimitedDataTable(wrappedInTopQuery, maxRows: maxRows);
                }
                return databaseConnection.DataTable(wrappedInTopQuery);
            }
            catch (Exception)
            {
                // If the wrapped query fails for any reason, the plain submittable query is
                // retried with a reader-side row limit; the first exception is discarded.
                try
                {
                    return databaseConnection.RowLimitedDataTable(GetSubmittableQuery(parametersProvider), maxRows: maxRows);
                }
                catch (Exception ex)
                {
                    // Raised only when both attempts fail; the inner exception is the one from the
                    // second attempt.
                    throw new Exception("Unable to preview results for database for [" + DatabaseProperties.DatabaseName + "].", ex);
                }
            }
        }
    }
}
