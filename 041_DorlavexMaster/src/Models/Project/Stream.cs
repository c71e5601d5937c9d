/*
 * Models one project stream, deserialised from JSON, and builds the SQL that loads each of its
 * data items' source views into the stream's fact table. Map walks the chosen data items in id
 * order. For each one it builds two parallel lists of target columns and SQL value expressions
 * (date, periods, branches, scalars, properties) plus join clauses, and passes them to a load
 * strategy from StreamLoadStrategy, which runs the insert. Both lists must grow in step so that
 * each column lines up with its value. Static helpers build column lists and CASE expressions that
 * copy finance rows into trial balance and retained earnings data, and insert or delete fact rows
 * directly.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings;
using Dorlavex.Master.Models.Project.StreamLoad;
using Dorlavex.Master.RealTime;
using Shared.Extensions;
using Shared.Logging.Destination;
using Shared.Sql.Connection;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using static Shared.Constants;

namespace Dorlavex.Master.Models.Project
{
    public class Stream : ILockable, ITitledDesignElement
    {
        [JsonProperty("bfpMetadata")]
        public BfpMetadata BfpMetadata { get; set; }

        [JsonProperty("globalId")]
        public Guid? GlobalID { get; set; }

        /// <summary>
        /// True only when the stream has data items and either one of them maps directly to a child
        /// dimension or the stream carries BFP metadata.
        /// </summary>
        public virtual bool HasBudgetDataItems => DataItems.Any() && (HasAnyDataItemMappedDirectlyToAChildDimension || IsBFStream);

        [JsonIgnore]
        public bool HasAnyDataItemMappedDirectlyToAChildDimension => DataItems.Any(dataItem => dataItem.IsMappedToAChildDimension);

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("isBalance")]
        public bool IsBalance { get; set; }

        [JsonProperty("isStatistical")]
        public bool IsStatistical { get; set; }

        [JsonProperty("isStatisticalVariance")]
        public bool IsStatisticalVariance { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Reset to an empty list after deserialisation if the JSON held null, so members that call
        /// DataItems.Any() can rely on a list.
        /// </summary>
        [JsonProperty("streamDataItems")]
        public virtual List<DataItems> DataItems { get; set; } = new List<DataItems>();

        [JsonProperty("dateField")]
        public string DateField { get; set; } = "Moment";

        /// <summary>
        /// A stream counts as BFP exactly when BfpMetadata is present; Map skips the
        /// child-dimension warning for such streams.
        /// </summary>
        internal bool IsBFStream => BfpMetadata != null;

        [OnDeserialized]
        public void FixUpConstruction(StreamingContext context)
        {
            // A JSON null for streamDataItems overrides the initialiser, so without this check
            // DataItems.Any() and the Map loop would throw.
            if (DataItems == null)
            {
                DataItems = new List<DataItems>();
            }
        }

        /// <summary>
        /// Not serialised; Map writes it as the literal value of the [StreamsID] column for every
        /// row it inserts.
        /// </summary>
        [JsonIgnore]
        public int BuildID { get; set; }
        /// <summary>
        /// Non-balance streams use the rolling history range they are given; balance streams ignore
        /// it and use DefaultTransactionDateRange.
        /// </summary>
        public DateRange GetTransactionDateRange(DateRange rollingHistoryDateRange)
        {
            if (!IsBalance)
            {
                return rollingHistoryDateRange;
            }

            return DefaultTransactionDateRange;
        }

        internal bool Map(Project project, IDatabaseBuilder databaseBuilder, IBuildLogger logs, IDataItemViewManager viewManager, IDataItemErrorReporter dataItemErrorReporter)
        {
            return Map(project, DataItems, databaseBuilder, logs, viewManager, dataItemErrorReporter);
        }

        /// <summary>
        /// Loads a single data item for a real-time request. A logger that discards entries keeps
        /// per-item progress messages out of the build log.
        /// </summary>
        internal virtual bool MapRealTime(Project project, DataItems dataItem, IDatabaseBuilder databaseBuilder, StreamDataBuildRequest realTimeBuildRequest, IDataItemViewManager viewManager, IDataItemErrorReporter dataItemErrorReporter)
        {
            var emptyLogger = new Logger(new DoNothingLogDestination());
            return Map(project, new List<DataItems> { dataItem }, databaseBuilder, emptyLogger, viewManager, dataItemErrorReporter, realTimeBuildRequest);
        }

        /// <summary>
        /// Builds a datediff from the fixed reference date. For example, ("mm", "TxDate", 120)
        /// gives datediff(mm, '2001-01-01 00:00', convert(datetime, item.TxDate, 120)), so a row
        /// dated 2001-03-15 gets 2. useItemPrefix is false when the column is an expression such as
        /// getdate().
        /// </summary>
        private string ConvertDate(string dateType, string dateColumn, int? dateFormat, bool useItemPrefix = true)
        {
            return $"datediff({dateType}, '2001-01-01 00:00', convert(datetime, {(useItemPrefix ? $"item.{dateColumn}" : dateColumn)}, {dateFormat}))";
        }

        /// <summary>
        /// Returns the ID of the Entity_2 row whose LinkField is 'Equity'. If there is no such row
        /// it inserts one and reads back its identity, so repeated calls reuse the same row.
        /// </summary>
        internal static int GetEquityID(IWrappedDBConnection buildDbConnection)
        {
            var id = buildDbConnection.ExecuteScalar("select [ID] from dbo.[Entity_2] where [LinkField] = 'Equity'");
            if (id == null)
            {
                id = buildDbConnection.Integer("insert into dbo.[Entity_2] ([LinkField]) Values ('Equity'); select convert(int, @@identity);");
            }

            return (int)id;
        }

        /// <summary>
        /// Runs a single INSERT ... SELECT. The hint sits between the table name and the column
        /// list, for example WITH (TABLOCK). columnNames and sourceColumns must be in the same
        /// order, and the filter's SQL parameters travel with the command.
        /// </summary>
        internal static void CopyIntoQuanta(
            string quotedTableName, string hint, IEnumerable<string> columnNames, IEnumerable<string> sourceColumns, IEnumerable<string> joins, 
            IWrappedDBConnection dbConnection, string quotedSourceName, string itemAlias, AndFilterClauses whereClause, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var query = $"insert into {quotedTableName} {hint} ({string.Join(", ", columnNames)}) select {string.Join(", ", sourceColumns)} from {quotedSourceName} as {itemAlias} {string.Join(" ", joins)} {whereClause.ToStringPrefix("WHERE")}";

            dbConnection.ExecuteSqlCommand(query, cancellationToken, timeout, parameters: whereClause.GetSqlParameters());
        }
        
        /// <summary>
        /// Removes the stream's QuantaB rows whose Moment is in the half-open range from the start
        /// (inclusive) to the end (exclusive), so a reload of that window can insert fresh rows.
        /// </summary>
        internal static void DeleteFromQuantaB(IWrappedDBConnection dbConnection, int streamID, DateTime earliestPeriodStartDateTime, DateTime latestPeriodEndDateTime, CancellationToken cancellationToken)
        {
            var parameters = new[]
            {
                new SqlParameter("streamid", streamID),
                new SqlParameter("earliestperiodstartdate", earliestPeriodStartDateTime),
                new SqlParameter("latestperiodenddate", latestPeriodEndDateTime)
            };

            var deleteQuery = @"delete from [QuantaB]
                                    where [StreamsID] = @streamid and
                                        [Moment] >= @earliestperiodstartdate and
                                        ([Moment] < @latestperiodenddate)
                                    ";

            dbConnection.ExecuteSqlCommand(deleteQuery, cancellationToken, parameters: parameters);
        }

        /// <summary>
        /// Shared loader behind Map and MapRealTime. It builds the per-item column and value lists,
        /// hands them to the item load strategy, and then lets the stream strategy process the
        /// whole stream once every item is loaded.
        /// </summary>
        private bool Map(Project project, IEnumerable<DataItems> dataItems, IDatabaseBuilder databaseBuilder, IBuildLogger logs, IDataItemViewManager viewManager, IDataItemErrorReporter dataItemErrorReporter, StreamDataBuildRequest realTimeBuildRequest = null)
        {
            bool errors = false;
            var stopwatch = Stopwatch.StartNew();

            // If any measure calculation uses trans or count functions, every data item is loaded.
            // Otherwise only items with at least one Measure mapping are loaded.
            var anyFunctionsPresent = project.Measures.Any(m => !string.IsNullOrEmpty(m.Calculation) && CalculationHasFunctionPresent(m.Calculation));
            var loadStrategy = StreamLoadStrategy.GetStrategy(databaseBuilder, this, realTimeBuildRequest);

            foreach (var dataItem in dataItems.Where(x => anyFunctionsPresent || x.mappings.Any(y => y.Type == "Measure")).OrderBy(x => x.id))
            {
                var sourceTable = viewManager.GetFullyQualifiedFromSource(dataItem);

                // errors takes whatever ReportAndExclude returns for this data item.
                errors = dataItemErrorReporter.ReportAndExclude(dataItem);
                stopwatch.Restart();

                //Start loading view into streams
                logs.Log(new LogEntry("INFO", "Stream", $"'{dataItem.name}' data item is being loaded into '{Title}' stream."));

                // Every row starts with the stream's BuildID in [StreamsID]. Each later Add to
                // insertColumns has a matching Add to insertValues.
                var insertColumns = new List<string> { "[StreamsID]" };
                var insertValues = new List<string> { BuildID.ToString() };

                var joins = new List<string>();

                var customDateFormatCodeTruthyExpression = dataItem.mappings.Where(x => x.Type == "DateField");
                var canUseItemPrefix = true;
                string specifiedDate = "";

                // Used for every convert() in this item unless its DateField mapping supplies its
                // own DateFormatCode.
                int? dateFormat = Conversion.DEFAULT_DATE_FORMAT_CODE;
                //setup date of build
                if (customDateFormatCodeTruthyExpression.Count() == 0)
                {
                    // Used to deal with the scenario where the periods get added when no date field mapped
                    specifiedDate = "getdate()";
                    // getdate() is a function, not a source column, so the period expressions
                    // below must not put "item." in front of it.
                    canUseItemPrefix = false;
                    insertColumns.Add("[Moment]");
                    insertValues.Add($"convert(datetime, {specifiedDate}, {dateFormat})");
                }

                foreach (var getDateCodesForMoments in customDateFormatCodeTruthyExpression)
                {
                    // Each pass takes the first DateField mapping, so specifiedDate and dateFormat
                    // come from that mapping.
                    var selectedDateMapping = dataItem.mappings.Where(x => x.Type.Equals("DateField")).FirstOrDefault();

                    dateFormat = selectedDateMapping.DateFormatCode ?? dateFormat;
                    insertColumns.Add("[Moment]");
                    specifiedDate = selectedDateMapping.Identifier.SQL;
                    insertValues.Add($"convert(datetime, {(canUseItemPrefix ? "item." : "")}{specifiedDate}, {dateFormat})");
                }

                // Static date check prior to period checks to avoid period check conversion errors
                var checkDateQuery = $"select top 1 1 from {sourceTable} as a";
                // An empty source has no dates to check, so the conversion test runs only when at
                // least one row exists.
                var check = databaseBuilder.BuildDbConnection.DataTable(checkDateQuery, databaseBuilder.SqlCommandTimeoutTimeSpan);
                if (check.Rows.Count > 0)
                {
                    // At this point the last value is the Moment convert() expression. Putting
                    // TRY_ in front turns it into TRY_convert, which yields NULL instead of an
                    // error, and the check reads one row of the source.
                    var testDateConversionQuery = "SELECT TOP 1 CASE WHEN TRY_" + insertValues.Last() + " is NULL then '' else 'Valid Conversion' end FROM " + sourceTable + " as item";
                    var collect = databaseBuilder.BuildDbConnection.StringOrDefault(testDateConversionQuery, databaseBuilder.SqlCommandTimeoutTimeSpan);
                    if (string.IsNullOrEmpty(collect))
                    {
                        var errorInfo = "";
                        // The error text names the supported format for dateFormat when
                        // Project.SupportedDateTimeFormats knows it, and says "unknown" otherwise.
                        var isValidKnownDateFormat = dateFormat.HasValue && Project.SupportedDateTimeFormats.TryGetValue((DateTimeStyle)dateFormat.Value, out errorInfo);
                        errorInfo = isValidKnownDateFormat ? errorInfo : "unknown";
                        throw new Exception("Unable to convert date format - " + errorInfo + ". Please check the source date and try again.");
                    }
                }

                // Year, Month and Day are stored as period counts from the reference date. Any
                // other period type is looked up in the Period table.
                foreach (var period in project.Periods)
                {
                    switch (period.name)
                    {
                        case "Year":
                            insertColumns.Add("[Period_Year]");
                            insertValues.Add(ConvertDate("yy", specifiedDate, dateFormat, canUseItemPrefix));
                            break;
                        case "Month":
                            insertColumns.Add("[Period_Month]");
                            insertValues.Add(ConvertDate("mm", specifiedDate, dateFormat, canUseItemPrefix));
                            break;
                        case "Day":
                            insertColumns.Add("[Period_Day]");
                            insertValues.Add(ConvertDate("dd", specifiedDate, dateFormat, canUseItemPrefix));
                            break;
                        default:
                            insertColumns.Add($"[Period_{period.id}]");                            
                            // Finds the Period of this type whose day range holds the row date.
                            // EndAt+1 converted to date is an exclusive bound, so a period ending
                            // on 31 January still matches times late on that day. Rows that match
                            // no period get 0.
                            insertValues.Add(string.Format("isnull((select id from Period where PeriodTypeid = {0} and convert(datetime, {1}, {2}) >= convert(date, StartAt) and convert(datetime, {1}, {2}) < (convert(date, EndAt+1 )) ), 0)", period.id, canUseItemPrefix ? "item." + specifiedDate : specifiedDate, dateFormat));
                            break;
                    }
                }

                //get branch mappings
                foreach (var dimension in project.Dimensions.OrderBy(x => x.Position))
                {
                    // This branch runs when the dimension is not a parent, or when the item does
                    // not map the dimension's ParentID. Such a dimension is resolved by joining
                    // its own entity table.
                    if (!dimension.IsParent || !dataItem.mappings.Where(x => x.Type == "Dimension" && x.LinkID == dimension.ParentID).Any())
                    {
                        if (dataItem.mappings.Any(y => y.LinkID == dimension.ID && y.Type == "Dimension"))
                        {
                            insertColumns.Add($"[Branch_{dimension.BuildID}]");
                            // The left join keeps source rows whose value has no entity; isnull
                            // then stores 0 for them.
                            insertValues.Add($"isnull(e{dimension.BuildID}.id, 0)");
                            var dimensionMapping = dataItem.mappings.FirstOrDefault(x => x.LinkID == dimension.ID && x.Type.Equals("Dimension"));
                            // Entity LinkField is matched against the source column cast to
                            // nvarchar(255), so numeric and text keys compare as text.
                            joins.Add($"left join Entity_{dimension.BuildID} e{dimension.BuildID} on e{dimension.BuildID}.[LinkField] = CAST(item.{dimensionMapping.Identifier.SQL} as NVARCHAR(255))");
                        }
                    }
                    else if (dataItem.mappings.Any(y => y.LinkID == dimension.ID && y.Type == "Dimension") || dataItem.mappings.Any(y => y.LinkID == dimension.ParentID && y.Type == "Dimension"))
                    {
                        // Reached when the item maps the dimension's ParentID. The group value is
                        // read from the parent's entity row, through the e{parent BuildID} alias
                        // joined in the first branch.
                        var parentDimension = project.Dimensions.Where(x => x.ID == dimension.ParentID).FirstOrDefault();
                        if (parentDimension.DataItems.SelectMany(x => x.mappings).Any(p => p.LinkID == dimension.ID && p.Type == "Dimension")
                            || dimension.DataItems.Any(x => x.mappings.Any(y => y.Type == "Dimension" && y.LinkID == dimension.ID))
                            )
                        {
                            insertColumns.Add($"[Branch_{dimension.BuildID}]");
                            insertValues.Add($"isnull(e{parentDimension.BuildID}.Grp_{dimension.BuildID}, 0)");
                        }
                    }
                }

                //Build part of the insert query to put in scalars
                foreach (var scalarMap in dataItem.mappings.Where(p => p.Type == "Measure"))
                {
                    var scalar = project.Measures.Where(x => x.ID == scalarMap.LinkID).FirstOrDefault();
                    // Tries float first, then money, then 0. For example '1,234.50' fails the
                    // float conversion but converts through money to 1234.5, while 'abc' becomes
                    // 0.
                    insertValues.Add($"isnull(try_convert(float, item.{scalarMap.Identifier.SQL}), convert(float, isnull(try_convert(money, item.{scalarMap.Identifier.SQL}), 0)))");
                    insertColumns.Add($"[Scalar_{scalar.BuildID}]");
                }

                //Build part of the insert query to put in property columns
                foreach (var propertyMap in dataItem.mappings.Where(p => p.Type == "Property"))
                {
                    var property = project.Properties.Where(x => x.ID == propertyMap.LinkID).FirstOrDefault();

                    // Text properties are cast to nvarchar(255); other types take the mapped SQL
                    // as it stands.
                    insertColumns.Add($"[TranCat_{property.BuildID}]");
                    if (property.PropType == Dorlavex.Database.Metadata.Property.DataType.Text)
                    {
                        insertValues.Add($"cast(item.{propertyMap.Identifier.SQL} as nvarchar({255}))");
                    }
                    else
                    {
                        insertValues.Add(propertyMap.Identifier.SQL);
                    }
                }

                if (!IsBFStream && dataItem.IsMappedToAChildDimension)
                {
                    // Pairs each Dimension mapping of the item with its project dimension, keeping
                    // only dimensions whose IsParent is false.
                    var mappingsToChildDimensions = from mapping in dataItem.mappings
                                                    where mapping.Type == "Dimension"
                                                    join dimension in project.Dimensions on mapping.LinkID equals dimension.ID
                                                    select new { Mapping = mapping, Dimension = dimension } into x
                                                    where !x.Dimension.IsParent
                                                    select new { x.Mapping, x.Dimension };

                    // Warns when the item maps both a dimension and a child dimension whose
                    // ParentID is that dimension. The load still goes ahead.
                    if (dataItem.mappings.Where(x => x.Type == "Dimension")
                                         .Any(x => project.Dimensions.Where(y => y.ID == x.LinkID && y.IsParent).Any()
                                            && mappingsToChildDimensions.Select(mc => mc.Dimension).Any(d => d.ParentID == x.LinkID)))
                    {
                        logs.Log(new LogEntry("WARNING", "Stream", $"'{dataItem.name}' data item contains mappings to a dimension and one or more of its groups."));
                    }
                }

                var loadContext = loadStrategy.GetStreamItemLoadStrategy(databaseBuilder, this, dataItem, realTimeBuildRequest);
                // In real time the insert runs on the request's transactional target connection;
                // otherwise it runs on the build connection.
                loadContext.LoadItem(
                    insertColumns,
                    insertValues,
                    joins,
                    databaseBuilder,
                    realTimeBuildRequest?.TargetDatabaseConnectionWithTransaction ?? databaseBuilder.BuildDbConnection,
                    this,
                    sourceTable,
                    dataItem);

                // Real-time loads skip timing entries, matching the discarding logger they use.
                if (realTimeBuildRequest == null)
                {
                    logs.Log(new LogEntry("INFO", "Stream", $"{stopwatch.Elapsed.ToHHMMSS()} taken to load data item '{dataItem.name}' into '{Title}' stream."));
                }
            }

            stopwatch.Restart();

            // Runs once after all items load, with the stopwatch restarted so the finance timing
            // below covers only this step.
            loadStrategy.ProcessStream(databaseBuilder, this);
            if (databaseBuilder.IsFinanceDatabase && Name == "Balance Sheet" && realTimeBuildRequest == null)
            {  
                logs.Log(new LogEntry("INFO", "Stream", $"{stopwatch.Elapsed.ToHHMMSS()} taken to insert Finance stream data."));
            }

            return errors;
        }

        /// <summary>
        /// True only for streams named "Balance Sheet" or "Profit and Loss".
        /// </summary>
        internal bool RequiresFinancialDatabaseLoadOptimisation()
        {
            switch (Name)
            {
                case "Balance Sheet":
                case "Profit and Loss":
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Log sink that drops every entry; used by MapRealTime.
        /// </summary>
        public class DoNothingLogDestination : ILogDestination<LogEntry>
        {
            public void Save(LogEntry logEntry)
            {
            }

            public void SaveAll(ICollection<LogEntry> logEntries)
            {
            }
        }

        /// <summary>
        /// Pre-joined SQL column lists. TransactionPropertyFullString is either empty or ends in ",
        /// ", so it can sit directly in front of PeriodList.
        /// </summary>
        internal record CommonFields(string PeriodList, string ScalarList, string TransactionPropertyFullString, string CommaSeparatedBranchIdentifiers);

        internal record RetainedEarningsFields(string PeriodList, string ScalarList, string CommaSeparatedBranchIdentifiers, string CommaSeparatedBranchValuesForRetainedEarnings);
        /// <summary>
        /// Copies rows from the source table into the target table, relabelled with the "Trial
        /// Balance" stream's BuildID. Nothing happens when the EtlExcludeTrialBalance feature is
        /// set. Single throws unless exactly one stream has that name.
        /// </summary>
        internal static void UpdateTrialBalance(IDatabaseBuilder databaseBuilder, string quotedSourceTable, string quotedTargetTable, CommonFields fields, string whereClause, IWrappedDBConnection buildDbConnection)
        {
            if (databaseBuilder.DatabaseFeatures.EtlExcludeTrialBalance)
            {
                return;
            }

            var trialBalanceStreamBuildID = databaseBuilder.Project.Streams.Single(x => x.Name == "Trial Balance").BuildID;

            // The column lists are the same on the insert side and the select side, so columns
            // copy one to one.
            var insertScalarQuery = $"insert into [{databaseBuilder.BuildDatabaseName}].." + quotedTargetTable + " WITH (TABLOCK) ( [StreamsID], [Moment], " + $"{fields.TransactionPropertyFullString} {fields.PeriodList}, {fields.CommaSeparatedBranchIdentifiers}, {fields.ScalarList})" +
                                $" select {trialBalanceStreamBuildID}, Moment, {fields.TransactionPropertyFullString} {fields.PeriodList}, {fields.CommaSeparatedBranchIdentifiers}, {fields.ScalarList}" + " from dbo." + quotedSourceTable + $" {whereClause}";

            buildDbConnection.ExecuteSqlCommand(insertScalarQuery, databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan);
        }

        /// <summary>
        /// Like UpdateTrialBalance, but rows are relabelled to the "Balance Sheet" stream, and
        /// branch columns receive the CASE expressions from GetRetainedEarningsFields instead of
        /// their own values.
        /// </summary>
        internal static void UpdateRetainedEarnings(IDatabaseBuilder databaseBuilder, string quotedSourceTable, string quotedTargetTable, RetainedEarningsFields fields, string whereClause, IWrappedDBConnection buildDbConnection)
        {
            var balanceSheetStreamBuildID = databaseBuilder.Project.Streams.Single(x => x.Name == "Balance Sheet").BuildID;

            var insertScalarQuery = $"insert into [{databaseBuilder.BuildDatabaseName}].." + quotedTargetTable + " WITH (TABLOCK) ( [StreamsID], [Moment],  " + $"{fields.PeriodList}, {fields.CommaSeparatedBranchIdentifiers}, {fields.ScalarList})" +
                                        $" select {balanceSheetStreamBuildID}, [Moment], {fields.PeriodList}, {fields.CommaSeparatedBranchValuesForRetainedEarnings}, {fields.ScalarList} from dbo." + quotedSourceTable + $" {whereClause}";


            buildDbConnection.ExecuteSqlCommand(insertScalarQuery, databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan);
        }

        /// <summary>
        /// Builds the column lists in project order: periods named as in Map, scalar columns for
        /// measures whose IsScalar is false, and properties sorted by Position. Branch columns come
        /// from the utility's ordered pairs for the given record.
        /// </summary>
        internal static CommonFields GetCommonFields(Project project, RetainedEarningsBranchEntityRecord record)
        {
            List<Identifier> periodNames = new();

            foreach (Period period in project.Periods)
            {
                switch (period.name)
                {
                    case "Year":
                        periodNames.Add((Identifier)"Period_Year");
                        break;
                    case "Month":
                        periodNames.Add((Identifier)"Period_Month");
                        break;
                    case "Day":
                        periodNames.Add((Identifier)"Period_Day");
                        break;
                    default:
                        periodNames.Add((Identifier)$"Period_{period.id}");
                        break;
                }
            }

            var scalarColumnNames = project.Measures
                .Where(s => s.IsScalar == false)
                .Select(s => Identifier.Create($"Scalar_{s.BuildID}").Value)
                .ToList();

            var transactionCategoryNames = project.Properties
                .OrderBy(p => p.Position)
                .Select(p => Identifier.Create($"TranCat_{p.BuildID}").Value)
                .ToList();

            // With no properties the string is empty; otherwise it keeps a trailing comma for the
            // next list.
            var transactionCategoryColumns = transactionCategoryNames.Count > 0
                ? $"{string.Join(", ", transactionCategoryNames)}, "
                : string.Empty;

            var commonDateFields = string.Join(", ", periodNames);
            var commonNumericFields = string.Join(", ", scalarColumnNames);

            var branchValues = QueryGenerationUtilities.GetRetainedEarningsOrderedBranchValuePairs(record, project.Dimensions);

            var commaSeparatedBranchIdentifiers = string.Join(", ", branchValues.Select(x => x.Key));


            return new CommonFields(commonDateFields, commonNumericFields, transactionCategoryColumns, commaSeparatedBranchIdentifiers);
        }

        /// <summary>
        /// Uses the first record as the template for column order and branch layout;
        /// records.First() throws when there are none.
        /// </summary>
        internal static RetainedEarningsFields GetRetainedEarningsFields(Project project, RetainedEarningsBranchEntityRecords records)
        {
            var exampleRecord = records.First();
            var (periodList, scalarList, _, commaSeparatedBranchIdentifiers) = GetCommonFields(project, exampleRecord);

            var branchRelationships = QueryGenerationUtilities.GetRetainedEarningsOrderedBranchValuePairs(exampleRecord, project.Dimensions);

            var mappedBranch = $"[Branch_{exampleRecord.BranchId.GetValueOrDefault(0)}]";

            // Builds one value per branch column in the same order as
            // commaSeparatedBranchIdentifiers. If the template record has no BranchId, every
            // column keeps its pair's own value.
            var commaSeparatedBranchValuesForRetainedEarnings = string.Join(", ", branchRelationships.Select(kv =>
            {
                var fallback = kv.Value;
                var branchIdentifier = kv.Key.ToString();
                if (!exampleRecord.BranchId.HasValue)
                {
                    return fallback;
                }

                // [Branch_1] is mapped through the CASE on the record's branch column to each
                // record's retained earnings entity.
                if(branchIdentifier == "[Branch_1]")
                {
                    return GetBranchEntityCaseSql(mappedBranch, records, true);
                }

                // The record's own branch column is mapped to the entity IDs; every other branch
                // keeps its pair's value.
                return branchIdentifier == mappedBranch
                    ? GetBranchEntityCaseSql(mappedBranch, records, false)
                    : fallback;
            }));

            return new RetainedEarningsFields(periodList, scalarList, commaSeparatedBranchIdentifiers, commaSeparatedBranchValuesForRetainedEarnings);
        }

        /// <summary>
        /// Builds a CASE over the branch column, skipping records mapped to the default. For
        /// example, records with EntityId 5 (retained earnings entity 9) and 7 (mapped to default),
        /// and a default entity of 3, give CASE WHEN [Branch_4] = 5 then 9 ELSE 3 END when
        /// isAccountBranch is true, or then 5 when it is false.
        /// </summary>
        private static string GetBranchEntityCaseSql(string identifier, RetainedEarningsBranchEntityRecords entityRecords, bool isAccountBranch)
        {
            var sql = new StringBuilder("CASE ");
            entityRecords.Records.ForEach(record =>
            {
                if (!record.IsMappedToDefault)
                {
                    sql.AppendLine($"WHEN {identifier} = {record.EntityId} then {(isAccountBranch ? record.RetainedEarningsEntity.Id : record.EntityId)}");
                }
            });

            // With no default entity, unmatched values become 0.
            sql.AppendLine($"ELSE {(entityRecords.DefaultEntity.HasValue ? entityRecords.DefaultEntity.Value.Id : 0)}");
            sql.AppendLine("END");
            return sql.ToString();
        }

        /// <summary>
        /// Case-insensitive check. For example "^Sum{Trans}" starts with a caret and contains
        /// "{trans}", so it is true, and "Transfer*2" has no caret but contains "trans", so it is
        /// also true. An empty string throws on the [0] index, which is why Map passes only
        /// non-empty calculations.
        /// </summary>
        public static bool CalculationHasFunctionPresent(string calcStr)
        {
            string calcStrLower = calcStr.ToLower();
            if (calcStrLower[0] == '^')
            {
                return calcStrLower.Contains("{trans}") || calcStrLower.Contains("{count}");
            }
            else
            {
                return calcStrLower.Contains("trans") || calcStrLower.Contains("count");
            }
        }
    }
}
