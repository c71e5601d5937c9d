/*
 * Builds the summary layer over an existing [Quanta] table. The constructor reads the project's
 * dimensions and groups, depth-3 periods, measures and properties into lists and pre-joined column
 * strings. Run then adds a columnstore index for the ColStore type and always creates the
 * QuantaAll view. Unless the database features skip it, Run next creates per-period tables plus
 * summary and transaction views for single dimensions and for ascending-ID pairs and triples, and
 * finally the QuantaB indexes. The creator classes are handed Execute, either directly or wrapped
 * in a SqlExecutor. Statements they run through it therefore share the cancellation check, the
 * timeout and the executed-command count.
 */
using Dorlavex.Constants.ETL;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Quanta;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Stream = Dorlavex.Master.Models.Project.Stream;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    /// <summary>
    /// Class that creates summary objects during the building of the database.
    /// </summary>
    internal class Summariser
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="Summariser"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="sqlConnection">The SQL connection.</param>
        /// <param name="buildInitiationTimeInSuperUserTz">The build initiation time in super user time zone.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="log">The log.</param>
        /// <param name="sqlTimeout">The SQL timeout.</param>
        /// <param name="referencesRealTimeSyncItems">if set to <c>true</c> [references real time sync items].</param>
        /// <param name="isFinanceDatabase">if set to <c>true</c> [is finance database].</param>
        /// <param name="isBFLicenced">if set to <c>true</c> [is BF licenced].</param>
        /// <param name="databaseFeatures">The database features.</param>
        public Summariser(
            Project project,
            IWrappedSqlConnection sqlConnection,
            DateTimeOffset buildInitiationTimeInSuperUserTz,
            CancellationToken cancellationToken,
            Action<string> log,
            TimeSpan sqlTimeout,
            bool referencesRealTimeSyncItems,
            bool isFinanceDatabase,
            bool isBFLicenced,
            DatabaseFeatures databaseFeatures)
            : this()
        {
            CancellationToken = cancellationToken;
            Log = log;
            WrappedSqlConnection = sqlConnection;
            SqlTimeout = sqlTimeout;
            // MTD cut-off day and period indexes are derived once from the build start time and
            // shared by every view creator that needs them.
            MTDTimes = new MTDTimes(buildInitiationTimeInSuperUserTz);
            // Whole days between the minimum transaction date and the build date in the super
            // user's offset. For example, a build date ten days after that minimum gives 10. Only
            // the date part counts, so the time of day has no effect.
            BuildStartPeriodIndex = (buildInitiationTimeInSuperUserTz.Date - Shared.Constants.MinTransactionDate).Days;
            ReferencesRealTimeSyncItems = referencesRealTimeSyncItems;
            IsFinanceDatabase = isFinanceDatabase;
            IsBFLicenced = isBFLicenced;
            DatabaseFeatures = databaseFeatures;

            // Runs last because the QuantaB decision and GetBuildIndexType read the connection,
            // timeout, flags and DatabaseFeatures assigned above.
            Initialise(project);
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="Summariser" /> class from being created.
        /// </summary>
        private Summariser()
        {
            // The list properties are get-only, so they can only be created here. The public
            // constructor chains to this one before Initialise fills them.
            Dimensions = new List<Dimension>();
            DimensionTitles = new List<string>();
            DimensionsAndGroups = new List<Dimension>();
            DimensionAndGroupTitles = new List<string>();
            Periods = new List<SummaryPeriodType>();
            TransactionProperties = new List<Property>();
            PropertyTitles = new List<string>();
            Scalars = new List<Scalar>();
            ScalarTitles = new List<string>();
        }

        private CancellationToken CancellationToken { get; }
        private int BuildStartPeriodIndex { get; }
        /// <summary>
        /// Assigned in Initialise and passed to each single, pair and triple summary view creation.
        /// </summary>
        private IEnumerable<Stream> Streams { get; set; }
        private List<string> DimensionAndGroupTitles { get; }
        /// <summary>
        /// Comma-separated wrapped titles of every dimension followed by its groups, in Initialise
        /// order. The same string serves as both a select list and a group-by list, so both stay in
        /// matching column order.
        /// </summary>
        private string DimensionAndGroupTitlesJoined { get; set; }
        private List<Dimension> Dimensions { get; }

        /// <summary>
        /// Each parent dimension is immediately followed by its own groups. The group flag later
        /// separates them again when views are enumerated.
        /// </summary>
        private List<Dimension> DimensionsAndGroups { get; }

        private List<string> DimensionTitles { get; }
        /// <summary>
        /// Counts only statements that Execute finished without throwing. Run reports the total at
        /// the end.
        /// </summary>
        private int ExecutedCount { get; set; }
        /// <summary>
        /// Decided once in Initialise. It controls whether QuantaB rows are part of QuantaAll and
        /// of the period views.
        /// </summary>
        private bool IncludeQuantaBInViews { get; set; }
        private bool IsBFLicenced { get; }

        private DatabaseFeatures DatabaseFeatures { get; }

        private bool IsFinanceDatabase { get; }
        private Action<string> Log { get; }

        private MTDTimes MTDTimes { get; }

        private List<SummaryPeriodType> Periods { get; }

        private List<Property> TransactionProperties { get; }

        private List<string> PropertyTitles { get; }
        private bool ReferencesRealTimeSyncItems { get; }
        private List<Scalar> Scalars { get; }
        private List<string> ScalarTitles { get; }
        /// <summary>
        /// Plain comma-separated measure titles, used as insert column lists.
        /// SumOfScalarTitlesJoined below holds the matching "sum(X) as X" list in the same order.
        /// </summary>
        private string ScalarTitlesJoined { get; set; }
        private TimeSpan SqlTimeout { get; }
        private string SumOfScalarTitlesJoined { get; set; }

        /// <summary>
        /// Set from the project and database features in Initialise. ColStore skips period tables,
        /// transaction views and the MTD table; every other type creates them.
        /// </summary>
        private SummaryType Type { get; set; }

        private IWrappedSqlConnection WrappedSqlConnection { get; }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public void Run()
        {
            // Only the ColStore type gets a columnstore index on [Quanta]. The other types get
            // period tables and transaction views later in the build instead.
            if (Type == SummaryType.ColStore)
            {
                CreateColumnStoreIndex();
            }
            CreateQuantaAll();
            // When period view creation is skipped, only QuantaAll and the QuantaB indexes are
            // built. In that case ShouldIncludeQuantaBInViews has already forced QuantaB into the
            // views.
            if (!DatabaseFeatures.SkipSummaryPeriodViewCreation)
            {
                CreateSummaryViewsForPeriodTypes();
            }

            CreateQuantaBIndexes();
            Log?.Invoke(string.Format("{0} summary commands executed.", ExecutedCount));
        }

        private void CreateColumnStoreIndex()
        {
            var stopwatch = Stopwatch.StartNew();
            // Reads the current database's compatibility level. At 120 or above, the whole table
            // becomes a clustered columnstore index; otherwise a nonclustered columnstore index
            // must list its columns explicitly.
            var supportsClustered = WrappedSqlConnection.Boolean("if exists (select 1 from master.sys.databases where name = DB_NAME() and compatibility_level >= 120) select convert(bit, 1) else select convert(bit, 0)");
            if (supportsClustered)
            {
                Execute("create clustered columnstore index [csQuanta] on [Quanta]");
            }
            else
            {
                // Period columns follow SummaryPeriodType naming: ID 5 gives [Period_5], while a
                // negative ID uses the name instead, so a period named X gives [Period_X].
                var periodsOrdered = Periods.OrderBy(x => x.ID).Select(x => x.ID < 0 ? "[Period_" + x.Name + "] " : "[Period_" + x.ID + "] ");
                // Keeps only dimensions whose ParentID is -1, each contributing a [Branch_ID]
                // column. Periods, dimensions and measures are each ordered by ID.
                var dimensionsOrdered = Dimensions
                    .Where(x => x.ParentID == -1)
                    .OrderBy(x => x.ID)
                    .Select(x => $"[Branch_{x.ID}]");
                var scalarsOrdered = Scalars.OrderBy(x => x.ID).Select(x => $"[Scalar_{x.ID}]");
                Execute($"create columnstore index [csQuanta] on [Quanta] ( [StreamsID], [Moment], " + string.Join(",", periodsOrdered) + ", " + string.Join(",", dimensionsOrdered) + ", " + string.Join(",", scalarsOrdered) + ")");
            }

            Log?.Invoke($"{stopwatch.Elapsed.ToHHMMSS()} taken to create Columnstore index.");
        }

        private void CreatePeriodSummaryAllViews(SummaryPeriodType period)
        {
            var periodSummaryViewCreator = new PeriodSummaryAllViewsCreator(
                Type,
                MTDTimes,
                Execute,
                DimensionAndGroupTitlesJoined,
                SumOfScalarTitlesJoined,
                IncludeQuantaBInViews,
                ScalarTitlesJoined);
            periodSummaryViewCreator.Create(period);
        }

        private void CreatePeriodSummaryCompanyViews(SummaryPeriodType period)
        {
            var periodSummaryViewCreator = new PeriodSummaryCompanyViewsCreator(
                Type,
                MTDTimes,
                Execute,
                SumOfScalarTitlesJoined,
                IncludeQuantaBInViews,
                ScalarTitlesJoined);
            periodSummaryViewCreator.Create(period, DatabaseFeatures.ForceColumnStoreIndexing);
        }

        private void CreatePeriodSummaryView(
            SummaryPeriodType period,
            Dimension dimension1,
            Dimension dimension2 = null,
            Dimension dimension3 = null)
        {
            // A new repository is created per view from the full dimension-and-group list, so each
            // call sees the same entity tables.
            var entityTableRepository = new EntityTableRepository(DimensionsAndGroups);

            var sqlExecutor = new SqlExecutor(Execute);
            var queryComponentsProvider = new QueryComponentsProvider(WrappedSqlConnection);
            var periodSummaryViewCreator = new PeriodSummaryViewCreator(sqlExecutor, queryComponentsProvider);

            periodSummaryViewCreator.Create(
                Type,
                MTDTimes,
                IncludeQuantaBInViews,
                Streams,
                DimensionsAndGroups,
                Scalars,
                entityTableRepository,
                period,
                dimension1,
                dimension2,
                dimension3);
        }

        private void CreatePeriodTable(SummaryPeriodType period)
        {
            var periodTableCreator = new PeriodTableCreator(Type, Execute, DimensionAndGroupTitlesJoined, SumOfScalarTitlesJoined, ScalarTitlesJoined, ScalarTitles, DimensionsAndGroups, DatabaseFeatures, BuildStartPeriodIndex);
            periodTableCreator.Create(period);
        }

        private void CreatePeriodTransactionAllViews(SummaryPeriodType period)
        {
            var viewCreator = new PeriodTransactionAllViewsCreator(
                Type,
                Execute,
                DimensionAndGroupTitlesJoined,
                ScalarTitlesJoined);
            viewCreator.Create(period);
        }

        private void CreatePeriodTransactionCompanyView(SummaryPeriodType period)
        {
            var periodTransactionViewCreator = new PeriodTransactionCompanyViewCreator(Type, MTDTimes, Execute, SumOfScalarTitlesJoined, DatabaseFeatures.DataCompressionTypeIndexedViews);
            periodTransactionViewCreator.Create(period);
        }

        private void CreatePeriodTransactionView(
            SummaryPeriodType period,
            Dimension dimension1,
            Dimension dimension2 = null,
            Dimension dimension3 = null)
        {
            var periodTransactionViewCreator = new PeriodTransactionViewCreator(Type, Execute, SumOfScalarTitlesJoined, DatabaseFeatures.DataCompressionTypeIndexedViews);
            periodTransactionViewCreator.Create(period, dimension1, dimension2, dimension3);
        }

        private void CreateQuantaAll()
        {
            // The QuantaB flag decides which sources the view's queries cover. Each query is then
            // widened with moment, period-index, dimension, measure and property output columns
            // before being rendered to SQL.
            var quantaAllView = new QuantaAllView(new QueryComponentsProvider(WrappedSqlConnection));
            quantaAllView.LoadComponents(IncludeQuantaBInViews);

            var queryFactory = new SimpleQueryFactory(Periods);
            var queryStatements = quantaAllView.GetQueries(queryFactory)
                .Select(query => query
                    .WithMomentOutputColumn()
                    .ConfigureOutputPeriodIndexColumns(Periods)
                    .ConfigureOutputDimensionColumns(DimensionsAndGroups)
                    .ConfigureOutputMeasureColumns(Scalars)
                    .ConfigureOutputPropertyColumns(TransactionProperties)
                    .AsSql());

            // All rendered statements are combined into one view definition named after the
            // QuantaAll view and executed as a single command.
            Execute(queryStatements.AsViewDefinition(quantaAllView.Name));
        }

        private void CreateQuantaBIndexes()
        {
            var quantaBIndexesCreator = new QuantaBIndexesCreator(Type, Execute, DimensionsAndGroups, IncludeQuantaBInViews, DatabaseFeatures.DataCompressionTypeQuantaTables);
            quantaBIndexesCreator.Create();
        }

        /// <summary>
        /// Runs SQL and updates execution count.
        /// </summary>
        /// <param name="sql">The SQL to execute.</param>
        private void Execute(string sql)
        {
            // Permit early cancellation
            // Note: It does not provide a guarantee that a cancellation would occur in a timely manner, as other SQL execution may take time.
            CancellationToken.ThrowIfCancellationRequested();

            // Cancellation is checked both before the call and by the token passed into it. The
            // configured timeout bounds each individual statement, not the whole build.
            WrappedSqlConnection.ExecuteSqlCommand(sql, CancellationToken, SqlTimeout);
            // Skipped when the command throws, so ExecutedCount reflects only completed
            // statements.
            ExecutedCount++;
        }

        private void CreateSummaryViewsForPeriodTypes()
        {
            // Read once before the loop. It is used only as the size threshold for three-dimension
            // transaction views.
            var numberOfRecords = WrappedSqlConnection.Integer("select count(*) from [Quanta]", SqlTimeout);

            foreach (var period in Periods)
            {
                var stopwatch = Stopwatch.StartNew();
                Log?.Invoke(period.Name + " summarising started.");

                // The period with ID -2 additionally gets the Quanta_MTD table and its indexes,
                // but only for non-ColStore types, and before its period table is created.
                if (period.ID == -2 && Type != SummaryType.ColStore)
                {
                    CreateMTDTablesAndIndexes(period);
                }

                if (Type != SummaryType.ColStore)
                {
                    CreatePeriodTable(period);
                }

                // Plain dimensions come first and groups after them, each keeping its
                // DimensionsAndGroups order. This affects only the order in which views are
                // created.
                var dimensionsOrdered = new List<Dimension>();
                dimensionsOrdered.AddRange(DimensionsAndGroups.Where(d => !d.IsGroup));
                dimensionsOrdered.AddRange(DimensionsAndGroups.Where(d => d.IsGroup));
                foreach (var dimension in dimensionsOrdered)
                {
                    if (Type != SummaryType.ColStore)
                    {
                        CreatePeriodTransactionView(period, dimension);
                    }

                    CreatePeriodSummaryView(period, dimension);

                    foreach (var dimension2 in dimensionsOrdered)
                    {
                        // A pair is visited only when the inner ID is larger, so each unordered
                        // pair appears once with the lower ID first. For IDs 1, 2 and 3 this
                        // yields the pairs (1,2), (1,3) and (2,3).
                        if (dimension2.ID > dimension.ID)
                        {
                            // Summary views cover groups, but pair transaction views are created
                            // only when neither member is a group.
                            if (!dimension.IsGroup && !dimension2.IsGroup && Type != SummaryType.ColStore)
                            {
                                CreatePeriodTransactionView(period, dimension, dimension2);
                            }

                            CreatePeriodSummaryView(period, dimension, dimension2);

                            foreach (var dimension3 in dimensionsOrdered)
                            {
                                // Requiring the third ID to be larger than both others gives each
                                // triple exactly once, in ascending order. With IDs 1, 2 and 3,
                                // only (1,2,3) is produced.
                                if (dimension3.ID > dimension2.ID && dimension3.ID > dimension.ID)
                                {
                                    if (!dimension.IsGroup && !dimension2.IsGroup && !dimension3.IsGroup && Type != SummaryType.ColStore)
                                    {
                                        // Creates a triple transaction view only when the product
                                        // of entity counts is below the record count divided by
                                        // 35, using integer division. For example, 1,000,000
                                        // records give a limit of 28,571: counts 10×20×100 =
                                        // 20,000 qualify, but 10×50×100 = 50,000 do not. With
                                        // fewer than 35 records the limit is 0, so no triple
                                        // transaction view is created.
                                        if ((dimension.Count * dimension2.Count * dimension3.Count) < (numberOfRecords / 35))
                                        {
                                            CreatePeriodTransactionView(period, dimension, dimension2, dimension3);
                                        }
                                    }
                                    CreatePeriodSummaryView(period, dimension, dimension2, dimension3);
                                }
                            }
                        }
                    }
                }

                //Create 'all' view
                if (Type != SummaryType.ColStore)
                {
                    // After the per-dimension views, each period gets its all and company views.
                    // Transaction views are created only for non-ColStore types, while summary
                    // views are created for every type.
                    CreatePeriodTransactionAllViews(period);
                }

                CreatePeriodSummaryAllViews(period);

                if (Type != SummaryType.ColStore)
                {
                    CreatePeriodTransactionCompanyView(period);
                }

                CreatePeriodSummaryCompanyViews(period);

                Log?.Invoke($"{stopwatch.Elapsed.ToHHMMSS()} taken to summarise '{period.Name}'.");
            }
        }

        private void CreateMTDTablesAndIndexes(SummaryPeriodType period)
        {
            var stopwatch = Stopwatch.StartNew();
            var columnTitles = new List<string>();
            foreach (var dimension in DimensionsAndGroups)
            {
                // One nullable column per dimension and group, typed by that dimension's data
                // type, in the same order as DimensionAndGroupTitlesJoined.
                columnTitles.Add($"{dimension.WrappedTitle} {dimension.DataType} null");
            }

            var nonDimColumns = "[BatchID] int identity(1,1) not null";
            // With clustered indexing enabled, the identity column becomes the primary key, which
            // SQL Server creates as a clustered index by default. Otherwise the table has no key.
            if (DatabaseFeatures.EnableDatabaseClusteredIndexing)
            {
                nonDimColumns += $" primary key";
            }
            // Measures become non-nullable float columns, and RecordCount holds the number of
            // [Quanta] rows behind each aggregated row. The compression setting is written in
            // lower case.
            Execute($"create table [dbo].[Quanta_MTD] ({nonDimColumns}, [StreamsID] tinyint not null, [PeriodIndex] smallint not null, {string.Join(", ", columnTitles)}, {string.Join(", ", ScalarTitles.Select(s => s + " float not null"))}, [RecordCount] int not null) with (data_compression = {DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower()})");

            var cutoffDay = MTDTimes.CutOffDay;
            var indexes = MTDTimes.IndexesAsCommaSeparatedString;

            // Aggregates [Quanta] rows whose day of month is at or before the cut-off day and
            // whose period column is one of the MTD indexes, grouping by stream, period and every
            // dimension and group. For example, a cut-off day of 15 keeps days 1 to 15 of each
            // matching period. The period value is stored in [PeriodIndex].
            Execute("insert into [dbo].[Quanta_MTD] with (tablock) ([StreamsID], [PeriodIndex], " + DimensionAndGroupTitlesJoined + ", " + ScalarTitlesJoined + ", [RecordCount]) " +
                    "select [StreamsID], " + period.WrappedTitle + ", " + DimensionAndGroupTitlesJoined + ", " + SumOfScalarTitlesJoined + $", count(*) as [RecordCount] from [dbo].[Quanta] " +
                    $" where DAY([Moment]) <= {cutoffDay} and {period.WrappedTitle} in ({indexes}) group by " +
                    "[StreamsID], " + period.WrappedTitle + ", " + DimensionAndGroupTitlesJoined);

            Log?.Invoke($"{stopwatch.Elapsed.ToHHMMSS()} taken to insert Quanta_MTD data.");

            //Indexes
            stopwatch = Stopwatch.StartNew();
            // Each dimension or group that is not suppressed gets an index keyed on stream, period
            // index and its own column. Suppressed ones get no index.
            foreach (var dimension in DimensionsAndGroups)
            {
                if (!dimension.IsSuppressed)
                {
                    Execute($"create index [ai_Quanta_MTD_{dimension.ID}] on [Quanta_MTD] ([StreamsID],[PeriodIndex],{dimension.WrappedTitle}) with (sort_in_tempdb = on, data_compression = {DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower()})");
                }
            }
            Log?.Invoke($"{stopwatch.Elapsed.ToHHMMSS()} taken to index Quanta_MTD.");
        }

        private void Initialise(Project project)
        {
            var stopwatch = Stopwatch.StartNew();

            // Parents are taken in Position order, and each is followed at once by its groups.
            // Groups are matched by the parent's project ID but built with build IDs, including
            // the parent's build ID.
            var parentDimensions = project.Dimensions.Where(d => d.IsParent).OrderBy(d => d.Position);
            foreach (var projectDimension in parentDimensions)
            {
                var dimension = new Dimension(projectDimension.BuildID, projectDimension.Name)
                {
                    Count = projectDimension.EntityCount,
                    IsSuppressed = projectDimension.IsSuppressed
                };
                Dimensions.Add(dimension);
                DimensionsAndGroups.Add(dimension);
                // DimensionTitles and Dimensions receive only parents, while the "AndGroups" lists
                // receive parents and groups together.
                DimensionTitles.Add(dimension.WrappedTitle);
                DimensionAndGroupTitles.Add(dimension.WrappedTitle);

                var projectDimensionGroups = project.Dimensions.Where(d => d.ParentID == projectDimension.ID).OrderBy(d => d.Position);
                foreach (var projectDimensionGroup in projectDimensionGroups)
                {
                    var dimension2 = new Dimension(projectDimensionGroup.BuildID, projectDimensionGroup.Name, projectDimension.BuildID)
                    {
                        Count = projectDimensionGroup.EntityCount,
                        IsSuppressed = projectDimensionGroup.IsSuppressed
                    };
                    // A group is also registered on its parent, so code holding the parent can
                    // reach its groups.
                    dimension.Groups.Add(dimension2);
                    DimensionsAndGroups.Add(dimension2);
                    DimensionAndGroupTitles.Add(dimension2.WrappedTitle);
                }
            }

            DimensionAndGroupTitlesJoined = string.Join(", ", DimensionAndGroupTitles);

            // Only project periods at depth 3 become summary periods. Their order here sets the
            // order in which periods are summarised.
            var allPeriods = project.Periods.Where(p => p.depth == 3);
            foreach (var projectPeriod in allPeriods)
            {
                var period = new SummaryPeriodType(projectPeriod.id, projectPeriod.name, projectPeriod.quantity);
                Periods.Add(period);
            }

            // Takes measures whose IsScalar flag is false, ordered by Position. That order fixes
            // the measure column order in every joined string.
            var scalars = project.Measures.Where(m => !m.IsScalar).OrderBy(m => m.Position);
            foreach (var projectMeasure in scalars)
            {
                var scalar = new Scalar(projectMeasure.BuildID, projectMeasure.Name);
                Scalars.Add(scalar);
                ScalarTitles.Add(scalar.Title.ToString());
            }
            ScalarTitlesJoined = string.Join(", ", ScalarTitles);
            // For titles X and Y, this gives "sum(X) as X, sum(Y) as Y". Aliasing each sum back to
            // its own title keeps measure column names unchanged in the summarised output.
            SumOfScalarTitlesJoined = string.Join(", ", ScalarTitles.Select(s => "sum(" + s + ") as " + s));

            // Every property is taken in the project's own order, with no filtering or sorting.
            foreach (var projectProperty in project.Properties)
            {
                var property = new Property(projectProperty.BuildID, projectProperty.Name);
                TransactionProperties.Add(property);
                PropertyTitles.Add(property.Title.ToString());
            }

            // May run a count query against [QuantaB], so it needs the connection and timeout set
            // in the constructor.
            SetIncludeQuantaBInViews();

            // Any type other than ColStore or Adaptive is reported as using no indexing.
            Type = project.GetBuildIndexType(DatabaseFeatures);
            switch (Type)
            {
                case SummaryType.ColStore:
                    Log?.Invoke("ColumnStore indexing is being used (CPU utilisation is set to 1 CPU core).");
                    break;

                case SummaryType.Adaptive:
                    Log?.Invoke("Adaptive indexing is being used.");
                    break;

                default:
                    Log?.Invoke("No indexing is being used.");
                    break;
            }

            Streams = project.Streams;

            Log?.Invoke(stopwatch.Elapsed.ToHHMMSS() + " taken to initialise summarisation.");
        }

        private void SetIncludeQuantaBInViews()
        {
            IncludeQuantaBInViews = SummariserUtilities.ShouldIncludeQuantaBInViews(
                DatabaseFeatures,
                WrappedSqlConnection,
                SqlTimeout,
                ReferencesRealTimeSyncItems,
                IsFinanceDatabase,
                IsBFLicenced);
            // Only exclusion is logged; inclusion is the silent default.
            if (!IncludeQuantaBInViews)
            {
                Log?.Invoke("QuantaB is not being included in summary views.");
            }
        }
    }
}
