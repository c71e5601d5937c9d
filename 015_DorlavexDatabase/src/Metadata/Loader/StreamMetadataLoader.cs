/*
 * Loads streams from the Streams table in SortOrder order, then marks suppressed ones and fills
 * each stream's measure and dimension mapping through the two mapped-information loaders. For
 * finance databases the constructor also reads a JSON design document from the Options table, and
 * each stream's type comes from the design entry with the same title. All other streams get
 * "Variance". TransactionCount and IsBalance default to 0 and false in SQL, so the direct casts
 * never meet DBNull.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata.Loader.Streams;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal class StreamMetadataLoader : MetadataLoader<Stream>
    {
        public bool IsFinanceDatabase { get; }

        private readonly FSDesign _fsDesign;
        private MappedDimensionInformationLoader MappedDimensionInformationLoader { get; }
        private MappedMeasureInformationLoader MappedMeasureInformationLoader { get; }

        protected override string TableName => "Streams";
        protected override string ColumnNames
        {
            get
            {
                IEnumerable<string> columns = new List<Maybe<string>>
                {
                    "ID",
                    GlobalIDColumnName,
                    "Name",
                    "MinDate",
                    "MaxDate",
                    "ISNULL(TransactionCount, 0) AS TransactionCount",
                    "ISNULL(IsBalance,0) AS IsBalance"
                }.Choose();

                return string.Join(", ", columns);
            }
        }
        protected override string OrderByClause => "ORDER BY SortOrder";

        public StreamMetadataLoader(
            IWrappedSqlConnection databaseConnection,
            IReadOnlyCollection<Measure> measures,
            IReadOnlyCollection<Dimension> dimensions,
            bool isFinanceDatabase) : base(databaseConnection)
        {
            IsFinanceDatabase = isFinanceDatabase;
            // The design is read here, once per loader, so construction issues a query for finance
            // databases before Load is ever called.
            _fsDesign = IsFinanceDatabase ? GetFSDesign() : null;
            MappedMeasureInformationLoader = new MappedMeasureInformationLoader(databaseConnection, measures, isFinanceDatabase);
            MappedDimensionInformationLoader = new MappedDimensionInformationLoader(databaseConnection, dimensions, isFinanceDatabase);
        }

        private FSDesign GetFSDesign()
        {
            // When the scalar is null there is no design, and GetFSStreamType then returns
            // "Variance" for every stream.
            var fsDesignObject = DatabaseConnection.ExecuteScalar("SELECT Value FROM [Options] WHERE ID = 'ProjectVersion'");
            if (fsDesignObject != null)
            {
                return JsonConvert.DeserializeObject<FSDesign>(fsDesignObject.ToString());
            }

            return null;
        }

        private string GetFSStreamType(string streamName)
        {
            // Falls back to "Variance" when there is no design or no design stream's title equals
            // the name; the first matching title wins.
            return _fsDesign?.Streams.FirstOrDefault(stream => stream.Title == streamName)?.MetadataType ??
                   "Variance";
        }

        protected override Stream MapRowToModel(DataRow dataRow)
        {
            var streamName = (string)dataRow["Name"];
            return new Stream
            {
                ID = (int)dataRow["ID"],
                GlobalID = ParseGlobalID(dataRow),
                Name = streamName,
                MinDate = dataRow["MinDate"] == System.DBNull.Value ? (System.DateTime?)null : (System.DateTime?)dataRow["MinDate"],
                MaxDate = dataRow["MaxDate"] == System.DBNull.Value ? (System.DateTime?)null : (System.DateTime?)dataRow["MaxDate"],
                TransactionCount = (int)dataRow["TransactionCount"],
                IsBalance = (bool)dataRow["IsBalance"],
                Type = IsFinanceDatabase ? GetFSStreamType(streamName) : "Variance"
            };
        }

        /// <summary>
        /// Suppression is set first, then measure mapping, then dimension mapping. In finance
        /// databases the dimension step also copies the Balance Sheet mappings to Trial Balance.
        /// </summary>
        protected override void PostProcessMetadataCollection(List<Stream> streams)
        {
            SetSuppressedStreams(streams);
            MappedMeasureInformationLoader.LoadForStreams(streams);
            MappedDimensionInformationLoader.LoadForStreams(streams);
        }

        private void SetSuppressedStreams(List<Stream> streams)
        {
            // No failure action is given, so a failed query leaves IsSuppressed as mapping set it.
            new FailSafeMetadataLoader<List<Stream>, HashSet<int>>(
                streams,
                () => new HashSet<int>(DatabaseConnection.List<int>("SELECT ID FROM [Streams] WHERE IsSuppressed = 1")),
                (streamsToUpdate, suppressedStreams) => streamsToUpdate.ForEach(stream => stream.IsSuppressed = suppressedStreams.Contains(stream.ID))
            ).TryLoadMetadataInformation();
        }
    }

    /// <summary>
    /// Target of the JSON deserialization in GetFSDesign; only Streams is read, through each
    /// entry's Title and MetadataType.
    /// </summary>
    internal class FSDesign
    {
        public List<FSStream> Streams = new List<FSStream>();

        internal class FSStream
        {
            public string Title { get; set; }
            public bool? IsBalance { get; set; }
            public bool? IsStatistical { get; set; }
            public bool? IsStatisticalVariance { get; set; }

            /// <summary>
            /// The four financial statement titles map to fixed types first. Otherwise null flags
            /// count as false, and the variance flag outranks the statistical one. For example,
            /// IsBalance true, IsStatistical true and IsStatisticalVariance false give
            /// "StatisticalBalance", while no flags set give "ProfitAndLossVariance".
            /// </summary>
            public string MetadataType
            {
                get
                {
                    if (Title == "Profit and Loss") return "ProfitAndLoss";
                    if (Title == "Balance Sheet") return "BalanceSheet";
                    if (Title == "Cash Flow") return "CashFlow";
                    if (Title == "Trial Balance") return "TrialBalance";

                    var isBalance = IsBalance.HasValue && IsBalance.Value;
                    var isStatistical = IsStatistical.HasValue && IsStatistical.Value;
                    var isStatisticalVariance = IsStatisticalVariance.HasValue && IsStatisticalVariance.Value;
                    if (isBalance)
                    {
                        if (isStatisticalVariance)
                        {
                            return "StatisticalBalanceVariance";
                        }
                        if (isStatistical)
                        {
                            return "StatisticalBalance";
                        }

                        return "BalanceSheetVariance";
                    }

                    if (isStatisticalVariance)
                    {
                        return "StatisticalVariance";
                    }
                    if (isStatistical)
                    {
                        return "Statistical";
                    }

                    return "ProfitAndLossVariance";
                }
            }
        }
    }
}
